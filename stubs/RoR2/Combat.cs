// Stand-in for the game's attacks and effects: damage info and types, blasts, bullets, melee
// overlaps, target searches, damage over time, effects, overlays, layers and the Util helpers.
// Hits are worked out against StandIn.World's bodies; each attack and effect is printed.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2.Audio;
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// Each attack scans StandIn.World's bodies and filters them by team. It builds one DamageInfo
    /// per hit and hands it to the victim's HealthComponent, first as force and then as damage.
    /// </summary>
    [Flags]
    public enum DamageType : uint
    {
        Generic = 0, SlowOnHit = 1 << 3, Stun1s = 1 << 5, BleedOnHit = 1 << 6, IgniteOnHit = 1 << 7, Freeze2s = 1 << 8,
        Shock5s = 1 << 11, BlightOnHit = 1 << 14
    }
    public enum DamageSource : byte { Primary = 1 }
    public struct DamageTypeCombo
    {
        public DamageType damageType;
        public DamageSource damageSource;
        public static implicit operator DamageTypeCombo(DamageType t) => new DamageTypeCombo { damageType = t };
        public override string ToString() => damageType.ToString();
    }
    public enum DamageColorIndex : byte { Default, Item = 2, Bleed }
    public struct ProcChainMask { }
    public enum AttackerFiltering { Default, AlwaysHit, NeverHitSelf, AlwaysHitSelf }

    public class DamageInfo
    {
        public GameObject attacker, inflictor;
        public float damage, procCoefficient = 1f;
        public bool crit;
        public Vector3 position, force;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
        public DotController.DotIndex dotIndex = DotController.DotIndex.None;
    }

    // Hits every living body that is an enemy of the attacking team within the radius.
    public class BlastAttack
    {
        public enum FalloffModel { None, Linear, SweetSpot }
        public struct Result { public int hitCount; }
        public GameObject attacker, inflictor;
        public TeamIndex teamIndex = TeamIndex.Neutral;
        public AttackerFiltering attackerFiltering;
        public Vector3 position, bonusForce;
        public float radius, baseDamage, baseForce, procCoefficient = 1f;
        public bool crit;
        public DamageTypeCombo damageType;
        public FalloffModel falloffModel = FalloffModel.Linear;
        public EffectIndex impactEffect = EffectIndex.Invalid;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;

        /// <summary>
        /// Every body in range takes the full baseDamage, because falloffModel and impactEffect are
        /// never read here. RoR2 is unlike this: its default Linear falloff lowers damage with
        /// distance from the centre.
        /// </summary>
        public Result Fire()
        {
            var hits = new List<HealthComponent>();
            foreach (var body in StandIn.World.Bodies())
            {
                if (body.gameObject == attacker && attackerFiltering == AttackerFiltering.NeverHitSelf) continue;
                if (body.gameObject != attacker || attackerFiltering != AttackerFiltering.AlwaysHitSelf)
                    if (!TeamComponent.AreEnemies(teamIndex, TeamComponent.GetObjectTeam(body.gameObject))) continue;
                var col = body.GetComponent<Collider>();
                float d = col ? col.DistanceTo(position) : Vector3.Distance(body.corePosition, position);
                if (d <= radius) hits.Add(body.healthComponent);
            }
            StandIn.World.Log($"blast {Name(attacker)} at {position} r {radius:0.##} dmg {baseDamage:0.##} proc {procCoefficient:0.##} {damageType} hits {hits.Count}");
            foreach (var hc in hits)
            {
                var dir = (hc.body.corePosition - position).normalized;
                var di = new DamageInfo
                {
                    attacker = attacker, inflictor = inflictor, damage = baseDamage, crit = crit,
                    procCoefficient = procCoefficient, damageType = damageType, position = hc.body.corePosition,
                    force = dir * baseForce + bonusForce, damageColorIndex = damageColorIndex, procChainMask = procChainMask
                };
                hc.TakeDamageForce(di, false, false);
                hc.TakeDamage(di);
            }
            return new Result { hitCount = hits.Count };
        }
        static string Name(GameObject go) => go ? go.name : "world";
    }

    // A ray (thickened by the radius) that stops at the first enemy body or the ground.
    public class BulletAttack
    {
        public enum FalloffModel { None, DefaultBullet, Buckshot }
        public GameObject owner, weapon, hitEffectPrefab, tracerEffectPrefab;
        public Vector3 origin, aimVector;
        public float damage, force, procCoefficient = 1f, maxDistance = 200f, radius, minSpread, maxSpread;
        public uint bulletCount = 1;
        public bool isCrit, smartCollision;
        public LayerMask stopperMask;
        public string muzzleName;
        public DamageTypeCombo damageType;
        public FalloffModel falloffModel = FalloffModel.DefaultBullet;
        public DamageColorIndex damageColorIndex;

        /// <summary>
        /// Every bullet flies exactly along aimVector, because minSpread, maxSpread, falloffModel
        /// and tracerEffectPrefab are not read here. RoR2 is unlike this: it spreads each bullet
        /// and, under DefaultBullet, lowers damage with range.
        /// </summary>
        public void Fire()
        {
            var team = TeamComponent.GetObjectTeam(owner);
            for (int i = 0; i < bulletCount; i++)
            {
                var ray = new Ray(origin, aimVector);
                StandIn.World.Raycast(ray, maxDistance, owner, out var hit, radius, team);
                var body = hit.collider ? hit.collider.GetComponent<CharacterBody>() : null;
                StandIn.World.Log($"bullet {(owner ? owner.name : "world")} from {origin} dmg {damage:0.##} proc {procCoefficient:0.##} {damageType} hit {(body ? body.name : hit.collider ? "ground" : "nothing")}");
                if (hitEffectPrefab && hit.collider) EffectManager.SpawnEffect(hitEffectPrefab, new EffectData { origin = hit.point }, false);
                if (!body) continue;
                var di = new DamageInfo
                {
                    attacker = owner, inflictor = weapon ?? owner, damage = damage, crit = isCrit, procCoefficient = procCoefficient,
                    damageType = damageType, position = hit.point, force = aimVector.normalized * force, damageColorIndex = damageColorIndex
                };
                body.healthComponent.TakeDamageForce(di);
                body.healthComponent.TakeDamage(di);
            }
        }
    }

    // Hits each enemy body inside the hit boxes once per attack.
    public class OverlapAttack
    {
        public GameObject attacker, inflictor, hitEffectPrefab;
        public TeamIndex teamIndex = TeamIndex.Neutral;
        public float damage, procCoefficient = 1f;
        public Vector3 forceVector;
        public bool isCrit;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
        public HitBoxGroup hitBoxGroup;
        readonly HashSet<HealthComponent> ignored = new HashSet<HealthComponent>();

        public bool Fire(List<HurtBox> hitResults = null)
        {
            if (!hitBoxGroup) return false;
            bool hitAny = false;
            foreach (var box in hitBoxGroup.hitBoxes)
            {
                var center = box.transform.position;
                var half = box.transform.lossyScale * 0.5f;
                foreach (var body in StandIn.World.Bodies())
                {
                    var hc = body.healthComponent;
                    if (body.gameObject == attacker || ignored.Contains(hc)) continue;
                    if (!TeamComponent.AreEnemies(teamIndex, TeamComponent.GetObjectTeam(body.gameObject))) continue;
                    var local = Quaternion.Inverse(box.transform.rotation) * (body.corePosition - center);
                    float r = body.radius + 0.5f;
                    if (Math.Abs(local.x) > half.x + r || Math.Abs(local.y) > half.y + r || Math.Abs(local.z) > half.z + r) continue;
                    ignored.Add(hc);
                    hitAny = true;
                    StandIn.World.Log($"overlap {(attacker ? attacker.name : "world")} hit {body.name} dmg {damage:0.##} proc {procCoefficient:0.##} {damageType}");
                    var di = new DamageInfo
                    {
                        attacker = attacker, inflictor = inflictor, damage = damage, crit = isCrit, procCoefficient = procCoefficient,
                        damageType = damageType, position = body.corePosition, force = forceVector, damageColorIndex = damageColorIndex
                    };
                    hc.TakeDamageForce(di);
                    hc.TakeDamage(di);
                    if (hitEffectPrefab) EffectManager.SpawnEffect(hitEffectPrefab, new EffectData { origin = body.corePosition }, false);
                }
            }
            return hitAny;
        }
    }

    public class BullseyeSearch
    {
        public enum SortMode { None, Distance, Angle, DistanceAndAngle }
        public Vector3 searchOrigin, searchDirection;
        public float minDistanceFilter, maxDistanceFilter = float.PositiveInfinity, maxAngleFilter = 180f;
        public bool filterByLoS = true;
        public SortMode sortMode = SortMode.Distance;
        public TeamMask teamMaskFilter = TeamMask.all;
        List<HurtBox> candidates = new List<HurtBox>();

        /// <summary>
        /// filterByLoS is never read here, so targets behind walls stay in the results. RoR2 is
        /// unlike this: it drops them when the flag is set.
        /// </summary>
        public void RefreshCandidates()
        {
            var found = new List<(HurtBox box, float dist, float angle)>();
            foreach (var body in StandIn.World.Bodies())
            {
                var box = body.mainHurtBox;
                if (!box || !teamMaskFilter.HasTeam(TeamComponent.GetObjectTeam(body.gameObject))) continue;
                var to = body.corePosition - searchOrigin;
                float d = to.magnitude, a = Vector3.Angle(searchDirection, to);
                if (d < minDistanceFilter || d > maxDistanceFilter || a > maxAngleFilter) continue;
                found.Add((box, d, a));
            }
            IEnumerable<(HurtBox box, float dist, float angle)> sorted = found;
            if (sortMode == SortMode.Distance) sorted = found.OrderBy(f => f.dist);
            else if (sortMode == SortMode.Angle) sorted = found.OrderBy(f => f.angle);
            else if (sortMode == SortMode.DistanceAndAngle) sorted = found.OrderBy(f => f.dist * f.angle);
            candidates = sorted.Select(f => f.box).ToList();
        }
        public IEnumerable<HurtBox> GetResults() => candidates;
    }

    public struct LayerIndex
    {
        public int intVal;
        public LayerMask mask => 1 << intVal;
        public static LayerIndex defaultLayer => new LayerIndex { intVal = 0 };
        public static LayerIndex world => new LayerIndex { intVal = 11 };
        public static LayerIndex entityPrecise => new LayerIndex { intVal = 22 };
        public static LayerIndex enemyBody => new LayerIndex { intVal = 13 };
    }

    // Damage over time: a tick every quarter second for the duration, credited to the attacker.
    public class DotController : MonoBehaviour, StandIn.ITicking
    {
        public enum DotIndex { None = -1, Bleed, Burn, Blight = 5 }
        struct Dot { public DotIndex index; public GameObject attacker; public float left, sinceTick; }
        List<Dot> dots = new List<Dot>();
        const float Interval = 0.25f;

        internal override Component ShallowCopy() { var c = (DotController)base.ShallowCopy(); c.dots = new List<Dot>(); return c; }

        public static void InflictDot(GameObject victim, GameObject attacker, DotIndex dotIndex, float duration = 8f, float damageMultiplier = 1f)
        {
            if (!victim || !victim.GetComponent<HealthComponent>()) return;
            var dc = victim.GetComponent<DotController>() ?? victim.AddComponent<DotController>();
            dc.dots.Add(new Dot { index = dotIndex, attacker = attacker, left = duration });
            StandIn.World.Log($"dot {victim.name} {dotIndex} {duration:0.##}s from {(attacker ? attacker.name : "world")}");
        }

        void StandIn.ITicking.Tick(float dt)
        {
            var hc = GetComponent<HealthComponent>();
            for (int i = dots.Count - 1; i >= 0; i--)
            {
                var d = dots[i];
                d.left -= dt; d.sinceTick += dt;
                bool tick = d.sinceTick >= Interval;
                if (tick) d.sinceTick -= Interval;
                if (d.left <= 0f) dots.RemoveAt(i); else dots[i] = d;
                if (!tick || !hc || !hc.alive) continue;
                var attackerBody = d.attacker ? d.attacker.GetComponent<CharacterBody>() : null;
                // Per tick, a share of the attacker's damage stat (stand-in values).
                float coefficient = d.index == DotIndex.Bleed ? 0.2f : 0.125f;
                hc.TakeDamage(new DamageInfo
                {
                    attacker = d.attacker, inflictor = d.attacker, damage = (attackerBody ? attackerBody.damage : 1f) * coefficient,
                    procCoefficient = 0f, position = transform.position, dotIndex = d.index,
                    damageColorIndex = d.index == DotIndex.Bleed ? DamageColorIndex.Bleed : DamageColorIndex.Item
                });
            }
        }
    }

    public static class Util
    {
        /// <summary>
        /// The master argument is ignored, so luck never changes the outcome of a roll. RoR2 is
        /// unlike this: it applies the master's luck to the roll.
        /// </summary>
        public static bool CheckRoll(float percentChance, CharacterMaster master = null)
            => percentChance > 0f && UnityEngine.Random.Range(0f, 100f) < percentChance;
        /// <summary>
        /// Nothing is played and 0 is returned, here and in PlayAttackSpeedSound. RoR2 is unlike
        /// this: it posts the sound event and returns its playing id.
        /// </summary>
        public static uint PlaySound(string soundString, GameObject gameObject) => 0;
        public static uint PlayAttackSpeedSound(string soundString, GameObject gameObject, float attackSpeedStat) => 0;
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward)
            => forward.sqrMagnitude > 1e-8f ? Quaternion.LookRotation(forward) : Quaternion.identity;
        public static Vector3 GetCorePosition(GameObject gameObject)
            => gameObject && gameObject.GetComponent<CharacterBody>() is CharacterBody b ? b.corePosition : gameObject.transform.position;
        public static CharacterBody HurtBoxColliderToBody(Collider collider)
        {
            var hb = collider.GetComponent<HurtBox>();
            if (hb && hb.healthComponent) return hb.healthComponent.body;
            return collider.GetComponent<CharacterBody>();
        }
        /// <summary>
        /// layerMask and queryTriggerInteraction are ignored here. RoR2 is unlike this: it casts
        /// only against the given layers.
        /// </summary>
        public static bool CharacterRaycast(GameObject bodyObject, Ray ray, out RaycastHit hitInfo, float maxDistance, LayerMask layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => StandIn.World.Raycast(ray, maxDistance, bodyObject, out hitInfo);
        public static float Remap(float value, float inMin, float inMax, float outMin, float outMax)
            => outMin + (value - inMin) / (inMax - inMin) * (outMax - outMin);
        /// <summary>
        /// minSpread and maxSpread are ignored and no random spread is added, so only the bonus yaw
        /// and pitch turn the aim. RoR2 is unlike this: it picks a random spread angle between the
        /// two.
        /// </summary>
        public static Vector3 ApplySpread(Vector3 aimDirection, float minSpread, float maxSpread, float spreadYawScale, float spreadPitchScale, float bonusYaw = 0f, float bonusPitch = 0f)
        {
            var rot = Quaternion.LookRotation(aimDirection);
            float yaw = bonusYaw * spreadYawScale, pitch = bonusPitch * spreadPitchScale;
            return Quaternion.LookRotation(rot * (Quaternion.Euler(pitch, yaw, 0f) * Vector3.forward)) * Vector3.forward;
        }
    }

    public enum EffectIndex { Invalid = -1 }
    public class EffectDef
    {
        public GameObject prefab;
        public EffectIndex index = EffectIndex.Invalid;
        public string prefabName => prefab ? prefab.name : "";
        public EffectDef(GameObject effectPrefab) { prefab = effectPrefab; }
    }
    public static class EffectCatalog
    {
        internal static readonly List<EffectDef> defs = new List<EffectDef>();
        internal static void Register(EffectDef def) { def.index = (EffectIndex)defs.Count; defs.Add(def); }
        public static EffectIndex FindEffectIndexFromPrefab(GameObject prefab)
            => defs.FirstOrDefault(d => d.prefab == prefab)?.index ?? EffectIndex.Invalid;
    }
    public class EffectData
    {
        public Vector3 origin { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public float scale { get; set; } = 1f;
    }
    public static class EffectManager
    {
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            if (!effectPrefab) return;
            StandIn.World.Log($"effect {effectPrefab.name} at {effectData.origin} scale {effectData.scale:0.##}{(EffectCatalog.FindEffectIndexFromPrefab(effectPrefab) == EffectIndex.Invalid ? " (not registered)" : "")}");
        }
        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit)
        {
            if (effectPrefab) StandIn.World.Log($"effect {effectPrefab.name} at {obj.name}/{muzzleName}");
        }
        /// <summary>
        /// The body is empty, so no sound is played. RoR2 is unlike this: it plays the network
        /// sound event at the given position.
        /// </summary>
        public static void SimpleSoundEffect(NetworkSoundEventIndex soundEventIndex, Vector3 soundPosition, bool transmit) { }
    }
    public class EffectComponent : MonoBehaviour { }
    public class VFXAttributes : MonoBehaviour { }
    public class ScaleParticleSystemDuration : MonoBehaviour { public float newDuration { get; set; } = 1f; }
    public class RadialForce : MonoBehaviour { public float radius = 10f; }

    public class NetworkSoundEventDef : ScriptableObject { public NetworkSoundEventIndex index { get; set; } }

    public class TemporaryOverlayInstance
    {
        public float duration;
        public bool destroyComponentOnEnd, animateShaderAlpha;
        public Material originalMaterial;
        public AnimationCurve alphaCurve;
        public CharacterModel inspectorCharacterModel;
    }
    public static class TemporaryOverlayManager
    {
        public static TemporaryOverlayInstance AddOverlay(GameObject owner)
        {
            var overlay = new TemporaryOverlayInstance();
            var model = owner.GetComponent<CharacterModel>();
            if (model) model.overlays.Add(overlay);
            StandIn.World.Log($"overlay {owner.name}");
            return overlay;
        }
    }
}

namespace RoR2.Audio
{
    public struct NetworkSoundEventIndex { }
}
