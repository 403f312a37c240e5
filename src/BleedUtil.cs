/*
 * Runs a short dash: on entry the character turns invisible and untargetable, drops one void spike
 * straight down from its feet, and locks in the current aim direction. Each tick replaces its
 * velocity with root motion along that direction until duration elapses, then the authority
 * returns to the main state and fires a stunning blast where it ended up. OnExit undoes the
 * hiding, plays the reappear effect when the machine is not being destroyed, and grants timed
 * buffs and sprinting on the authority.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using RoR2.Navigation;
using RoR2.Projectile;

namespace Lemurian
{
    public class BleedUtil : BaseState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            Util.PlaySound(EntityStates.ImpMonster.BlinkState.beginSoundString, base.gameObject);
            modelTransform = base.GetModelTransform();
            if (modelTransform)
            {
                this.characterModel = modelTransform.GetComponent<CharacterModel>();
                this.hurtboxGroup = modelTransform.GetComponent<HurtBoxGroup>();
            }
            if (this.characterModel)
            {
                // Incremented here and decremented in OnExit, so invisibility and disabled
                // hurtboxes last exactly for the dash.
                this.characterModel.invisibilityCount++;
            }
            if (this.hurtboxGroup)
            {
                this.hurtboxGroup.hurtBoxesDeactivatorCounter++;
            }
            // Captured once, so turning during the dash does not change its direction.
            this.blinkVector = GetBlinkVector();
            CreateBlinkEffect(Util.GetCorePosition(base.gameObject));
            if (this.isAuthority)
            {

                // The downward spike uses BleedSec's damage coefficient, 0.75 times damage by
                // default.
                ProjectileManager.instance.FireProjectile(Imp.VoidSpike, base.characterBody.footPosition, Util.QuaternionSafeLookRotation(Vector3.down), base.gameObject, this.damageStat * BleedSec.damageCoefficient, 0f, Util.CheckRoll(this.critStat, base.characterBody.master), DamageColorIndex.Default, null, -1f, null);
            }
        }

        protected virtual Vector3 GetBlinkVector()
        {
            return base.inputBank.aimDirection;
        }

        private void CreateBlinkEffect(Vector3 origin)
        {
            EffectData effectData = new EffectData();
            effectData.rotation = Util.QuaternionSafeLookRotation(this.blinkVector);
            effectData.origin = origin;
            EffectManager.SpawnEffect(EntityStates.ImpMonster.BlinkState.blinkPrefab, effectData, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            this.stopwatch += base.GetDeltaTime();
            if (base.characterMotor && base.characterDirection)
            {
                // Clearing velocity each tick means only the root motion below moves the
                // character.
                base.characterMotor.velocity = Vector3.zero;
                // Distance per tick is move speed times 11 times the tick length; at move speed 7
                // over the 0.2s duration that is about 15.4 units.
                base.characterMotor.rootMotion += this.blinkVector * (this.moveSpeedStat * this.speedCoefficient * Time.fixedDeltaTime);
            }
            if (this.stopwatch >= this.duration && base.isAuthority)
            {
                outer.SetNextStateToMain();
                // Radius 5 stunning blast at the dash end, fired on the authority after the
                // transition is requested.
                detonate();
            }
        }

        public override void OnExit()
        {
            // The reappear effects are skipped when the state machine itself is being destroyed.
            if (!outer.destroying)
            {
                Util.PlaySound(EntityStates.ImpMonster.BlinkState.endSoundString, base.gameObject);
                CreateBlinkEffect(Util.GetCorePosition(base.gameObject));
                modelTransform = base.GetModelTransform();
                if (modelTransform)
                {
                    TemporaryOverlayInstance temporaryOverlayInstance = TemporaryOverlayManager.AddOverlay(modelTransform.GetComponent<Animator>().gameObject);
                    temporaryOverlayInstance.duration = 1f;
                    temporaryOverlayInstance.destroyComponentOnEnd = true;
                    temporaryOverlayInstance.originalMaterial = EntityStates.ImpMonster.BlinkState.destealthMaterial;
                    temporaryOverlayInstance.inspectorCharacterModel = this.modelTransform.GetComponent<Animator>().gameObject.GetComponent<CharacterModel>();
                    temporaryOverlayInstance.alphaCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
                    temporaryOverlayInstance.animateShaderAlpha = true;
                }
            }
            if (this.characterModel)
            {
                // Counters are released even when the effects above were skipped, keeping them
                // balanced with OnEnter.
                this.characterModel.invisibilityCount--;
            }
            if (this.hurtboxGroup)
            {
                this.hurtboxGroup.hurtBoxesDeactivatorCounter--;
            }
            if (base.isAuthority)
            {
                // Buffs are granted only from the authority, which asks the server for them.
                base.characterBody.AddTimedBuffAuthority(Buffs.SlashBuff.buffIndex, 5f);
                // A 1s cloak speed buff right after reappearing, alongside the 5s SlashBuff.
                base.characterBody.AddTimedBuffAuthority(RoR2Content.Buffs.CloakSpeed.buffIndex, 1f);
                base.characterBody.isSprinting = true;

            }
            base.OnExit();
        }
        /// <summary>
        /// Blast at 1 times damage with a 1s stun, radius 5, no falloff, never hitting the user.
        /// </summary>
        protected RoR2.BlastAttack.Result detonate()
        {
            BlastAttack blastAttack = new BlastAttack
            {

                attacker = base.gameObject,
                inflictor = base.gameObject,
                teamIndex = TeamComponent.GetObjectTeam(base.gameObject),
                baseDamage = this.damageStat,
                procCoefficient = 1f,
                damageType = DamageType.Stun1s,
                crit = Util.CheckRoll(characterBody.crit, characterBody.master),
                position = characterBody.transform.position,
                radius = 5f,
                falloffModel = BlastAttack.FalloffModel.None,
                attackerFiltering = AttackerFiltering.NeverHitSelf
            };
            return blastAttack.Fire();

        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Frozen priority means only interrupts at that level or above can cut the dash short.
            return InterruptPriority.Frozen;
        }
        public static GameObject blinkPrefab;

        private Transform modelTransform;

        private Vector3 blinkVector = Vector3.zero;

        /// <summary>
        /// Dash length in seconds; with speedCoefficient it sets how far the dash travels.
        /// </summary>
        public float duration = 0.2f;

        public float speedCoefficient = 11f;

        private float stopwatch;

        public string beginSoundString;

        public string endSoundString;

        private CharacterModel characterModel;
        private HurtBoxGroup hurtboxGroup;
    }
}
