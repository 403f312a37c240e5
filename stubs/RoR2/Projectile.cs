// Stand-in for the game's projectiles: the manager that fires them, and the parts a projectile
// prefab carries. A fired projectile flies straight (or in an arc with gravity), and on reaching
// an enemy body or the ground applies its prefab's impact: a blast when it has an impact
// explosion (its proc coefficient is the projectile's times the blast's), else a direct hit. A
// damage zone stays where it lands and hits what is inside it at its fire frequency.
using System.Linq;
using UnityEngine;

namespace RoR2.Projectile
{
    public class ProjectileManager : MonoBehaviour
    {
        public static ProjectileManager instance = new GameObject("ProjectileManager").AddComponent<ProjectileManager>();

        public void FireProjectile(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner, float damage, float force, bool crit,
            DamageColorIndex damageColorIndex = DamageColorIndex.Default, GameObject target = null, float speedOverride = -1f)
            => FireProjectile(prefab, position, rotation, owner, damage, force, crit, damageColorIndex, target, speedOverride, null);

        public void FireProjectile(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner, float damage, float force, bool crit,
            DamageColorIndex damageColorIndex, GameObject target, float speedOverride, DamageTypeCombo? damageType)
        {
            if (!prefab) { StandIn.World.Log("projectile (missing prefab) not fired"); return; }
            var go = Object.Instantiate(prefab, position, rotation);
            go.name = prefab.name;
            var controller = StandIn.Assets.Part<ProjectileController>(go);
            controller.owner = owner;
            var pd = StandIn.Assets.Part<ProjectileDamage>(go);
            pd.damage = damage; pd.force = force; pd.crit = crit; pd.damageColorIndex = damageColorIndex;
            if (damageType.HasValue) pd.damageType = damageType.Value;
            if (!StandIn.World.Has<ProjectileDotZone>(go))
            {
                var simple = StandIn.Assets.Part<ProjectileSimple>(go);
                if (speedOverride > 0f) simple.desiredForwardSpeed = speedOverride;
            }
            StandIn.World.Log($"projectile {(owner ? owner.name : "world")} fired {go.name} at {position} dmg {damage:0.##} proc {controller.procCoefficient:0.##} {pd.damageType}");
        }
    }

    // What a throw hands to the manager besides its prefab and aim: a damage type for this shot.
    public struct FireProjectileInfo
    {
        public DamageTypeCombo? damageTypeOverride;
    }

    public class ProjectileController : UnityEngine.Networking.NetworkBehaviour
    {
        public GameObject ghostPrefab;
        public float procCoefficient = 1f;
        public GameObject owner;
        public TeamIndex teamIndex => TeamComponent.GetObjectTeam(owner);
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public float damage, force;
        public bool crit;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
    }

    public class ProjectileSimple : MonoBehaviour, StandIn.ITicking
    {
        public float desiredForwardSpeed = 60f;
        public float lifetime = 5f;
        float age;
        Vector3 fallVelocity;
        bool impacted;

        void StandIn.ITicking.Tick(float dt)
        {
            age += dt;
            if (impacted) return;
            if (age >= lifetime) { Impact(null, transform.position); return; }
            var rb = StandIn.World.Get<Rigidbody>(gameObject);
            if (rb && rb.useGravity) fallVelocity += new Vector3(0, -30f * dt, 0);
            var step = transform.forward * desiredForwardSpeed * dt + fallVelocity * dt;
            var controller = StandIn.World.Get<ProjectileController>(gameObject);
            var ray = new Ray(transform.position, step);
            if (step.sqrMagnitude > 0f && StandIn.World.Raycast(ray, step.magnitude, controller ? controller.owner : null, out var hit, Radius, controller ? controller.teamIndex : TeamIndex.None))
            {
                transform.position = hit.point;
                Impact(hit.collider ? hit.collider.GetComponent<CharacterBody>() : null, hit.point);
                return;
            }
            transform.position += step;
        }

        float Radius => StandIn.World.Get<SphereCollider>(gameObject) is SphereCollider s ? s.radius * transform.lossyScale.x : 0.5f;

        void Impact(CharacterBody hitBody, Vector3 point)
        {
            impacted = true;
            var explosion = StandIn.World.Get<ProjectileImpactExplosion>(gameObject);
            if (explosion) { explosion.Detonate(point); return; }
            if (StandIn.World.Has<ProjectileDotZone>(gameObject)) return;
            var controller = StandIn.World.Get<ProjectileController>(gameObject);
            var pd = StandIn.World.Get<ProjectileDamage>(gameObject);
            if (hitBody && pd)
            {
                var di = new DamageInfo
                {
                    attacker = controller ? controller.owner : null, inflictor = gameObject, damage = pd.damage, crit = pd.crit,
                    procCoefficient = controller ? controller.procCoefficient : 1f, damageType = pd.damageType, position = point,
                    force = transform.forward * pd.force, damageColorIndex = pd.damageColorIndex
                };
                StandIn.World.Log($"impact {gameObject.name} hit {hitBody.name}");
                hitBody.healthComponent.TakeDamageForce(di);
                hitBody.healthComponent.TakeDamage(di);
            }
            else StandIn.World.Log($"impact {gameObject.name} at {point}");
            Destroy(gameObject);
        }
    }

    public class ProjectileExplosion : MonoBehaviour
    {
        public float blastRadius = 1f, blastDamageCoefficient = 1f, blastProcCoefficient = 1f;
        public Vector3 bonusBlastForce;
        public BlastAttack.FalloffModel falloffModel = BlastAttack.FalloffModel.Linear;

        protected void DetonateServer(Vector3 position)
        {
            var controller = StandIn.World.Get<ProjectileController>(gameObject);
            var pd = StandIn.World.Get<ProjectileDamage>(gameObject);
            var owner = controller ? controller.owner : null;
            new BlastAttack
            {
                attacker = owner, inflictor = gameObject, teamIndex = controller ? controller.teamIndex : TeamIndex.Neutral,
                position = position, radius = blastRadius, baseDamage = (pd ? pd.damage : 0f) * blastDamageCoefficient,
                baseForce = pd ? pd.force : 0f, bonusForce = bonusBlastForce, crit = pd && pd.crit,
                // As in the game, the blast's proc coefficient is the projectile's times the blast's.
                procCoefficient = (controller ? controller.procCoefficient : 1f) * blastProcCoefficient, damageType = pd ? pd.damageType : default, falloffModel = falloffModel,
                attackerFiltering = AttackerFiltering.Default
            }.Fire();
        }
    }

    public class ProjectileImpactExplosion : ProjectileExplosion
    {
        public GameObject impactEffect;
        public float lifetime = 5f, lifetimeAfterImpact;

        /// <summary>
        /// The blast happens at once and lifetimeAfterImpact is ignored, unlike the game, which
        /// lets that much time pass after impact before it detonates and destroys the projectile.
        /// </summary>
        internal void Detonate(Vector3 position)
        {
            StandIn.World.Log($"impact {gameObject.name} explodes at {position}");
            if (impactEffect) EffectManager.SpawnEffect(impactEffect, new EffectData { origin = position, scale = blastRadius }, true);
            DetonateServer(position);
            Destroy(gameObject);
        }
    }

    public class ProjectileDotZone : MonoBehaviour, StandIn.ITicking
    {
        public float damageCoefficient = 1f, overlapProcCoefficient = 1f, fireFrequency = 1f, lifetime = 5f;
        public DamageColorIndex damageColorIndex;
        float age, sinceFire = float.MaxValue;

        void StandIn.ITicking.Tick(float dt)
        {
            age += dt; sinceFire += dt;
            if (age >= lifetime) { StandIn.World.Log($"zone {gameObject.name} ends"); Destroy(gameObject); return; }
            if (fireFrequency <= 0f || sinceFire < 1f / fireFrequency) return;
            sinceFire = 0f;
            var controller = StandIn.World.Get<ProjectileController>(gameObject);
            var pd = StandIn.World.Get<ProjectileDamage>(gameObject);
            var team = controller ? controller.teamIndex : TeamIndex.Neutral;
            // The zone's reach follows its scale.
            float radius = transform.lossyScale.x;
            // The game finds a zone's targets through its hit box group; here every enemy body
            // whose foot position lies within the zone's scale plus that body's radius is hit, so
            // the same prefab may reach a different set of bodies.
            foreach (var body in StandIn.World.Bodies().ToList())
            {
                if (!TeamComponent.AreEnemies(team, TeamComponent.GetObjectTeam(body.gameObject))) continue;
                if (Vector3.Distance(body.footPosition, transform.position) > radius + body.radius) continue;
                StandIn.World.Log($"zone {gameObject.name} hits {body.name}");
                body.healthComponent.TakeDamage(new DamageInfo
                {
                    attacker = controller ? controller.owner : null, inflictor = gameObject,
                    damage = (pd ? pd.damage : 0f) * damageCoefficient, crit = pd && pd.crit, procCoefficient = overlapProcCoefficient,
                    damageType = pd ? pd.damageType : default, position = body.corePosition, damageColorIndex = damageColorIndex
                });
            }
        }
    }
}
