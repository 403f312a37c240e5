// Stand-in for the game's character parts: bodies with stats and buffs, health, teams, input,
// motors, models, skills, masters and runs. Plain rules only, enough for the plug-in's jobs to show
// their results; each game event is printed through StandIn.World.Log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EntityStates;
using KinematicCharacterController;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public enum TeamIndex : sbyte { None = -1, Neutral = 0, Player, Monster, Lunar, Void }

    // The teams a search keeps, one bit a team.
    public struct TeamMask
    {
        uint bits;
        internal static readonly TeamMask all = new TeamMask { bits = ~0u };
        public bool HasTeam(TeamIndex team) => (bits & (1u << (int)team)) != 0;
        public static TeamMask GetEnemyTeams(TeamIndex team) => new TeamMask { bits = all.bits & ~(1u << (int)team) };
    }

    public class TeamComponent : NetworkBehaviour
    {
        public TeamIndex teamIndex { get; set; } = TeamIndex.Neutral;
        public static TeamIndex GetObjectTeam(GameObject gameObject)
            => gameObject && gameObject.GetComponent<TeamComponent>() is TeamComponent t ? t.teamIndex : TeamIndex.None;
        // Neutral is the enemy of every team, as in the game.
        internal static bool AreEnemies(TeamIndex a, TeamIndex b) => a != b || a == TeamIndex.Neutral;
    }

    public class BuffDef : ScriptableObject
    {
        public Color buffColor = Color.white;
        public bool canStack;
        public bool isDebuff;
        public Sprite iconSprite;
        public EliteDef eliteDef;

        // The game's buff catalogue gives each definition its index; here each one made gets the next.
        static readonly List<BuffDef> catalog = new List<BuffDef>();
        public BuffIndex buffIndex { get; }
        public BuffDef() { buffIndex = (BuffIndex)catalog.Count; catalog.Add(this); }
        internal static BuffDef Find(BuffIndex index) => catalog[(int)index];
    }
    public enum BuffIndex { }
    public class EliteDef : ScriptableObject { }
    public class ItemDef : ScriptableObject { }
    public class EquipmentDef : ScriptableObject { }
    public class UnlockableDef : ScriptableObject { }
    public enum HullClassification { }

    public class CharacterBody : NetworkBehaviour, StandIn.ITicking
    {
        public string baseNameToken = "";
        public string subtitleNameToken = "";
        [Flags] public enum BodyFlags : uint { IgnoreFallDamage = 1, ImmuneToExecutes = 4 }
        public BodyFlags bodyFlags;
        public float baseMaxHealth = 100f, levelMaxHealth = 30f;
        public float baseRegen = 1f, levelRegen = 0.2f;
        public float baseDamage = 12f, levelDamage = 2.4f;
        public float baseArmor;
        public float baseMoveSpeed = 7f, levelMoveSpeed;
        public float baseCrit = 1f;
        public float baseJumpPower = 15f;
        public float baseAcceleration = 80f;
        public float sprintingSpeedMultiplier = 1.45f;
        public bool autoCalculateLevelStats;
        public Transform aimOriginTransform;
        public HullClassification hullClassification;
        public GameObject preferredPodPrefab;
        public GameObject _defaultCrosshairPrefab;
        public AnimationCurve spreadBloomCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        public float spreadBloomDecayTime = 0.45f;

        public float maxHealth { get; private set; }
        public float regen { get; private set; }
        public float damage { get; private set; }
        public float armor { get; private set; }
        public float moveSpeed { get; private set; }
        public float attackSpeed { get; private set; }
        public float crit { get; private set; }
        public float level { get; private set; } = 1f;
        public bool isSprinting { get => _sprinting; set { if (_sprinting != value) { _sprinting = value; statsDirty = true; } } }
        bool _sprinting;
        public float spreadBloomAngle { get; private set; }
        public GameObject defaultCrosshairPrefab => _defaultCrosshairPrefab;
        public CharacterMaster master { get; internal set; }
        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public SkillLocator skillLocator => GetComponent<SkillLocator>();
        public InputBankTest inputBank => GetComponent<InputBankTest>();
        public ModelLocator modelLocator => GetComponent<ModelLocator>();
        public Vector3 footPosition => transform.position;
        public Vector3 corePosition => transform.position + Vector3.up;
        public Vector3 aimOrigin => aimOriginTransform ? aimOriginTransform.position : corePosition;
        public HurtBox mainHurtBox => modelLocator && modelLocator.modelTransform && modelLocator.modelTransform.GetComponent<HurtBoxGroup>() is HurtBoxGroup g ? g.mainHurtBox : null;
        public float radius => GetComponent<CapsuleCollider>() is CapsuleCollider c ? c.radius : 0.5f;

        // Buff stacks, and one timer per timed stack.
        Dictionary<BuffDef, int> buffs = new Dictionary<BuffDef, int>();
        List<(BuffDef def, float left)> timedBuffs = new List<(BuffDef, float)>();
        internal bool statsDirty = true;

        internal override Component ShallowCopy()
        {
            var c = (CharacterBody)base.ShallowCopy();
            c.buffs = new Dictionary<BuffDef, int>();
            c.timedBuffs = new List<(BuffDef, float)>();
            return c;
        }

        public int GetBuffCount(BuffDef buffDef) => buffDef != null && buffs.TryGetValue(buffDef, out var n) ? n : 0;
        public bool HasBuff(BuffDef buffDef) => GetBuffCount(buffDef) > 0;
        public BuffDef[] BuffDefs => buffs.Keys.ToArray();

        public void AddBuff(BuffDef buffDef)
        {
            if (buffDef == null) return;
            int n = GetBuffCount(buffDef);
            buffs[buffDef] = buffDef.canStack ? n + 1 : 1;
            StandIn.World.Log($"buff {this} +{buffDef.name} ({buffs[buffDef]})");
            statsDirty = true;
        }
        public void RemoveBuff(BuffDef buffDef)
        {
            int n = GetBuffCount(buffDef);
            if (n == 0) return;
            if (n == 1) buffs.Remove(buffDef); else buffs[buffDef] = n - 1;
            StandIn.World.Log($"buff {this} -{buffDef.name} ({n - 1})");
            statsDirty = true;
        }
        public void AddTimedBuff(BuffDef buffDef, float duration)
        {
            if (buffDef == null) return;
            if (!buffDef.canStack && HasBuff(buffDef))
            {
                // A non-stacking buff only has its timer raised.
                for (int i = 0; i < timedBuffs.Count; i++)
                    if (timedBuffs[i].def == buffDef) { timedBuffs[i] = (buffDef, Mathf.Max(timedBuffs[i].left, duration)); return; }
                return;
            }
            timedBuffs.Add((buffDef, duration));
            AddBuff(buffDef);
            StandIn.World.Log($"buff {this} {buffDef.name} for {duration:0.##}s");
        }
        // The host is the server, so the buff is added here at once.
        public void AddTimedBuffAuthority(BuffIndex buffType, float duration) => AddTimedBuff(BuffDef.Find(buffType), duration);
        public void ClearTimedBuffs(BuffDef buffDef)
        {
            timedBuffs.RemoveAll(t => t.def == buffDef);
            while (HasBuff(buffDef)) RemoveBuff(buffDef);
        }

        /// <summary>
        /// This does nothing here. In the game, the aim timer keeps the body turned toward its aim
        /// direction for that long.
        /// </summary>
        public void SetAimTimer(float duration) { }
        public void AddSpreadBloom(float value) => spreadBloomAngle = Mathf.Min(1f, spreadBloomAngle + value);
        /// <summary>
        /// This ignores canOnlyIncreaseBloom, so it can lower the bloom. The game's version keeps
        /// the larger value while that flag is true.
        /// </summary>
        public void SetSpreadBloom(float value, bool canOnlyIncreaseBloom = true) => spreadBloomAngle = value;

        internal void SetLevel(float newLevel) { level = newLevel; statsDirty = true; RecalculateStats(); }

        public void RecalculateStats()
        {
            if (hookedRecalculate == null)
                hookedRecalculate = On.RoR2.CharacterBody.Wrap(self => self.BaseRecalculateStats());
            hookedRecalculate(this);
            statsDirty = false;
            var hc = healthComponent;
            // Raising maxHealth here only caps health and never adds to it. The game heals a body
            // by the amount its maximum grew.
            if (hc) hc.OnMaxHealthChanged();
        }
        static On.RoR2.CharacterBody.orig_RecalculateStats hookedRecalculate;
        internal static void ResetHooks() => hookedRecalculate = null;

        /// <summary>
        /// Only base and per-level values count here: buffs, items and elite status change no stat,
        /// and attackSpeed stays 1. The game's RecalculateStats folds all of these in.
        /// </summary>
        void BaseRecalculateStats()
        {
            float l = level - 1f;
            maxHealth = baseMaxHealth + levelMaxHealth * l;
            regen = baseRegen + levelRegen * l;
            damage = baseDamage + levelDamage * l;
            armor = baseArmor;
            moveSpeed = (baseMoveSpeed + levelMoveSpeed * l) * (isSprinting ? sprintingSpeedMultiplier : 1f);
            attackSpeed = 1f;
            crit = baseCrit;
        }

        void StandIn.ITicking.Tick(float dt)
        {
            for (int i = timedBuffs.Count - 1; i >= 0; i--)
            {
                var (def, left) = timedBuffs[i];
                left -= dt;
                if (left > 0f) { timedBuffs[i] = (def, left); continue; }
                timedBuffs.RemoveAt(i);
                RemoveBuff(def);
            }
            // Bloom falls linearly to zero over spreadBloomDecayTime, and spreadBloomCurve is
            // never applied. The game maps the decaying value through that curve.
            spreadBloomAngle = Mathf.Max(0f, spreadBloomAngle - dt / Mathf.Max(spreadBloomDecayTime, 0.01f));
            if (statsDirty) RecalculateStats();
        }

        public override string ToString() => name;
    }

    public class HealthComponent : NetworkBehaviour, StandIn.ITicking
    {
        public CharacterBody body;
        public float health { get; internal set; }
        public float fullHealth => body ? body.maxHealth : 100f;
        public bool alive => health > 0f;
        public float combinedHealthFraction => fullHealth > 0 ? health / fullHealth : 0f;
        // The game counts a body as low on health at a quarter of its health or less.
        public bool isHealthLow => combinedHealthFraction <= 0.25f;
        bool started;

        internal override void OnAdded() => body = GetComponent<CharacterBody>();

        internal void OnMaxHealthChanged()
        {
            if (!started) { started = true; health = fullHealth; }
            health = Mathf.Min(health, fullHealth);
        }

        public void TakeDamage(DamageInfo damageInfo)
        {
            if (hookedTakeDamage == null)
                hookedTakeDamage = On.RoR2.HealthComponent.Wrap((self, di) => self.BaseTakeDamage(di));
            hookedTakeDamage(this, damageInfo);
        }
        static On.RoR2.HealthComponent.orig_TakeDamage hookedTakeDamage;
        internal static void ResetHooks() => hookedTakeDamage = null;

        void BaseTakeDamage(DamageInfo di)
        {
            if (!alive) return;
            float amount = di.damage;
            if (di.crit) amount *= 2f;
            float armor = body ? body.armor : 0f;
            // The game's armor rule: positive armor scales damage by 100 / (100 + armor).
            amount *= armor >= 0f ? 100f / (100f + armor) : 2f - 100f / (100f - armor);
            // There is no shield or barrier here, so all damage left after crit and armor comes
            // off health.
            health -= amount;
            var type = di.damageType.damageType;
            StandIn.World.Log($"damage {Name(di.attacker)} -> {this.gameObject.name} {amount:0.##}{(di.crit ? " crit" : "")} proc {di.procCoefficient:0.##} {type}{(di.damageColorIndex != DamageColorIndex.Default ? " " + di.damageColorIndex : "")} (health {Mathf.Max(health, 0):0.##}/{fullHealth:0.##})");
            var victim = body;
            if (di.procCoefficient > 0f && victim)
            {
                if ((type & DamageType.BleedOnHit) != 0) DotController.InflictDot(gameObject, di.attacker, DotController.DotIndex.Bleed, 3f * di.procCoefficient);
                if ((type & DamageType.IgniteOnHit) != 0) DotController.InflictDot(gameObject, di.attacker, DotController.DotIndex.Burn, 4f * di.procCoefficient);
                if ((type & DamageType.BlightOnHit) != 0) DotController.InflictDot(gameObject, di.attacker, DotController.DotIndex.Blight, 5f * di.procCoefficient);
                // Stun1s, Shock5s and Freeze2s each give a one-second stun here. The game shocks
                // for five seconds and freezes for two.
                if ((type & (DamageType.Stun1s | DamageType.Shock5s | DamageType.Freeze2s)) != 0 && GetComponent<SetStateOnHurt>() is SetStateOnHurt s) s.SetStun(1f);
            }
            if (health <= 0f)
            {
                StandIn.World.Log($"death {gameObject.name}");
                // The game hands a dying body to its death state, while this stub destroys the
                // object at once.
                Destroy(gameObject);
            }
        }

        public float Heal(float amount, ProcChainMask procChainMask, bool nonRegen = true)
        {
            if (!alive) return 0f;
            float before = health;
            health = Mathf.Min(fullHealth, health + amount);
            if (nonRegen) StandIn.World.Log($"heal {gameObject.name} {health - before:0.##} (health {health:0.##}/{fullHealth:0.##})");
            return health - before;
        }

        public void TakeDamageForce(DamageInfo damageInfo, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            if (GetComponent<CharacterMotor>() is CharacterMotor m) m.ApplyForce(damageInfo.force, alwaysApply, disableAirControlUntilCollision);
        }

        internal void SetHealthFraction(float fraction) => health = Mathf.Clamp01(fraction) * fullHealth;

        void StandIn.ITicking.Tick(float dt)
        {
            if (alive && body) health = Mathf.Min(fullHealth, health + body.regen * dt);
        }

        static string Name(GameObject go) => go ? go.name : "world";
    }

    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState
        {
            public bool down;
            public bool wasDown;
            public bool justPressed => down && !wasDown;
            public bool justReleased => !down && wasDown;
        }
        public ButtonState skill1, skill2, skill3, skill4, sprint, jump;
        public Vector3 aimDirection { get; set; } = Vector3.forward;
        public Vector3 moveVector { get; set; }
        public Vector3 aimOrigin => GetComponent<CharacterBody>() is CharacterBody b ? b.aimOrigin : transform.position;
        public Ray GetAimRay() => new Ray(aimOrigin, aimDirection);

        internal void EndFrame()
        {
            skill1.wasDown = skill1.down; skill2.wasDown = skill2.down; skill3.wasDown = skill3.down;
            skill4.wasDown = skill4.down; sprint.wasDown = sprint.down; jump.wasDown = jump.down;
        }
    }

    public class CharacterDirection : MonoBehaviour
    {
        public float turnSpeed = 360f;
        public Vector3 moveVector;
        public Vector3 forward { get => transform.forward; set => transform.forward = value; }
    }

    public class CharacterMotor : NetworkBehaviour, StandIn.ITicking
    {
        public struct MovementHitInfo { public Vector3 velocity; }
        public delegate void MovementHitDelegate(ref MovementHitInfo movementHitInfo);
        public event MovementHitDelegate onMovementHit;

        public KinematicCharacterMotor Motor => GetComponent<KinematicCharacterMotor>();
        public CharacterDirection characterDirection => GetComponent<CharacterDirection>();
        public float mass = 100f;
        public float airControl = 0.25f;
        public Vector3 velocity;
        public Vector3 rootMotion;
        public Vector3 moveDirection { get; set; }
        public bool isGrounded => transform.position.y <= 0.001f && velocity.y <= 0f;
        public bool disableAirControlUntilCollision;
        public float walkSpeed => GetComponent<CharacterBody>() is CharacterBody b ? b.moveSpeed : 7f;
        // The game's gravity.
        const float Gravity = -30f;

        internal override Component ShallowCopy()
        {
            var c = (CharacterMotor)base.ShallowCopy();
            c.onMovementHit = null;
            return c;
        }

        public void ApplyForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            if (mass <= 0f) return;
            velocity += force / mass;
            if (force.y > 0f && velocity.y > 0f) Motor?.ForceUnground();
            this.disableAirControlUntilCollision |= disableAirControlUntilCollision;
        }

        void StandIn.ITicking.Tick(float dt)
        {
            bool wasGrounded = transform.position.y <= 0.001f;
            var p = transform.position + rootMotion + moveDirection * walkSpeed * dt;
            rootMotion = Vector3.zero;
            if (!wasGrounded || velocity.y > 0f) velocity += new Vector3(0, Gravity * dt, 0);
            p += velocity * dt;
            // The ground here is the plane at height zero, while the game's motor collides with
            // the level's geometry.
            if (p.y <= 0f)
            {
                p.y = 0f;
                if (!wasGrounded || velocity.y < 0f)
                {
                    var hit = new MovementHitInfo { velocity = velocity };
                    velocity = Vector3.zero;
                    disableAirControlUntilCollision = false;
                    // onMovementHit fires only on landing here. The game raises it on any
                    // collision while moving, walls included.
                    onMovementHit?.Invoke(ref hit);
                }
                else velocity = new Vector3(velocity.x * 0.8f, 0, velocity.z * 0.8f);
            }
            transform.position = p;
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelBaseTransform;
        Transform _modelTransform;
        public Transform modelTransform { get => _modelTransform; set => _modelTransform = value; }
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }
        public RendererInfo[] baseRendererInfos = new RendererInfo[0];
        public ItemDisplayRuleSet itemDisplayRuleSet;
        public CharacterBody body;
        public int invisibilityCount { get; set; }
        internal readonly List<TemporaryOverlayInstance> overlays = new List<TemporaryOverlayInstance>();
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins = new SkinDef[0];
        public void ApplySkin(int skinIndex)
        {
            if (skinIndex < 0 || skinIndex >= skins.Length) return;
            skins[skinIndex].Apply(gameObject);
        }
    }

    public class HurtBox : MonoBehaviour
    {
        public HealthComponent healthComponent;
    }
    public class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox mainHurtBox;
        public int hurtBoxesDeactivatorCounter { get; set; }
    }
    public class HitBox : MonoBehaviour { }
    public class HitBoxGroup : MonoBehaviour
    {
        public string groupName;
        public HitBox[] hitBoxes = new HitBox[0];
    }
    public class AimAnimator : MonoBehaviour { }
    public class LimbMatcher : MonoBehaviour
    {
        public void SetChildLocator(ChildLocator childLocator) { }
    }
    public class TeleportOutController : NetworkBehaviour
    {
        public static string tpOutSoundString = "Play_UI_teleport_off_map";
    }
    public class SetStateOnHurt : NetworkBehaviour
    {
        public bool canBeHitStunned = true;
        /// <summary>
        /// This only logs. The game's SetStun puts the body into a stun state.
        /// </summary>
        public void SetStun(float duration)
        {
            StandIn.World.Log($"stun {gameObject.name} {duration:0.##}s");
        }
    }
    public class DeathRewards : MonoBehaviour { public UnlockableDef logUnlockableDef; }

    public class CameraTargetParams : MonoBehaviour
    {
        public CharacterCameraParams cameraParams;
        public enum AimType { Aura }
        public class AimRequest : IDisposable
        {
            internal CameraTargetParams owner;
            public AimType aimType;
            public void Dispose()
            {
                if (owner == null) return;
                owner.aimRequests.Remove(this);
                StandIn.World.Log($"camera {owner.gameObject.name} aim {aimType} released");
                owner = null;
            }
        }
        internal List<AimRequest> aimRequests = new List<AimRequest>();
        internal override Component ShallowCopy()
        {
            var c = (CameraTargetParams)base.ShallowCopy();
            c.aimRequests = new List<AimRequest>();
            return c;
        }
        public AimRequest RequestAimType(AimType aimType)
        {
            var r = new AimRequest { owner = this, aimType = aimType };
            aimRequests.Add(r);
            StandIn.World.Log($"camera {gameObject.name} aim {aimType} requested");
            return r;
        }
    }
    public struct BlendableFloat
    {
        public float value;
        public static implicit operator BlendableFloat(float v) => new BlendableFloat { value = v };
    }
    public struct BlendableVector3
    {
        public Vector3 value;
        public static implicit operator BlendableVector3(Vector3 v) => new BlendableVector3 { value = v };
    }
    public struct CharacterCameraParamsData
    {
        public BlendableFloat minPitch, maxPitch, wallCushion, pivotVerticalOffset;
        public BlendableVector3 idealLocalCameraPos;
    }
    public class CharacterCameraParams : ScriptableObject { public CharacterCameraParamsData data; }

    public class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary, secondary, utility, special;
        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken, skillDescriptionToken, keywordToken;
            public Sprite icon;
        }
        public PassiveSkill passiveSkill;
        public GenericSkill[] allSkills => GetComponents<GenericSkill>();
    }

    public class GenericSkill : MonoBehaviour, StandIn.ITicking
    {
        public string skillName;
        SkillFamily _skillFamily;
        public SkillFamily skillFamily => _skillFamily;
        SkillDef baseSkill;
        public SkillDef skillDef => baseSkill ?? (_skillFamily && _skillFamily.variants.Length > 0 ? _skillFamily.variants[0].skillDef : null);
        public int stock { get; set; } = -1;
        public float rechargeStopwatch { get; private set; }
        public int maxStock => skillDef ? skillDef.baseMaxStock : 1;
        public float cooldownRemaining => skillDef && stock < maxStock ? Mathf.Max(0f, skillDef.baseRechargeInterval - rechargeStopwatch) : 0f;
        // The state this skill started and that has not ended yet.
        EntityState runningState;
        public CharacterBody characterBody => GetComponent<CharacterBody>();

        public void SetBaseSkill(SkillDef skillDef)
        {
            baseSkill = skillDef;
            if (skillDef && skillDef.fullRestockOnAssign) stock = skillDef.baseMaxStock;
            rechargeStopwatch = 0f;
            StandIn.World.Log($"skill {gameObject.name} {SlotName} set to {skillDef?.skillNameToken}");
        }

        internal string SlotName
        {
            get
            {
                var l = GetComponent<SkillLocator>();
                if (l)
                {
                    if (l.primary == this) return "primary";
                    if (l.secondary == this) return "secondary";
                    if (l.utility == this) return "utility";
                    if (l.special == this) return "special";
                }
                return skillName;
            }
        }

        public bool ExecuteIfReady()
        {
            var def = skillDef;
            if (!def || stock < def.requiredStock) return false;
            var machine = gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == def.activationStateMachineName);
            if (!machine || !machine.CanInterruptState(def.interruptPriority)) return false;
            var state = EntityStateCatalog.InstantiateState(def.activationState);
            if (state is BaseSkillState s) s.activatorSkillSlot = this;
            stock -= def.stockToConsume;
            if (stock < 0) stock = 0;
            runningState = state;
            StandIn.World.Log($"skill {gameObject.name} {SlotName} {def.skillNameToken} ({stock} stock left)");
            if (def.cancelSprintingOnActivation && characterBody) characterBody.isSprinting = false;
            machine.SetNextState(state);
            machine.ApplyNextState();
            return true;
        }

        void StandIn.ITicking.Tick(float dt)
        {
            var def = skillDef;
            if (!def) return;
            if (stock < 0) stock = def.baseMaxStock;
            if (runningState != null && runningState.outer && runningState.outer.state != runningState) runningState = null;
            if (stock >= def.baseMaxStock) { rechargeStopwatch = 0f; return; }
            // A skill that begins its cooldown at its end does not recharge while it runs.
            if (def.beginSkillCooldownOnSkillEnd && runningState != null) return;
            rechargeStopwatch += dt;
            // The cooldown here is always baseRechargeInterval, while the game shortens skill
            // cooldowns with items.
            if (rechargeStopwatch >= def.baseRechargeInterval)
            {
                rechargeStopwatch = 0f;
                stock = Math.Min(def.baseMaxStock, stock + Math.Max(1, def.rechargeStock));
            }
        }
    }

    public class CharacterMaster : NetworkBehaviour
    {
        public GameObject bodyPrefab;
        public TeamIndex teamIndex = TeamIndex.Monster;
        GameObject bodyInstance;
        public CharacterBody GetBody() => bodyInstance ? bodyInstance.GetComponent<CharacterBody>() : null;
        public GameObject GetBodyObject() => bodyInstance;
        public float level = 1f;
        // Skins and loadout chosen for the next body, as the game's loadout does.
        internal int skinIndex;
        internal Dictionary<string, int> loadout = new Dictionary<string, int>();

        public CharacterBody Respawn(Vector3 footPosition, Quaternion rotation, bool wasRevivedMidStage = false)
        {
            var old = bodyInstance;
            if (old) Destroy(old);
            var body = SpawnBody(footPosition, rotation);
            StandIn.World.Log($"respawn {name} as {body.gameObject.name}");
            return body;
        }

        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            var go = Instantiate(bodyPrefab, position, rotation);
            go.name = bodyPrefab.name;
            bodyInstance = go;
            var body = go.GetComponent<CharacterBody>();
            body.master = this;
            var team = go.GetComponent<TeamComponent>();
            if (team) team.teamIndex = teamIndex;
            var skills = go.GetComponent<SkillLocator>();
            foreach (var pair in loadout)
            {
                var slot = typeof(SkillLocator).GetField(pair.Key)?.GetValue(skills) as GenericSkill;
                if (slot && pair.Value < slot.skillFamily.variants.Length) slot.SetBaseSkill(slot.skillFamily.variants[pair.Value].skillDef);
            }
            var model = go.GetComponent<ModelLocator>()?.modelTransform;
            var skins = model ? model.GetComponent<ModelSkinController>() : null;
            if (skins) skins.ApplySkin(skinIndex);
            body.SetLevel(level);
            if (body.healthComponent) body.healthComponent.OnMaxHealthChanged();
            StandIn.World.Start(go);
            return body;
        }
    }

    public class Run : NetworkBehaviour
    {
        public static Run instance;
        public int loopClearCount { get; internal set; }
    }
}

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour { }
    public sealed class NetworkIdentity : MonoBehaviour { }
    public sealed class NetworkServer
    {
        // The host is the server: one player, no clients.
        public static bool active => true;
    }
}
