/*
 * Builds the custom projectile prefabs once at setup. Each is made by cloning a built-in
 * projectile with PrefabAPI.InstantiateClone (the true argument registers it for networking), and
 * then its components are retuned. Each clone is stored in a static field on Lemurian,
 * ElderLemurian, Imp or LunarExploder, and at the end all eleven are added to
 * Loader.projectilePrefabs. Those fields hold nothing until this method runs. Each further call
 * clones again and adds another eleven entries.
 */
using R2API;
using RoR2;
using UnityEngine;
using EntityStates;
using EntityStates.LemurianBruiserMonster;
using EntityStates.GolemMonster;
using RoR2.Projectile;
using RoR2.Orbs;

namespace Lemurian
{
    public static class Projectiles
    {

        internal static void ProjectileSetup()
        {

            #region Primary

            // Apart from the proc coefficient on its controller, this clone keeps the source
            // fireball as it is.
            Lemurian.PrimProjectile = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/FireBall"), "Prefabs/Projectiles/PrimFlameProjectile", true);
            Lemurian.PrimProjectile.GetComponent<ProjectileController>().procCoefficient = 1.01f;
            #endregion

            #region Secondary
            Lemurian.SecProjectile1 = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/LemurianBigFireball"), "Prefabs/Projectiles/SecFlameProjectile1", true);
            // The impact blast is narrowed to 2.5 and given the shared fireball impact effect.
            Lemurian.SecProjectile1.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().blastRadius = 2.5f;
            Lemurian.SecProjectile1.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().impactEffect = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/OmniEffect/OmniExplosionVFXLemurianBruiserFireballImpact");
            Lemurian.SecProjectile1.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().blastProcCoefficient = 1f;
            Lemurian.SecProjectile1.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().blastDamageCoefficient = 1f;
            // With no falloff and a blast coefficient of 1, every target inside the radius takes
            // the projectile's full damage, not only the targets near the centre.
            Lemurian.SecProjectile1.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().falloffModel = BlastAttack.FalloffModel.None;
            Lemurian.SecProjectile1.GetComponent<ProjectileController>().procCoefficient = 1.01f;
            // GetComponent returns a component, and a component's transform is the GameObject's
            // own transform. So this line and the other localScale lines below scale the whole
            // projectile, not just its collider.
            Lemurian.SecProjectile1.GetComponent<SphereCollider>().transform.localScale = new Vector3(1, 1, 1);

            Lemurian.SecProjectile2 = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/FireMeatBall"), "Prefabs/Projectiles/SecFlameProjectile2", true);
            // With gravity off, this clone flies straight instead of dropping.
            Lemurian.SecProjectile2.GetComponent<Rigidbody>().useGravity = false;
            Lemurian.SecProjectile2.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().blastRadius = 2.5f;
            Lemurian.SecProjectile2.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().blastProcCoefficient = 1f;
            Lemurian.SecProjectile2.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().blastDamageCoefficient = 1f;
            Lemurian.SecProjectile2.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().bonusBlastForce = new Vector3(0f, 0f, 0f);
            // With destroyOnEnemy set, the projectile explodes and is removed on hitting an enemy.
            // bonusBlastForce is zero, so the blast adds no extra push.
            Lemurian.SecProjectile2.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().destroyOnEnemy = true;
            Lemurian.SecProjectile2.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().falloffModel = BlastAttack.FalloffModel.None;
            Lemurian.SecProjectile2.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().explosionSoundString = EntityStates.LemurianBruiserMonster.FireMegaFireball.attackString;
            Lemurian.SecProjectile2.GetComponent<ProjectileController>().procCoefficient = 1.01f;
            // Zero is DamageType.Generic, which clears any damage-type flags the source prefab
            // carried.
            Lemurian.SecProjectile2.GetComponent<ProjectileDamage>().damageType = 0;
            Lemurian.SecProjectile2.GetComponent<SphereCollider>().transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);


            Lemurian.SecProjectile3 = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/MagmaOrbProjectile"), "Prefabs/Projectiles/SecFlameProjectile3", true);
            // Unlike the other secondary clones, this one keeps gravity on at a forward speed of
            // 75, so it flies in an arc. Its blast is the widest of the three, at 10.
            Lemurian.SecProjectile3.GetComponent<RoR2.Projectile.ProjectileSimple>().desiredForwardSpeed = 75;
            Lemurian.SecProjectile3.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().blastRadius = 10f;
            Lemurian.SecProjectile3.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().impactEffect = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/OmniEffect/OmniExplosionVFXLemurianBruiserFireballImpact");
            Lemurian.SecProjectile3.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().blastProcCoefficient = 1f;
            Lemurian.SecProjectile3.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().falloffModel = BlastAttack.FalloffModel.None;
            Lemurian.SecProjectile3.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().blastDamageCoefficient = 1f;
            Lemurian.SecProjectile3.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().bonusBlastForce = new Vector3(0f, 0f, 0f);
            Lemurian.SecProjectile3.GetComponent<Rigidbody>().useGravity = true;
            Lemurian.SecProjectile3.GetComponent<ProjectileController>().procCoefficient = 1.01f;
            #endregion

            #region Utility


            // A damage zone that slows whatever it hits.
            Lemurian.UtilProjectile = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/SporeGrenadeProjectileDotZone"), "Prefabs/Projectiles/UtilFlameProjectile", true);
            Lemurian.UtilProjectile.GetComponent<ProjectileDamage>().damageType = DamageType.SlowOnHit;
            // It pulses 5 times per second over its 3-second life, so about 15 pulses, each at
            // half the damage coefficient.
            Lemurian.UtilProjectile.GetComponent<RoR2.Projectile.ProjectileDotZone>().fireFrequency = 5f;
            Lemurian.UtilProjectile.GetComponent<RoR2.Projectile.ProjectileDotZone>().overlapProcCoefficient = 0.7f;
            Lemurian.UtilProjectile.GetComponent<RoR2.Projectile.ProjectileDotZone>().lifetime = 3;
            Lemurian.UtilProjectile.GetComponent<RoR2.Projectile.ProjectileDotZone>().transform.localScale = new Vector3(10, 10, 10);
            Lemurian.UtilProjectile.GetComponent<RoR2.Projectile.ProjectileDotZone>().damageCoefficient = 0.5f;

            // The FX child is looked up by name. The bool check skips the resize if that child is
            // not there.
            var utilProjectileFx = Lemurian.UtilProjectile.transform.Find("FX");
            if ((bool)utilProjectileFx)
            {
                // The child's scale is local, so inside the parent's scale of 10 the effect ends
                // up about 9 units across.
                utilProjectileFx.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }
            // A second projectile from the FireTornado prefab. Its 3-second lifetime matches the
            // zone above.
            Lemurian.UtilFlameDot = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/FireTornado"), "Prefabs/Projectiles/UtilFlameProjectile2", true);
            Lemurian.UtilFlameDot.GetComponent<ProjectileDamage>().damageType = 0;
            Lemurian.UtilFlameDot.GetComponent<ProjectileDamage>().damage = 1f;
            Lemurian.UtilFlameDot.GetComponent<ProjectileSimple>().lifetime = 3;
            Lemurian.UtilFlameDot.GetComponent<ProjectileDamage>().crit = false;
            // Crits are off and the proc coefficient is 0, so its hits trigger no on-hit item
            // effects.
            Lemurian.UtilFlameDot.GetComponent<ProjectileController>().procCoefficient = 0f;
            #endregion

            #region ElderLemurian
            // Built from the WispCannon prefab: a 10-radius blast with no falloff and no extra
            // force.
            ElderLemurian.ElderSecProjectile = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/WispCannon"), "Prefabs/Projectiles/ElderSecProjectile", true);
            ElderLemurian.ElderSecProjectile.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().blastRadius = 10f;
            ElderLemurian.ElderSecProjectile.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().blastProcCoefficient = 1f;
            ElderLemurian.ElderSecProjectile.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().blastDamageCoefficient = 1f;
            ElderLemurian.ElderSecProjectile.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().bonusBlastForce = new Vector3(0f, 0f, 0f);
            // With lifetimeAfterImpact at 0.01, the object is removed almost at once after the
            // impact explosion.
            ElderLemurian.ElderSecProjectile.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().lifetimeAfterImpact = 0.01f;
            ElderLemurian.ElderSecProjectile.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().falloffModel = BlastAttack.FalloffModel.None;
            ElderLemurian.ElderSecProjectile.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().explosionSoundString = EntityStates.LemurianBruiserMonster.FireMegaFireball.attackString;
            ElderLemurian.ElderSecProjectile.GetComponent<ProjectileController>().procCoefficient = 1f;
            ElderLemurian.ElderSecProjectile.GetComponent<ProjectileDamage>().damageType = 0;
            ElderLemurian.ElderSecProjectile.GetComponent<SphereCollider>().transform.localScale = new Vector3(1, 1, 1);

            // A gravity sphere that lasts 5 s. The object is scaled to 3 and its radial force
            // reaches 60 units.
            ElderLemurian.ElderUtilProjectile = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/GrandparentGravSphere"), "Prefabs/Projectiles/ElderUtilProjectile", true);
            ElderLemurian.ElderUtilProjectile.GetComponent<ProjectileSimple>().lifetime = 5;
            ElderLemurian.ElderUtilProjectile.GetComponent<SphereCollider>().transform.localScale = new Vector3(3, 3, 3);
            ElderLemurian.ElderUtilProjectile.GetComponent<RadialForce>().radius = 60;
            #endregion

            #region Imp

            Imp.VoidSpike = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/ImpVoidspikeProjectile"), "Prefabs/Projectiles/VoidSpikeProjectile", true);
            Imp.VoidSpike.GetComponent<ProjectileController>().procCoefficient = 1.01f;
            Imp.VoidSpike.GetComponent<ProjectileDamage>().damageType = 0;
            // Both the lifetime and the lifetime after impact are 15 s, so the spike can stay up
            // to 15 s either before or after hitting something.
            Imp.VoidSpike.GetComponent<ProjectileImpactExplosion>().lifetime = 15f;
            Imp.VoidSpike.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().blastRadius = 2.5f;
            Imp.VoidSpike.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().blastProcCoefficient = 1f;
            Imp.VoidSpike.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().lifetimeAfterImpact = 15;
            Imp.VoidSpike.GetComponent<SphereCollider>().transform.localScale = new Vector3(1, 1, 1);
            #endregion

            #region LunarExploder

            // Built from the tracking bomb prefab with its target finder turned off, so it flies
            // straight at speed 150.
            LunarExploder.LunarPrimProjectile = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/LunarWispTrackingBomb"), "Prefabs /Projectiles/LunarPrimProjectile", true);
            LunarExploder.LunarPrimProjectile.GetComponent<SphereCollider>().transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
            LunarExploder.LunarPrimProjectile.GetComponent<ProjectileDamage>().damageType = 0;
            // Damage and force on the prefab are cleared to 0.
            LunarExploder.LunarPrimProjectile.GetComponent<ProjectileDamage>().damage = 0f;
            LunarExploder.LunarPrimProjectile.GetComponent<ProjectileDamage>().force = 0f;
            LunarExploder.LunarPrimProjectile.GetComponent<ProjectileDirectionalTargetFinder>().enabled = false;
            LunarExploder.LunarPrimProjectile.GetComponent<ProjectileImpactExplosion>().blastRadius = 7.5f;
            // Multiplying the zero vector by 0 still gives zero, so the blast has no bonus force.
            LunarExploder.LunarPrimProjectile.GetComponent<ProjectileImpactExplosion>().bonusBlastForce = new Vector3(0f, 0f, 0f) * 0.0f;
            LunarExploder.LunarPrimProjectile.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().blastDamageCoefficient = 1f;
            LunarExploder.LunarPrimProjectile.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().blastProcCoefficient = 1f;
            LunarExploder.LunarPrimProjectile.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>().falloffModel = BlastAttack.FalloffModel.None;
            // The scale was already set to 0.75 above. Since this assignment comes later, 1.25 is
            // the scale that applies.
            LunarExploder.LunarPrimProjectile.GetComponent<SphereCollider>().transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
            LunarExploder.LunarPrimProjectile.GetComponent<ProjectileImpactExplosion>().impactEffect = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/NullifierExplosion");
            LunarExploder.LunarPrimProjectile.GetComponent<ProjectileSimple>().desiredForwardSpeed = 150;

            // A damage zone that pulses 4 times per second for 2.5 s, so 10 pulses at coefficient
            // 0.5. The object is scaled to 0.5.
            LunarExploder.LunarDot = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/LunarExploderProjectileDotZone"), "Prefabs/Projectiles/LunarDot", true);

            LunarExploder.LunarDot.GetComponent<ProjectileDotZone>().fireFrequency = 4f;
            LunarExploder.LunarDot.GetComponent<ProjectileDotZone>().lifetime = 2.5f;
            LunarExploder.LunarDot.GetComponent<ProjectileDotZone>().transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            LunarExploder.LunarDot.GetComponent<ProjectileDotZone>().damageCoefficient = 0.5f;
            // The damage type is set from a raw numeric value, replacing whatever the source
            // prefab carried.
            LunarExploder.LunarDot.GetComponent<ProjectileDamage>().damageType = (DamageType)4194304;

            #endregion
            // Every prefab built above goes into Loader.projectilePrefabs exactly once per call,
            // in the same order the fields were filled.
            Loader.projectilePrefabs.Add(Lemurian.PrimProjectile);
            Loader.projectilePrefabs.Add(Lemurian.SecProjectile1);
            Loader.projectilePrefabs.Add(Lemurian.SecProjectile2);
            Loader.projectilePrefabs.Add(Lemurian.SecProjectile3);
            Loader.projectilePrefabs.Add(Lemurian.UtilProjectile);
            Loader.projectilePrefabs.Add(Lemurian.UtilFlameDot);

            Loader.projectilePrefabs.Add(ElderLemurian.ElderSecProjectile);
            Loader.projectilePrefabs.Add(ElderLemurian.ElderUtilProjectile);
            
            Loader.projectilePrefabs.Add(Imp.VoidSpike);
            
            Loader.projectilePrefabs.Add(LunarExploder.LunarPrimProjectile);
            Loader.projectilePrefabs.Add(LunarExploder.LunarDot);
        }
    }
}
