/*
 * Runs a channelled flame breath as a character state. Entering scales the wind-up and wind-down
 * by attack speed, raises the body's mass and swaps in a breath crosshair. FixedUpdate walks one
 * stopwatch through entry, a fixed 2.5 second firing window and exit. When the window opens it
 * plays the sound and animation and spawns one flame effect; inside the window it fires
 * server-side bullet ticks at a rate set by the fire buff count and re-aims the effect on each
 * tick. OnExit undoes the mass, crosshair and effect; the static igniter counter is shared by
 * every instance and restarted on each entry.
 */
using EntityStates;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;

namespace Lemurian
{
    public class Special1 : BaseState
    {
        public static GameObject flamethrowerEffectPrefab;
        public static GameObject impactEffectPrefab;
        public static float baseEntryDuration = 0.125f;
        public static float baseExitDuration = 0.1f;
        public static float baseFlamethrowerDuration = 1f;
        public static float totalDamageCoefficient = 0.5f;
        public static float force = 20f;
        public static float maxDistance;
        public static float radius;
        /// <summary>
        /// Ticks per second; the tick period is its reciprocal.
        /// </summary>
        private float tickFrequency;
        public static string startAttackSoundString;
        public static string endAttackSoundString;
        public static float maxSpread;
        /// <summary>
        /// Time gathered toward the next tick; the period is subtracted rather than zeroed, so
        /// leftover time carries into the next tick.
        /// </summary>
        private float flamethrowerStopwatch;
        private float stopwatch;
        private float entryDuration;
        private float exitDuration;
        private float flamethrowerDuration;
        /// <summary>
        /// True only during the firing window and gates the ticks; once the window has passed it
        /// stays false, because the start condition needs the stopwatch inside the window.
        /// </summary>
        private bool hasBegunFlamethrower;
        private ChildLocator childLocator;
        private Transform muzzleTransform;
        private bool isCrit;
        private GameObject flamethrowerEffectInstance;
        private CrosshairUtils.OverrideRequest crosshairOverrideRequest;
        /// <summary>
        /// Percent chance that the next tick ignites; it starts at 1 on entry and rises by one per
        /// fired tick, so the tenth tick has a 10% chance.
        /// </summary>
        public static int igniter;
        public override void OnEnter()
        {
            base.OnEnter();
            this.crosshairOverrideRequest = CrosshairUtils.RequestOverrideForBody(base.characterBody, LemPrefabs.LemSpecialCh, CrosshairUtils.OverridePriority.Skill);
            this.stopwatch = 0f;
            this.entryDuration = baseEntryDuration / this.attackSpeedStat;
            this.exitDuration = baseExitDuration / this.attackSpeedStat;
            this.flamethrowerDuration = 2.5f;
            // Each fire buff stack adds 1% to the base 20 ticks per second, for example 50 stacks
            // give 20 × 1.5 = 30 ticks per second; the float divisor keeps the stack count from
            // being truncated.
            this.tickFrequency = 20f * (1f + this.characterBody.GetBuffCount(Buffs.FireBuff) / 100f);
            igniter = 1;
            // Raised for the whole breath; OnExit sets it back to 150.
            base.characterBody.GetComponent<CharacterMotor>().mass = 1500;
            Transform modelTransform = base.GetModelTransform();
            if (modelTransform)
            {
                this.childLocator = modelTransform.GetComponent<ChildLocator>();
                modelTransform.GetComponent<AimAnimator>().enabled = true;
            }
            // DoFlameEffects spawns its visible instance from this prefab.
            flamethrowerEffectPrefab = LemPrefabs.FlameEffect;
        }
        public override void OnExit()
        {
            Util.PlaySound(EntityStates.LemurianBruiserMonster.Flamebreath.endAttackSoundString, this.gameObject);
            if (this.flamethrowerEffectInstance)
            {
                Destroy(this.flamethrowerEffectInstance.gameObject);
            }
            base.characterBody.GetComponent<CharacterMotor>().mass = 150;
            // Releasing the breath's crosshair shows again the one LemurianMain requested for the
            // equipped primary.
            this.crosshairOverrideRequest.Dispose();
            base.OnExit();
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            base.characterBody.SetAimTimer(0.25f);
            this.stopwatch += Time.fixedDeltaTime;
            // Looked up every step so the muzzle is current before DoFlameEffects and the tick
            // below read its position.
            this.muzzleTransform = this.childLocator.FindChild("MuzzleMouth");
            // At attack speed 1 the window runs from 0.125 s to 2.625 s; attack speed shortens
            // only the entry and exit parts, not the window itself.
            bool shouldFireFlamethrower = this.stopwatch >= this.entryDuration && this.stopwatch < this.entryDuration + this.flamethrowerDuration;
            if (shouldFireFlamethrower && !this.hasBegunFlamethrower)
            {
                this.hasBegunFlamethrower = true;
                Util.PlaySound(EntityStates.LemurianBruiserMonster.Flamebreath.startAttackSoundString, this.gameObject);
                base.PlayAnimation("Gesture", "FireFireball", "FireFireball.playbackRate", this.flamethrowerDuration, 0f);
                if (childLocator)
                {
                    DoFlameEffects();
                }
            }
            if (this.stopwatch >= this.entryDuration + this.flamethrowerDuration && this.hasBegunFlamethrower)
            {
                this.hasBegunFlamethrower = false;
            }
            if (this.hasBegunFlamethrower)
            {
                flamethrowerStopwatch += Time.fixedDeltaTime;
                // At most one tick fires per physics step, so the real rate cannot exceed the
                // fixed-update rate.
                if (flamethrowerStopwatch > 1f / tickFrequency)
                {
                    flamethrowerStopwatch -= 1f / tickFrequency;
                    // The effect follows the aim on each tick, tilted up by 0.1 in y, and sits one
                    // unit ahead of the muzzle along the body's facing.
                    flamethrowerEffectInstance.transform.localRotation = Util.QuaternionSafeLookRotation(GetAimRay().direction + new Vector3(0, 0.1f, 0));
                    flamethrowerEffectInstance.transform.position = muzzleTransform.position + base.characterMotor.characterDirection.forward;

                    this.FireFlame("MuzzleMouth");
                }
            }
            bool shouldexit = this.stopwatch >= this.flamethrowerDuration + this.entryDuration + this.exitDuration;
            bool keyup = this.inputBank.skill4.justReleased;
            // The full duration, or releasing the key early, ends the state only on the authority.
            if (shouldexit && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
            else if (keyup && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
        }
        protected void FireFlame(string muzzleString)
        {
            // Damage is dealt only on the server; clients still advance the window and move the
            // effect.
            if (NetworkServer.active)
            {
                // A 0.1 s armor buff renewed on every tick, so it holds while ticks come faster
                // than ten per second, as they do at the base 20.
                base.characterBody.AddTimedBuff(Buffs.HeavyArmorBuff, 0.1f);
                // Each tick deals half the damage stat, and crit is rolled separately for each
                // tick.
                BulletAttack bulletAttack = new BulletAttack
                {
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    minSpread = 1f,
                    maxSpread = 5f,
                    origin = base.characterBody.aimOrigin,
                    aimVector = GetAimRay().direction,
                    damage = this.damageStat * totalDamageCoefficient,
                    force = 10f,
                    muzzleName = muzzleString,
                    hitEffectPrefab = EntityStates.LemurianBruiserMonster.Flamebreath.impactEffectPrefab,
                    isCrit = Util.CheckRoll(this.critStat, base.characterBody.master),
                    radius = 1.5f,
                    falloffModel = BulletAttack.FalloffModel.None,
                    stopperMask = LayerIndex.world.mask,
                    procCoefficient = 0.4f,
                    maxDistance = 25f,
                    smartCollision = true,
                    damageType = Util.CheckRoll(igniter, base.characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic
                };
                bulletAttack.Fire();
                // igniter is read above as a percent chance, so the ignite odds climb through the
                // breath.
                igniter++;
            }
        }
        protected void DoFlameEffects()
        {
            var aimRay = GetAimRay();

            // Parented to the body so it moves with it; its particle duration is stretched to
            // cover the whole window.
            this.flamethrowerEffectInstance = UnityEngine.Object.Instantiate<GameObject>(Special1.flamethrowerEffectPrefab, this.muzzleTransform.position,
                Util.QuaternionSafeLookRotation(aimRay.direction), base.transform);
            this.flamethrowerEffectInstance.GetComponent<ScaleParticleSystemDuration>().newDuration = this.flamethrowerDuration;
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Only Death-priority interrupts can cut the breath short; otherwise the timer or
            // releasing the key ends it.
            return InterruptPriority.Death;
        }
    }
}
