using EntityStates;
using RoR2;
using UnityEngine;
using RoR2.Navigation;
using RoR2.Projectile;

namespace Lemurian
{
    /// <summary>
    /// Utility skill, the Shadow Blink variant of BleedUtil. The same invisible blink, spike, stun
    /// blast and buffs, but the target is the ground node nearest the point ahead, and the body is
    /// placed along the way instead of swept, so enemies in between do not block it.
    /// </summary>
    public class BleedUtil2 : BaseState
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
                // This and the hurtbox counter below are undone in OnExit, so the pair must stay
                // balanced.
                this.characterModel.invisibilityCount++;
            }
            if (this.hurtboxGroup)
            {
                HurtBoxGroup hurtBoxGroup = this.hurtboxGroup;
                int hurtBoxesDeactivatorCounter = hurtBoxGroup.hurtBoxesDeactivatorCounter + 1;
                hurtBoxGroup.hurtBoxesDeactivatorCounter = hurtBoxesDeactivatorCounter;
            }
            // The aim is flattened, so the blink runs along the ground. Same distance as BleedUtil:
            // moveSpeed × 11 × 0.2.
            Vector3 aim = base.inputBank.aimDirection;
            this.blinkVector = new Vector3(aim.x, 0f, aim.z).normalized;
            this.blinkStart = base.transform.position;
            this.blinkDestination = this.blinkStart + this.blinkVector * (this.moveSpeedStat * this.speedCoefficient * this.duration);
            // The nearest ground node for this hull becomes the target. Without one the body stays
            // on the flat line.
            NodeGraph groundNodes = SceneInfo.instance.groundNodes;
            NodeGraph.NodeIndex nodeIndex = groundNodes.FindClosestNode(this.blinkDestination, base.characterBody.hullClassification, float.PositiveInfinity);
            if (groundNodes.GetNodePosition(nodeIndex, out Vector3 nodePosition))
            {
                this.blinkDestination = nodePosition + (base.transform.position - base.characterBody.footPosition);
            }
            CreateBlinkEffect(Util.GetCorePosition(base.gameObject));
            if (this.isAuthority)
            {
                // Fired straight down from the feet for 0.75 × damage, using BleedSec's
                // coefficient.
                ProjectileManager.instance.FireProjectile(Imp.VoidSpike, base.characterBody.footPosition, Util.QuaternionSafeLookRotation(Vector3.down), base.gameObject, this.damageStat * BleedSec.damageCoefficient, 0f, Util.CheckRoll(this.critStat, base.characterBody.master), DamageColorIndex.Default, null, -1f, null);
            }
        }

        private void CreateBlinkEffect(Vector3 origin)
        {
            EffectData effectData = new EffectData();
            effectData.rotation = Util.QuaternionSafeLookRotation(this.blinkDestination - this.blinkStart);
            effectData.origin = origin;
            EffectManager.SpawnEffect(EntityStates.ImpMonster.BlinkState.blinkPrefab, effectData, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            this.stopwatch += base.GetDeltaTime();
            if (base.characterMotor)
            {
                base.characterMotor.velocity = Vector3.zero;
                // Placed, not moved, so nothing on the way collides with the body.
                float t = Mathf.Clamp01(this.stopwatch / this.duration);
                base.characterMotor.Motor.SetPosition(this.blinkStart + (this.blinkDestination - this.blinkStart) * t, true);
            }
            if (this.stopwatch >= this.duration && base.isAuthority)
            {
                outer.SetNextStateToMain();
                // 1 × damage within radius 5, stunning for 1 s.
                detonate();
            }
        }

        public override void OnExit()
        {
            // Visuals are skipped while the state machine is being destroyed.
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
                this.characterModel.invisibilityCount--;
            }
            if (this.hurtboxGroup)
            {
                HurtBoxGroup hurtBoxGroup = this.hurtboxGroup;
                int hurtBoxesDeactivatorCounter = hurtBoxGroup.hurtBoxesDeactivatorCounter - 1;
                hurtBoxGroup.hurtBoxesDeactivatorCounter = hurtBoxesDeactivatorCounter;
            }
            if (base.isAuthority)
            {
                // Buffs are granted only on the authority. SlashBuff is read by BleedMelee.
                base.characterBody.AddTimedBuff(Buffs.SlashBuff, 5f);
                base.characterBody.AddTimedBuff(RoR2Content.Buffs.CloakSpeed, 1f);
                base.characterBody.isSprinting = true;
            }
            base.OnExit();
        }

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
            return InterruptPriority.Frozen;
        }

        private Transform modelTransform;

        private Vector3 blinkVector = Vector3.zero;
        private Vector3 blinkStart = Vector3.zero;
        private Vector3 blinkDestination = Vector3.zero;

        public float duration = 0.2f;

        public float speedCoefficient = 11f;

        private float stopwatch;

        private CharacterModel characterModel;
        private HurtBoxGroup hurtboxGroup;
    }
}
