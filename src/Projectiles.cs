/*
 * Builds ten projectile prefabs by cloning stock game assets, then adjusting components on each
 * copy. Each asset is loaded synchronously with WaitForCompletion, so setup blocks until every
 * prefab and material is available. Each clone is written into a static field on the Lemurian,
 * ElderLemurian, Imp or LunarExploder class, and those fields are the shared state that other code
 * reads. Only after every field has been filled are all ten prefabs appended, in a fixed order, to
 * Loader.projectilePrefabs.
 */
using R2API;
using UnityEngine;
using RoR2.Projectile;
using RoR2;
using UnityEngine.AddressableAssets;
using MonoMod.Cil;
using Mono.Cecil.Cil;
using RoR2.Audio;
using UnityEngine.Networking;
using EntityStates;
using UnityEngine.Rendering.PostProcessing;
using HG;
using ThreeEyedGames;
using RoR2.UI;
namespace Lemurian
{
    public static class Projectiles
    {
        /// <summary>
        /// Every field written here is null until this runs, so it must be called before anything
        /// reads them. Each call makes fresh clones and adds them to the list again.
        /// </summary>
        internal static void ProjectileSetup()
        {


            // The third argument, true, asks R2API to give the clone network registration; the
            // ghost clone further down passes false.
            Lemurian.PrimProjectile = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Lemurian/Fireball.prefab").WaitForCompletion(), "Prefabs/Projectiles/PrimFlameProjectile", true);
            Lemurian.PrimProjectile.GetComponent<ProjectileController>().procCoefficient = 1.01f;
            // ProjectileSimple removes the projectile once this many seconds pass without a hit.
            Lemurian.PrimProjectile.GetComponent<ProjectileSimple>().lifetime = 10f;


            // SecProjectile1 and SecProjectile2 are separate clones of one source prefab, so edits
            // to one never reach the other. They differ in blast radius (2.5 against 4), root
            // scale (1 against 0.5) and ghost.
            Lemurian.SecProjectile1 = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LemurianBruiser/LemurianBigFireball.prefab").WaitForCompletion(), "Prefabs/Projectiles/SecFlameProjectile1", true);
            Lemurian.SecProjectile1.GetComponent<ProjectileImpactExplosion>().blastRadius = 2.5f;
            Lemurian.SecProjectile1.GetComponent<ProjectileImpactExplosion>().impactEffect = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LemurianBruiser/OmniExplosionVFXLemurianBruiserFireballImpact.prefab").WaitForCompletion();
            Lemurian.SecProjectile1.GetComponent<ProjectileImpactExplosion>().blastProcCoefficient = 1f;
            Lemurian.SecProjectile1.GetComponent<ProjectileImpactExplosion>().blastDamageCoefficient = 1f;
            // With no falloff, every target inside blastRadius takes the full blast damage,
            // whatever its distance from the centre.
            Lemurian.SecProjectile1.GetComponent<ProjectileImpactExplosion>().falloffModel = RoR2.BlastAttack.FalloffModel.None;
            Lemurian.SecProjectile1.GetComponent<ProjectileController>().procCoefficient = 1.01f;
            // GetComponent<SphereCollider>().transform is the transform of the whole prefab
            // object, so this sets the root scale, not the collider alone.
            Lemurian.SecProjectile1.GetComponent<SphereCollider>().transform.localScale = new Vector3(1, 1, 1);

            Lemurian.SecProjectile2 = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LemurianBruiser/LemurianBigFireball.prefab").WaitForCompletion(), "Prefabs/Projectiles/SecFlameProjectile2", true);
            Lemurian.SecProjectile2.GetComponent<ProjectileImpactExplosion>().blastRadius = 4f;
            Lemurian.SecProjectile2.GetComponent<ProjectileImpactExplosion>().impactEffect = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LemurianBruiser/OmniExplosionVFXLemurianBruiserFireballImpact.prefab").WaitForCompletion();
            Lemurian.SecProjectile2.GetComponent<ProjectileImpactExplosion>().blastProcCoefficient = 1f;
            Lemurian.SecProjectile2.GetComponent<ProjectileImpactExplosion>().blastDamageCoefficient = 1f;
            Lemurian.SecProjectile2.GetComponent<ProjectileImpactExplosion>().falloffModel = RoR2.BlastAttack.FalloffModel.None;
            Lemurian.SecProjectile2.GetComponent<ProjectileController>().procCoefficient = 1.01f;
            // Halving the root scale shrinks the collider and everything under the root, but not
            // the ghost, which is a separate object scaled on its own below.
            Lemurian.SecProjectile2.GetComponent<SphereCollider>().transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            // The ghost is cloned with network registration off and replaces the fireball's
            // default visual.
            Lemurian.SecProjectile2.GetComponent<ProjectileController>().ghostPrefab = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/FireballsOnHit/FireMeatBallGhost.prefab").WaitForCompletion(), "Prefabs/Projectiles/SecFlameProjectile2Ghost", false);
            // ghostPrefab holds a copy of the loaded asset, so this scale leaves the shared ghost
            // asset alone.
            Lemurian.SecProjectile2.GetComponent<ProjectileController>().ghostPrefab.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);

            Lemurian.SecProjectile3 = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/MagmaWorm/MagmaOrbProjectile.prefab").WaitForCompletion(), "Prefabs/Projectiles/SecFlameProjectile3", true);
            // With gravity switched on below, this launch speed and the drop together set the arc
            // and range of the orb.
            Lemurian.SecProjectile3.GetComponent<ProjectileSimple>().desiredForwardSpeed = 75f;
            Lemurian.SecProjectile3.GetComponent<ProjectileImpactExplosion>().blastRadius = 10f;
            Lemurian.SecProjectile3.GetComponent<ProjectileImpactExplosion>().impactEffect = Addressables.LoadAssetAsync<GameObject>("RoR2/Junk/ArchWisp/OmniExplosionVFXArchWispCannonImpact.prefab").WaitForCompletion();
            Lemurian.SecProjectile3.GetComponent<ProjectileImpactExplosion>().blastProcCoefficient = 1f;
            Lemurian.SecProjectile3.GetComponent<ProjectileImpactExplosion>().falloffModel = RoR2.BlastAttack.FalloffModel.None;
            Lemurian.SecProjectile3.GetComponent<ProjectileImpactExplosion>().blastDamageCoefficient = 1f;
            // A zero vector removes any extra push the source prefab added on top of the blast.
            Lemurian.SecProjectile3.GetComponent<ProjectileImpactExplosion>().bonusBlastForce = new Vector3(0f, 0f, 0f);
            Lemurian.SecProjectile3.GetComponent<Rigidbody>().useGravity = true;
            Lemurian.SecProjectile3.GetComponent<ProjectileController>().procCoefficient = 1.01f;
            // Unlike SecProjectile2, this assigns the loaded ghost asset itself rather than a
            // clone, so any later edit made through this reference would change that shared asset.
            Lemurian.SecProjectile3.GetComponent<ProjectileController>().ghostPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/DLC2/Scorchling/ScorchlingBombGhost.prefab").WaitForCompletion();


            // This dot zone deals damage over time to whatever stays inside it until its lifetime
            // ends.
            Lemurian.UtilProjectile = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/MiniMushroom/SporeGrenadeProjectileDotZone.prefab").WaitForCompletion(), "Prefabs/Projectiles/UtilFlameProjectile", true);
            // The source prefab's damage type is replaced outright, not combined with the new
            // value.
            Lemurian.UtilProjectile.GetComponent<ProjectileDamage>().damageType = DamageType.SlowOnHit;
            Lemurian.UtilProjectile.GetComponent<ProjectileDotZone>().fireFrequency = 5f;
            Lemurian.UtilProjectile.GetComponent<ProjectileDotZone>().overlapProcCoefficient = 0.7f;
            Lemurian.UtilProjectile.GetComponent<ProjectileDotZone>().lifetime = 3f;
            // As with the colliders above, this transform is the prefab root, so the 10x scale
            // enlarges the whole zone, including its effect children.
            Lemurian.UtilProjectile.GetComponent<ProjectileDotZone>().transform.localScale = new Vector3(10f, 10f, 10f);
            Lemurian.UtilProjectile.GetComponent<ProjectileDotZone>().damageCoefficient = 0.5f;
            Transform utilProjectileFx = Lemurian.UtilProjectile.transform.Find("FX");
            // Unity's null-check conversion skips the rescale when no child named FX exists,
            // rather than throwing.
            if (utilProjectileFx)
            {
                utilProjectileFx.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }
            // GetComponentInChildren checks the Decal object itself first, so this scales Decal's
            // own transform: 2.3 across on X and Z, 1 on Y. The path must exist, or Find returns
            // null and the call throws.
            Lemurian.UtilProjectile.transform.Find("FX/ScaledOnImpact/Decal").GetComponentInChildren<Transform>().localScale = new Vector3(2.3f, 1f, 2.3f);
            // Swapping the decal material changes the zone's ground mark without changing its
            // damage settings.
            Lemurian.UtilProjectile.transform.Find("FX/ScaledOnImpact/Decal").GetComponentInChildren<ThreeEyedGames.Decal>().Material = Addressables.LoadAssetAsync<Material>("RoR2/DLC1/Molotov/matMolotovDecal.mat").WaitForCompletion();


            Lemurian.UtilFlameDot = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/ElementalRings/FireTornado.prefab").WaitForCompletion(), "Prefabs/Projectiles/UtilFlameProjectile2", true);
            // Generic replaces whatever damage type the tornado source carried.
            Lemurian.UtilFlameDot.GetComponent<ProjectileDamage>().damageType = DamageType.Generic;
            Lemurian.UtilFlameDot.GetComponent<ProjectileDamage>().damage = 1f;
            Lemurian.UtilFlameDot.GetComponent<ProjectileSimple>().lifetime = 3f;
            Lemurian.UtilFlameDot.GetComponent<ProjectileDamage>().crit = false;
            // A proc coefficient of zero means hits from this projectile trigger no on-hit
            // effects.
            Lemurian.UtilFlameDot.GetComponent<ProjectileController>().procCoefficient = 0.0f;


            ElderLemurian.ElderSecProjectile = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/GreaterWisp/WispCannon.prefab").WaitForCompletion(), "Prefabs/Projectiles/ElderSecProjectile", true);
            ElderLemurian.ElderSecProjectile.GetComponent<ProjectileImpactExplosion>().blastRadius = 10f;
            ElderLemurian.ElderSecProjectile.GetComponent<ProjectileImpactExplosion>().blastProcCoefficient = 1f;
            ElderLemurian.ElderSecProjectile.GetComponent<ProjectileImpactExplosion>().blastDamageCoefficient = 1f;
            ElderLemurian.ElderSecProjectile.GetComponent<ProjectileImpactExplosion>().bonusBlastForce = new Vector3(0f, 0f, 0f);
            // The projectile lingers only 0.01 s after impact before it is removed.
            ElderLemurian.ElderSecProjectile.GetComponent<ProjectileImpactExplosion>().lifetimeAfterImpact = 0.01f;
            ElderLemurian.ElderSecProjectile.GetComponent<ProjectileImpactExplosion>().falloffModel = RoR2.BlastAttack.FalloffModel.None;
            ElderLemurian.ElderSecProjectile.GetComponent<ProjectileController>().procCoefficient = 1f;
            ElderLemurian.ElderSecProjectile.GetComponent<ProjectileDamage>().damageType = DamageType.Generic;
            // As above, this scale applies to the whole prefab root.
            ElderLemurian.ElderSecProjectile.GetComponent<SphereCollider>().transform.localScale = new Vector3(1f, 1f, 1f);


            ElderLemurian.ElderUtilProjectile = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Blackhole/GravSphere.prefab").WaitForCompletion(), "Prefabs/Projectiles/ElderUtilProjectile", true);
            ElderLemurian.ElderUtilProjectile.GetComponent<ProjectileSimple>().lifetime = 5f;
            // This is the root transform again, so doubling it enlarges the sphere's collider and
            // its visuals together.
            ElderLemurian.ElderUtilProjectile.GetComponent<SphereCollider>().transform.localScale = new Vector3(2f, 2f, 2f);
            // RadialForce acts on bodies within 60 units of the sphere's centre during its
            // 5-second lifetime.
            ElderLemurian.ElderUtilProjectile.GetComponent<RadialForce>().radius = 60f;
            // sharedMaterial is set on the cloned renderer, so only this prefab's sphere changes.
            // Find requires a child named exactly "Sphere".
            ElderLemurian.ElderUtilProjectile.transform.Find("Sphere").GetComponentInChildren<MeshRenderer>().sharedMaterial = Addressables.LoadAssetAsync<Material>("RoR2/Base/Grandparent/matGrandParentSunCore.mat").WaitForCompletion();
            // The child name includes the comma and space; renaming it in the source asset would
            // make Find return null and this line throw.
            ElderLemurian.ElderUtilProjectile.transform.Find("SwingTrail, Light").GetComponentInChildren<ParticleSystemRenderer>().sharedMaterial = Addressables.LoadAssetAsync<Material>("RoR2/Base/Common/VFX/mageMageFireStarburst.mat").WaitForCompletion();


            Imp.VoidSpike = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/ImpBoss/ImpVoidspikeProjectile.prefab").WaitForCompletion(), "Prefabs/Projectiles/VoidSpikeProjectile", true);
            Imp.VoidSpike.GetComponent<ProjectileController>().procCoefficient = 1.01f;
            Imp.VoidSpike.GetComponent<ProjectileDamage>().damageType = DamageType.Generic;
            // On this prefab, lifetime on ProjectileImpactExplosion is the 15-second limit before
            // it detonates without any impact.
            Imp.VoidSpike.GetComponent<ProjectileImpactExplosion>().lifetime = 15f;
            Imp.VoidSpike.GetComponent<ProjectileImpactExplosion>().blastRadius = 2.5f;
            Imp.VoidSpike.GetComponent<ProjectileImpactExplosion>().blastProcCoefficient = 1f;
            // After an impact, the spike stays for 5 s before it is removed.
            Imp.VoidSpike.GetComponent<ProjectileImpactExplosion>().lifetimeAfterImpact = 5f;
            Imp.VoidSpike.GetComponent<SphereCollider>().transform.localScale = new Vector3(1f, 1f, 1f);

            LunarExploder.LunarDot = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarExploder/LunarExploderProjectileDotZone.prefab").WaitForCompletion(), "Prefabs/Projectiles/LunarDot", true);
            LunarExploder.LunarDot.GetComponent<ProjectileDotZone>().fireFrequency = 4f;
            LunarExploder.LunarDot.GetComponent<ProjectileDotZone>().lifetime = 2.5f;
            // A root scale of 0.5 halves the zone in every axis.
            LunarExploder.LunarDot.GetComponent<ProjectileDotZone>().transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            LunarExploder.LunarDot.GetComponent<ProjectileDotZone>().damageCoefficient = 0.5f;
            // The cast sets the damage type to a single flag bit, replacing the source's value,
            // instead of using a named DamageType member.
            LunarExploder.LunarDot.GetComponent<ProjectileDamage>().damageType = (DamageType)(1u << 22);

            // The appends come after every assignment above. Moving any of them earlier would add
            // a null field instead of the configured clone.
            Loader.projectilePrefabs.Add(Lemurian.PrimProjectile);
            Loader.projectilePrefabs.Add(Lemurian.SecProjectile1);
            Loader.projectilePrefabs.Add(Lemurian.SecProjectile2);    
            Loader.projectilePrefabs.Add(Lemurian.SecProjectile3);
            Loader.projectilePrefabs.Add(Lemurian.UtilProjectile);
            Loader.projectilePrefabs.Add(Lemurian.UtilFlameDot);
            Loader.projectilePrefabs.Add(ElderLemurian.ElderSecProjectile);
            Loader.projectilePrefabs.Add(ElderLemurian.ElderUtilProjectile);
            Loader.projectilePrefabs.Add(Imp.VoidSpike);
            Loader.projectilePrefabs.Add(LunarExploder.LunarDot);

        }
    }
}
