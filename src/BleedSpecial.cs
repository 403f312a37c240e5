/*
 * Runs a special that hides the character and disables its hurtboxes, then chooses between two
 * endings from how long the special button is held. Releasing before 1.25s switches to a rapid
 * mode that roots the character and fires five small blasts at a fixed cadence; holding past that
 * and then releasing, or holding for 2.5s, triggers one large slam. OnEnter and OnExit pair up the
 * invisibility and hurtbox counters, the jump power change and the camera aim request, so every
 * entry is undone on exit. attacktype records the chosen mode and gates which branch of
 * FixedUpdate runs.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using RoR2.Navigation;
using UnityEngine.Networking;

namespace Lemurian
{
    public class BleedSpecial : BaseState
    {

        public override void OnEnter()
        {
            base.OnEnter();
            // Sprinting and a jump power of 26 are granted on entry; OnExit sets jump power to 18.
            base.characterBody.isSprinting = true;
            Util.PlaySound(EntityStates.ImpMonster.BlinkState.beginSoundString, base.gameObject);
            modelTransform = base.GetModelTransform();
            if (modelTransform)
            {
                this.animator = modelTransform.GetComponent<Animator>();
                this.characterModel = modelTransform.GetComponent<CharacterModel>();
                this.hurtboxGroup = modelTransform.GetComponent<HurtBoxGroup>();
            }
            if (this.characterModel)
            {
                // Both counters are incremented here and decremented in OnExit, so the model stays
                // hidden and cannot be hit for the whole state.
                this.characterModel.invisibilityCount++;
            }
            if (this.hurtboxGroup)
            {
                this.hurtboxGroup.hurtBoxesDeactivatorCounter++;
            }
            // Mode 0 is the hold-for-slam mode; FixedUpdate switches to 1 for the rapid blasts.
            attacktype = 0;
            this.blastCount = 5f;
            // With duration 1 and five blasts, one blast every 0.2s.
            this.durationBetweenShots = duration/this.blastCount;
            blinkDestination = base.transform.position;
            blinkStart = base.transform.position;
            // The closest ground node is used only to aim the blink effect from the start position
            // toward it.
            NodeGraph groundNodes = SceneInfo.instance.groundNodes;
            NodeGraph.NodeIndex nodeIndex = groundNodes.FindClosestNode(base.transform.position, base.characterBody.hullClassification, float.PositiveInfinity);
            groundNodes.GetNodePosition(nodeIndex, out this.blinkDestination);
            CreateBlinkEffect(Util.GetCorePosition(base.gameObject));
            EffectManager.SpawnEffect(LemPrefabs.ImpSpecialBlink, new EffectData
            {
                origin = base.transform.position,
                scale = 2.5f
            }, true);
            base.characterBody.baseJumpPower = 26f;

            if (cameraTargetParams)
            {
                // Switches the camera to the Aura aim type until OnExit disposes the request.
                aimRequest = cameraTargetParams.RequestAimType(CameraTargetParams.AimType.Aura);
            }
        }

        private void CreateBlinkEffect(Vector3 origin)
        {
            EffectData effectData = new EffectData();
            // Faces the effect from the start position toward the nearest ground node; both stay
            // fixed after OnEnter.
            effectData.rotation = Util.QuaternionSafeLookRotation(blinkDestination - blinkStart);
            effectData.origin = origin;
            EffectManager.SpawnEffect(EntityStates.ImpMonster.BlinkState.blinkPrefab, effectData, false);
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            this.stopWatch += Time.fixedDeltaTime;
            this.stopwatchBetweenShots += Time.fixedDeltaTime;
            // Releasing within the first 1.25s picks the rapid-blast mode. Only the authority sets
            // attacktype, so the rapid branch below runs only there.
            if (this.isAuthority && !base.inputBank.skill4.down && this.stopWatch < 1.25f)
            {
                attacktype = 1;
                CreateBlinkEffect(Util.GetCorePosition(base.gameObject));
            }
            // While holding in slam mode after 0.25s, a 0.1s cloak speed buff is reapplied each
            // tick so it lasts just as long as the hold.
            if(attacktype == 0 && this.isAuthority && this.stopWatch > 0.25f && base.inputBank.skill4.down)
            {
                base.characterBody.AddTimedBuffAuthority(RoR2Content.Buffs.CloakSpeed.buffIndex, 0.1f);
            }    
            // XOR fires the slam on release after 1.25s or on reaching 2.5s while still held. A
            // release before 1.25s has already set attacktype to 1, so it never reaches here. The
            // 0.26s floor keeps a press and release on the first ticks from slamming.
            if ((base.inputBank.skill4.justReleased ^ this.stopWatch >= 2.5f) && this.isAuthority && attacktype == 0 && this.stopWatch >= 0.26f)
            {
                EffectManager.SpawnEffect(LemPrefabs.ImpSpecialSlam, new EffectData
                {
                    origin = base.transform.position,
                    scale = 7.5f
                }, true);
                // One blast of 10 times damage, matching the total of the five 2 times rapid
                // blasts.
                detonate();
                Util.PlaySound(EntityStates.ImpMonster.BlinkState.endSoundString, base.gameObject);
                CreateBlinkEffect(Util.GetCorePosition(base.gameObject));
                modelTransform = base.GetModelTransform();
                if (modelTransform && EntityStates.ImpMonster.BlinkState.destealthMaterial)
                {
                    // Fades in the destealth material over 1.5s on the animator's object, using
                    // the animator found in OnEnter.
                    TemporaryOverlayInstance temporaryOverlayInstance = TemporaryOverlayManager.AddOverlay(animator.gameObject);
                    temporaryOverlayInstance.duration = 1.5f;
                    temporaryOverlayInstance.destroyComponentOnEnd = true;
                    temporaryOverlayInstance.originalMaterial = EntityStates.ImpMonster.BlinkState.destealthMaterial;
                    temporaryOverlayInstance.inspectorCharacterModel = this.animator.gameObject.GetComponent<CharacterModel>();
                    temporaryOverlayInstance.alphaCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
                    temporaryOverlayInstance.animateShaderAlpha = true;
                }
                Util.PlaySound(EntityStates.ImpBossMonster.GroundPound.initialAttackSoundString, base.gameObject);
                outer.SetNextStateToMain();
            }
            // stopwatchBetweenShots counts from entry, so a late release catches up: released at
            // 0.5s, the first tick fires and leaves 0.3s, enough for another blast on the next
            // tick.
            if (this.stopwatchBetweenShots >= this.durationBetweenShots && this.totalBlastsFired < blastCount && attacktype == 1)
            {
                Util.PlaySound(EntityStates.ImpBossMonster.GroundPound.initialAttackSoundString, base.gameObject);
                // Freezes movement during the rapid blasts; it is re-enabled only after the fifth
                // blast.
                base.characterMotor.enabled = false;
                // Subtracting instead of resetting keeps the 0.2s cadence and carries any leftover
                // time into the next shot.
                stopwatchBetweenShots -= durationBetweenShots;
                Ray aimRay = base.GetAimRay();
                Transform modelTransform = base.GetModelTransform();
                if (modelTransform)
                {
                    TemporaryOverlayInstance temporaryOverlayInstance = TemporaryOverlayManager.AddOverlay(modelTransform.GetComponent<Animator>().gameObject);
                    temporaryOverlayInstance.duration = 1.5f;
                    temporaryOverlayInstance.destroyComponentOnEnd = true;
                    temporaryOverlayInstance.originalMaterial = EntityStates.ImpMonster.BlinkState.destealthMaterial;
                    temporaryOverlayInstance.inspectorCharacterModel = this.modelTransform.GetComponent<Animator>().gameObject.GetComponent<CharacterModel>();
                    temporaryOverlayInstance.alphaCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
                    temporaryOverlayInstance.animateShaderAlpha = true;
                }
                detonate2();
                EffectManager.SpawnEffect(LemPrefabs.ImpSpecialSlam, new EffectData
                {
                    origin = base.transform.position,
                    scale = 7.5f
                }, true);

                // Each swing plays over duration / blastCount, 0.2s, matching the shot spacing.
                base.PlayAnimation("Gesture, Override", "DoubleSlash", "DoubleSlash.playbackRate", duration / blastCount, 0f);
                totalBlastsFired++;
                // Exact equality works because both are whole counts held in floats, ending at 5.
                if (totalBlastsFired == blastCount && this.isAuthority)
                {
                    base.characterMotor.enabled = true;
                    outer.SetNextStateToMain();
                }
            }
            }

        /// <summary>
        /// Blast of 10 times damage, radius 7.5, no falloff, centred on the body and never hitting
        /// the user; crit is rolled from the body's crit stat.
        /// </summary>
        protected RoR2.BlastAttack.Result detonate()
        {
            BlastAttack blastAttack = new BlastAttack
            {

                attacker = base.gameObject,
                inflictor = base.gameObject,
                teamIndex = TeamComponent.GetObjectTeam(base.gameObject),
                baseDamage = (this.damageStat * 10f),
                procCoefficient = 1.01f,
                damageType = DamageType.Generic,
                crit = Util.CheckRoll(characterBody.crit, characterBody.master),
                position = characterBody.transform.position,
                radius = 7.5f,
                falloffModel = BlastAttack.FalloffModel.None,
                attackerFiltering = AttackerFiltering.NeverHitSelf
            };
            return blastAttack.Fire();

        }
        /// <summary>
        /// Same blast as detonate at 2 times damage, fired once per rapid shot.
        /// </summary>
        protected RoR2.BlastAttack.Result detonate2()
        {
            BlastAttack blastAttack = new BlastAttack
            {

                attacker = base.gameObject,
                inflictor = base.gameObject,
                teamIndex = TeamComponent.GetObjectTeam(base.gameObject),
                baseDamage = (this.damageStat * 2f),
                procCoefficient = 1.01f,
                damageType = DamageType.Generic,
                crit = Util.CheckRoll(characterBody.crit, characterBody.master),
                position = characterBody.transform.position,
                radius = 7.5f,
                falloffModel = BlastAttack.FalloffModel.None,
                attackerFiltering = AttackerFiltering.NeverHitSelf
            };
            return blastAttack.Fire();

        }

        public override void OnExit()
        {
            // Jump power is set to 18 rather than restored from a saved value.
            base.characterBody.baseJumpPower = 18f;
            if (this.hurtboxGroup)
            {
                this.hurtboxGroup.hurtBoxesDeactivatorCounter--;
            }
            if (this.characterModel)
            {
                this.characterModel.invisibilityCount--;
            }
            base.PlayAnimation("Gesture, Additive", "BlinkEnd");
            CameraTargetParams.AimRequest aimRequest = this.aimRequest;
            // The aim request exists only if cameraTargetParams was present on entry.
            if (aimRequest != null)
            {
                aimRequest.Dispose();
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Vehicle priority lets very little interrupt the special.
            return InterruptPriority.Vehicle;
        }
        private Vector3 blinkDestination = Vector3.zero;
        private Vector3 blinkStart = Vector3.zero;

        private Transform modelTransform;
        private CameraTargetParams.AimRequest aimRequest;
        public static GameObject blinkPrefab;

        public static Material destealthMaterial;

        public static string beginSoundString;

        public static string endSoundString;

        /// <summary>
        /// Total time over which the rapid blasts are spread; shared by all instances since it is
        /// static.
        /// </summary>
        public static float duration = 1f;
        private Animator animator;
        private CharacterModel characterModel;
        private HurtBoxGroup hurtboxGroup;
        public BlastAttack blast;
        public float stopWatch;
        public float stopwatchBetweenShots;
        public float durationBetweenShots;
        /// <summary>
        /// Stored as a float so it compares directly with totalBlastsFired and divides duration.
        /// </summary>
        public float blastCount;
        public float totalBlastsFired;

        public int attacktype;
    }
}
