/*
 * Runs a three-second flame breath as an entity state and ends it with a large explosion. OnEnter
 * fixes the timings, swaps the crosshair and raises the motor mass. FixedUpdate advances one
 * stopwatch through the entry, flame and exit windows: it spawns the flame effect once and calls
 * FireFlame at 25 ticks per second while the flame window lasts. On the authority, each FireFlame
 * tick fires a bullet along the aim ray and a blast at a random point near the body, and stores
 * that point in positioner. OnExit reads the last stored point for a final 25-unit blast, removes
 * the effect, sets mass to 500 and puts back the saved crosshair.
 */
using UnityEngine;
using EntityStates;
using System;
using RoR2;
using EntityStates.Drone.DroneWeapon;
using EntityStates.Mage.Weapon;
using R2API;
using EntityStates.GolemMonster;
using EntityStates.LemurianBruiserMonster;

namespace Lemurian
{
    public class ElderLemurianSpecial : BaseState
    {
        /// <summary>
        /// Base timings in seconds. OnEnter divides the entry and exit times by attack speed, so
        /// 0.1 at attack speed 2 becomes 0.05.
        /// </summary>
        public static float baseEntryDuration = 0.1f;
        public static float baseExitDuration = 0.15f;
        public static float baseFlamethrowerDuration = 1f;
        /// <summary>
        /// Multiplies damageStat for each FireFlame bullet. At damageStat 20, each bullet hits for
        /// 10.
        /// </summary>
        public static float totalDamageCoefficient = 0.5f;
        public static float force = 20f;
        public static GameObject flamethrowerEffectPrefab;
        public static GameObject impactEffectPrefab;
        public static float maxDistance;
        public static float radius;
        /// <summary>
        /// Ticks per second during the flame window. OnEnter sets it to 25, so one tick comes every
        /// 0.04 s.
        /// </summary>
        private float tickFrequency;
        public static string startAttackSoundString;
        public static string endAttackSoundString;
        public static float maxSpread;
        private float tickDamageCoefficient;
        /// <summary>
        /// Builds up time between flame ticks. Only the remainder is kept after each tick, so ticks
        /// stay on a fixed grid.
        /// </summary>
        private float flamethrowerStopwatch;
        /// <summary>
        /// Seconds since OnEnter. Every window in FixedUpdate is measured against it.
        /// </summary>
        private float stopwatch;
        private float entryDuration;
        private float exitDuration;
        private float flamethrowerDuration;
        /// <summary>
        /// True only between the start of the flame window and its end. It gates both the one-time
        /// effect spawn and the ticking.
        /// </summary>
        private bool hasBegunFlamethrower;
        private ChildLocator childLocator;
        private Transform muzzleTransform;
        private bool isCrit;
        private const float flamethrowerEffectBaseDistance = 30f;
        private GameObject flamethrowerEffectInstance;
        public static int igniter;
        /// <summary>
        /// Holds the body's crosshair from before OnEnter replaced it, so OnExit can put it back.
        /// </summary>
        private GameObject defaultCrosshairPrefab;
        /// <summary>
        /// Starts at the body's position and is overwritten by each FireFlame tick. If no tick ever
        /// ran, the OnExit blast falls at the spot where the state began.
        /// </summary>
        public Vector3 positioner;

        public override void OnEnter()
        {
            base.OnEnter();
            stopwatch = 0f;
            positioner = base.transform.position;
            entryDuration = baseEntryDuration / attackSpeedStat;
            exitDuration = baseExitDuration / attackSpeedStat;
            // The flame window is fixed at 3 s and does not scale with attack speed. At attack
            // speed 1 the state runs 0.1 + 3 + 0.15 = 3.25 s, and the aim timer covers that whole
            // span.
            flamethrowerDuration = 3f;
            tickFrequency = 25;
            base.characterBody.SetAimTimer(this.entryDuration + this.flamethrowerDuration + this.exitDuration);
            // The mass goes up to 1500 for the state's duration, and OnExit sets it back to 500.
            base.characterBody.GetComponent<CharacterMotor>().mass = 1500f;

            Transform modelTransform = base.GetModelTransform();
            if (modelTransform)
            {
                childLocator = modelTransform.GetComponent<ChildLocator>();
                modelTransform.GetComponent<AimAnimator>().enabled = true;
            }

            tickDamageCoefficient = totalDamageCoefficient;

            this.defaultCrosshairPrefab = characterBody.defaultCrosshairPrefab;
            characterBody._defaultCrosshairPrefab = LegacyResourcesAPI.Load<GameObject>("prefabs/crosshair/BanditCrosshairRevolver");

            EntityStates.Drone.DroneWeapon.Flamethrower flamethrower = new EntityStates.Drone.DroneWeapon.Flamethrower();
            // Written to a static field, so every instance of this state shares and overwrites the
            // same prefab on each entry.
            flamethrowerEffectPrefab = flamethrower.flamethrowerEffectPrefab;

            // The playback-rate parameter receives flamethrowerDuration * 2, which is 6.
            PlayAnimation("Gesture, Additive", "FireMegaFireball", "FireMegaFireball.playbackRate", this.flamethrowerDuration * 2);
        }

        public override void OnExit()
        {
            this.GetAimRay();

            Util.PlaySound(EntityStates.LemurianBruiserMonster.Flamebreath.endAttackSoundString, base.gameObject);

            if (this.flamethrowerEffectInstance)
            {
                // The effect was parented to the body, so it has to be destroyed here or it would
                // outlive the state.
                Destroy(this.flamethrowerEffectInstance.gameObject);
            }

            if (isAuthority)
            {
                // Centred on the last random blast point chosen in FireFlame, or on the body if no
                // tick fired.
                BlastAttack blastAttack = new BlastAttack()
                {
                    attacker = base.gameObject,
                    inflictor = base.gameObject,
                    baseDamage = (damageStat * 2.5f),
                    crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                    falloffModel = BlastAttack.FalloffModel.None,
                    procCoefficient = 1f,
                    radius = 25f,
                    position = positioner,
                    attackerFiltering = AttackerFiltering.NeverHitSelf,
                    teamIndex = base.teamComponent.teamIndex
                };
                blastAttack.Fire();
            }
            
            var effectLarger = new EffectData
            {
                origin = base.gameObject.transform.position,
                scale = 25f
            };
            // The final effect is spawned at the body with scale 25, the same figure as the final
            // blast's radius. Passing true sends it over the network.
            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("prefabs/effects/omnieffect/OmniExplosionVFXLemurianBruiserFireballImpact"), effectLarger, true);
            Util.PlaySound(EntityStates.GolemMonster.FireLaser.attackSoundString, base.gameObject);

            base.characterBody.GetComponent<CharacterMotor>().mass = 500f;

            base.characterBody._defaultCrosshairPrefab = defaultCrosshairPrefab;

            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            this.stopwatch += Time.fixedDeltaTime;
            // This fires once, on the first fixed step inside the flame window. The check on the
            // flag keeps later steps from spawning a second effect.
            if (this.stopwatch >= entryDuration && this.stopwatch < entryDuration + flamethrowerDuration && !this.hasBegunFlamethrower)
            {
                this.hasBegunFlamethrower = true;

                Util.PlaySound(EntityStates.LemurianBruiserMonster.Flamebreath.startAttackSoundString, base.gameObject);

                if (this.childLocator)
                {
                    var aimRay = GetAimRay();

                    this.muzzleTransform = childLocator.FindChild("MuzzleMouth");
                    // The effect is parented to the body's transform, so it moves with the body.
                    // It faces the current aim direction.
                    this.flamethrowerEffectInstance = Instantiate(flamethrowerEffectPrefab, base.characterBody.aimOrigin, Util.QuaternionSafeLookRotation(aimRay.direction), base.transform);
                    flamethrowerEffectInstance.transform.localScale *= 1.5f;
                    // The particle duration is stretched to match the 3-second flame window.
                    flamethrowerEffectInstance.GetComponent<ScaleParticleSystemDuration>().newDuration = flamethrowerDuration;
                }
            }
            // Once the window has passed, the flag is cleared. Because the stopwatch is now past
            // the window, the start branch above cannot run again.
            if (this.stopwatch >= entryDuration + flamethrowerDuration && this.hasBegunFlamethrower)
            {
                this.hasBegunFlamethrower = false;
            }
            if (this.hasBegunFlamethrower)
            {
                flamethrowerStopwatch += Time.deltaTime;
                // An if rather than a loop, so at most one tick fires per step even when more time
                // has built up.
                if (flamethrowerStopwatch > 1f / tickFrequency)
                {
                    this.flamethrowerStopwatch -= 1f / tickFrequency;
                    // The effect is turned to follow the aim every tick. The direction is raised
                    // by 0.1 on y before the look rotation is built, which tilts it slightly
                    // upward.
                    this.flamethrowerEffectInstance.transform.localRotation = Util.QuaternionSafeLookRotation(base.GetAimRay().direction + new Vector3(0, 0.1f, 0));
                    this.FireFlame("MuzzleMouth");
                }
            }
            // Only the authority moves to the main state. The exit blast in OnExit runs as part of
            // that transition.
            if (this.stopwatch >= flamethrowerDuration + entryDuration + exitDuration && isAuthority)
            {
                outer.SetNextStateToMain();
                return;
            }
        }

        /// <summary>
        /// Each call makes one flame tick: a thick bullet, and a 15-unit blast at a new random
        /// spot. Nothing happens on non-authority clients, so positioner only changes on the
        /// authority.
        /// </summary>
        protected void FireFlame(string muzzleString)
        {
            if (isAuthority)
            {
                // The bullet has a 1.5 radius, a 25-unit range and no falloff, and world geometry
                // stops it. Its spread varies between 1 and 5.
                BulletAttack bulletAttack = new BulletAttack()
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
                    hitEffectPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/effects/omnieffect/OmniExplosionVFXLemurianBruiserFireballImpact"),
                    isCrit = Util.CheckRoll(critStat, base.characterBody.master),
                    radius = 1.5f,
                    falloffModel = BulletAttack.FalloffModel.None,
                    stopperMask = LayerIndex.world.mask,
                    procCoefficient = 0.25f,
                    maxDistance = 25,
                    smartCollision = true,
                };
                bulletAttack.Fire();

                // The offset is subtracted from the body position. x and z each fall in [-25, 25]
                // and y in [0, 2.5], so the point is never above the body. For example, a body at
                // the origin with rolls (10, 1, -5) gives (-10, -1, 5).
                positioner = base.gameObject.transform.position - new Vector3(UnityEngine.Random.Range(-25f, 25f), UnityEngine.Random.Range(0f, 2.5f), UnityEngine.Random.Range(-25f, 25f));

                // Each tick deals full damageStat with no falloff across a 15 radius, at proc
                // 0.75. Over about 75 ticks in 3 s, these blasts land all around the body.
                BlastAttack blastAttack = new BlastAttack()
                {
                    attacker = base.gameObject,
                    inflictor = base.gameObject,
                    baseDamage = (damageStat),
                    crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                    falloffModel = BlastAttack.FalloffModel.None,
                    procCoefficient = 0.75f,
                    radius = 15f,
                    position = positioner,
                    attackerFiltering = AttackerFiltering.NeverHitSelf,
                    teamIndex = base.teamComponent.teamIndex
                };
                blastAttack.Fire();

                var effectLarger = new EffectData
                {
                    origin = positioner,
                    scale = 5f
                };
                EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("prefabs/effects/omnieffect/OmniExplosionVFXLemurianBruiserFireballImpact"), effectLarger, true);
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Only a state that requests at least PrioritySkill can interrupt this one.
            return InterruptPriority.PrioritySkill;
        }
    }
}
