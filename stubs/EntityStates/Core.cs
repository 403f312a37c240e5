// Stand-in for the game's entity state framework (EntityState, BaseState, BaseSkillState, the
// character main states, AimThrowableBase): the states the plug-in derives from, with the body
// parts and helpers they read. The main state also turns held skill buttons into skill use, as the
// game's main state does.
using System;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }

    public struct SerializableEntityStateType
    {
        public SerializableEntityStateType(Type stateType) { this.stateType = stateType; }
        public Type stateType { get; set; }
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge { get; set; }
        public float age { get; set; }

        public GameObject gameObject => outer ? outer.gameObject : null;
        public Transform transform => gameObject.transform;
        public CharacterBody characterBody => gameObject.GetComponent<CharacterBody>();
        public CharacterMotor characterMotor => gameObject.GetComponent<CharacterMotor>();
        public CharacterDirection characterDirection => gameObject.GetComponent<CharacterDirection>();
        public InputBankTest inputBank => gameObject.GetComponent<InputBankTest>();
        public TeamComponent teamComponent => gameObject.GetComponent<TeamComponent>();
        public SkillLocator skillLocator => gameObject.GetComponent<SkillLocator>();
        public ModelLocator modelLocator => gameObject.GetComponent<ModelLocator>();
        public CameraTargetParams cameraTargetParams => gameObject.GetComponent<CameraTargetParams>();
        /// <summary>
        /// Always true here; in the game it depends on which side has network authority over the
        /// object.
        /// </summary>
        public bool isAuthority => true;

        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void FixedUpdate() { }
        public virtual void Update() { }
        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;

        public float GetDeltaTime() => Time.fixedDeltaTime;
        public Transform GetModelTransform() => modelLocator ? modelLocator.modelTransform : null;
        public Animator GetModelAnimator() => GetModelTransform() ? GetModelTransform().GetComponent<Animator>() : null;
        public ChildLocator GetModelChildLocator() => GetModelTransform() ? GetModelTransform().GetComponent<ChildLocator>() : null;
        public Transform FindModelChild(string childName) => GetModelChildLocator() ? GetModelChildLocator().FindChild(childName) : null;

        public void PlayAnimation(string layerName, string animationStateName) => Play(animationStateName);
        /// <summary>
        /// The layer, playback-rate parameter and duration are ignored here; the game plays the
        /// state on the named layer and sets the rate parameter so the clip spans the duration.
        /// </summary>
        public void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration, float transition = 0f) => Play(animationStateName);
        public void PlayAnimation(string animationStateName, int layerIndex, int unused, float duration) => Play(animationStateName);
        public void PlayCrossfade(string layerName, string animationStateName, float crossfadeDuration) => Play(animationStateName);
        public void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration) => Play(animationStateName);
        void Play(string stateName) { var a = GetModelAnimator(); if (a) a.Play(stateName); }

        public static void Destroy(UnityEngine.Object obj) => UnityEngine.Object.Destroy(obj);
    }

    public class BaseState : EntityState
    {
        protected float attackSpeedStat = 1f, damageStat, critStat, moveSpeedStat;

        public override void OnEnter()
        {
            base.OnEnter();
            var body = characterBody;
            if (!body) return;
            attackSpeedStat = body.attackSpeed;
            damageStat = body.damage;
            critStat = body.crit;
            moveSpeedStat = body.moveSpeed;
        }

        public Ray GetAimRay() => inputBank ? inputBank.GetAimRay() : new Ray(transform.position, transform.forward);
        public bool RollCrit() => characterBody && Util.CheckRoll(critStat, characterBody.master);
        /// <summary>
        /// Empty here; in the game it kicks the camera aim through CameraTargetParams.
        /// </summary>
        public void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax) { }
        public void SmallHop(CharacterMotor characterMotor, float smallHopVelocity)
        {
            if (!characterMotor) return;
            characterMotor.Motor?.ForceUnground();
            characterMotor.velocity = new Vector3(characterMotor.velocity.x, Mathf.Max(characterMotor.velocity.y, smallHopVelocity), characterMotor.velocity.z);
        }
        public HitBoxGroup FindHitBoxGroup(string groupName)
        {
            var model = GetModelTransform();
            if (!model) return null;
            foreach (var g in model.GetComponentsInChildren<HitBoxGroup>())
                if (g.groupName == groupName) return g;
            // The game returns null when no child group has the name; this stub falls back to a
            // group from StandIn.Assets.
            return StandIn.Assets.HitBoxGroupFor(model, groupName);
        }
    }

    public class BaseSkillState : BaseState
    {
        public GenericSkill activatorSkillSlot { get; set; }
        public bool IsKeyDownAuthority()
        {
            if (!activatorSkillSlot || !inputBank) return false;
            var l = skillLocator;
            if (l.primary == activatorSkillSlot) return inputBank.skill1.down;
            if (l.secondary == activatorSkillSlot) return inputBank.skill2.down;
            if (l.utility == activatorSkillSlot) return inputBank.skill3.down;
            if (l.special == activatorSkillSlot) return inputBank.skill4.down;
            return false;
        }
    }

    public class Idle : EntityState { }

    public class BaseCharacterMain : BaseState
    {
        public Animator modelAnimator => GetModelAnimator();

        // As the game's main state does each frame, it writes the body's sprinting into the
        // model's animator.
        public override void Update()
        {
            base.Update();
            var a = modelAnimator;
            if (a && characterBody) a.SetBool("isSprinting", characterBody.isSprinting);
        }
    }

    // Walks where the input points, sprints while sprint is held, and uses each skill whose button
    // is held (or pressed, for skills that need a fresh press).
    public class GenericCharacterMain : BaseCharacterMain
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            var input = inputBank;
            if (!input) return;
            if (characterMotor) characterMotor.moveDirection = input.moveVector;
            if (characterBody) characterBody.isSprinting = input.sprint.down;
            var l = skillLocator;
            if (!l) return;
            TryUse(l.primary, input.skill1);
            TryUse(l.secondary, input.skill2);
            TryUse(l.utility, input.skill3);
            TryUse(l.special, input.skill4);
        }

        static void TryUse(GenericSkill skill, InputBankTest.ButtonState button)
        {
            if (!skill || !skill.skillDef) return;
            if (skill.skillDef.mustKeyPress ? button.justPressed : button.down) skill.ExecuteIfReady();
        }
    }

    public class GenericCharacterDeath : BaseState { }

    public class AimThrowableBase : BaseSkillState
    {
        public struct TrajectoryInfo
        {
            public Ray finalRay;
            public Vector3 hitPoint;
            public float speedOverride;
        }
        public GameObject arcVisualizerPrefab, endpointVisualizerPrefab, projectilePrefab;
        public float maxDistance = 100f, rayRadius, endpointVisualizerRadiusScale = 1f, projectileBaseSpeed = 40f,
            baseMinimumDuration, minimumDuration, damageCoefficient = 1f, force;
        public bool setFuse;
        protected TrajectoryInfo currentTrajectoryInfo;
        GameObject endpoint;

        public override void OnEnter()
        {
            base.OnEnter();
            minimumDuration = baseMinimumDuration / attackSpeedStat;
            if (endpointVisualizerPrefab) endpoint = UnityEngine.Object.Instantiate(endpointVisualizerPrefab);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            UpdateTrajectoryInfo(out currentTrajectoryInfo);
            if (endpoint) endpoint.transform.position = currentTrajectoryInfo.hitPoint;
            if (!KeyIsDown() && fixedAge >= minimumDuration) outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            if (endpoint) Destroy(endpoint);
            FireProjectile();
            base.OnExit();
        }

        protected virtual bool KeyIsDown() => IsKeyDownAuthority();

        /// <summary>
        /// Gives a straight ray to its hit point or to maxDistance; the game's version aims along a
        /// gravity arc using projectileBaseSpeed, so throws land elsewhere there.
        /// </summary>
        protected virtual void UpdateTrajectoryInfo(out TrajectoryInfo dest)
        {
            var ray = GetAimRay();
            dest = default;
            dest.finalRay = ray;
            dest.hitPoint = StandIn.World.Raycast(ray, maxDistance, gameObject, out var hit) ? hit.point : ray.GetPoint(maxDistance);
            dest.speedOverride = projectileBaseSpeed;
        }

        protected virtual void FireProjectile()
        {
            if (!projectilePrefab) return;
            var info = new RoR2.Projectile.FireProjectileInfo();
            ModifyProjectile(ref info);
            RoR2.Projectile.ProjectileManager.instance.FireProjectile(projectilePrefab, currentTrajectoryInfo.finalRay.origin,
                Util.QuaternionSafeLookRotation(currentTrajectoryInfo.finalRay.direction), gameObject, damageStat * damageCoefficient,
                force, RollCrit(), DamageColorIndex.Default, null, currentTrajectoryInfo.speedOverride, info.damageTypeOverride);
        }

        protected virtual void ModifyProjectile(ref RoR2.Projectile.FireProjectileInfo fireProjectileInfo) { }
    }
}
