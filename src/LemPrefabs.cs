/*
 * Loads the game's crosshair, drop pod and effect assets that the mod reuses, and keeps them in
 * static fields that the rest of the code reads. PrefabSetup does all the work in one pass. It
 * loads each asset by address, blocking until it arrives, clones most of them under new names and
 * edits a few renderers. It then runs each effect through CreateEffect and finally wraps them in
 * EffectDefs added to Loader.effectPrefabs. It must run before any field is read, and the two
 * materials must be loaded before the indicators that use them.
 */
using R2API;
using RoR2.ContentManagement;
using RoR2;
using UnityEngine;
using ThreeEyedGames;


using UnityEngine.AddressableAssets;
using static RoR2.BulletAttack;
using UnityEngine.Networking;
using System.Reflection.Emit;
using UnityEngine.ResourceManagement.AsyncOperations;
using HarmonyLib;

namespace Lemurian
{
    public static class LemPrefabs
    {
        /// <summary>
        /// The crosshair fields hold the prefabs exactly as loaded; nothing in this file clones or
        /// edits them.
        /// </summary>
        public static GameObject LemChprefab;
        public static GameObject LemLaserPrimCh;
        public static GameObject LemSpecialCh;
        public static GameObject LemPodprefab;
        public static GameObject ImpChPrefab;
        public static GameObject LunarChPrefab;
        public static GameObject LemFireCharge;
        public static GameObject LemPrim2Explo;
        public static GameObject LemJumpUtil2;
        public static GameObject LemExploUtil1;
        public static GameObject LemJumpUtil1;
        public static GameObject FlameEffect;
        public static GameObject LemExploCharge;
        public static GameObject LemExploSpecial2Charge;
        public static GameObject LemExploSpecial2Magma;
        public static GameObject chargeFireBall;
        public static GameObject ImpSecLaser;
        public static GameObject ImpSpecialBlink;
        public static GameObject ImpSpecialSlam;
        public static GameObject NullifierExlpo;
        public static GameObject LunGolDeath;
        public static GameObject LunGolShieldCharge;

        public static Material FireBuffMat;

        public static Material LunarSphereMat;

        public static GameObject SwitchEffect;

        public static GameObject LemDicator;

        public static GameObject LunDicator;
        internal static void PrefabSetup()
        {
            LemChprefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Croco/CrocoCrosshair.prefab").WaitForCompletion();
            LemLaserPrimCh = Addressables.LoadAssetAsync<GameObject>("RoR2/DLC2/Seeker/SeekerCrosshair.prefab").WaitForCompletion();
            LemSpecialCh = Addressables.LoadAssetAsync<GameObject>("RoR2/Junk/Bandit/BanditCrosshair.prefab").WaitForCompletion();
            // Both dot crosshair fields load the same address.
            ImpChPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/UI/SimpleDotCrosshair.prefab").WaitForCompletion();
            LunarChPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/UI/SimpleDotCrosshair.prefab").WaitForCompletion();
            
            // Used as loaded rather than cloned, so CreateEffect adds any missing components to
            // the loaded asset itself. LemExploCharge and LemExploSpecial2Magma are handled the
            // same way.
            LemFireCharge = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Lemurian/LemurianChargeFire.prefab").WaitForCompletion();
            CreateEffect(LemFireCharge);

            LemExploCharge = Addressables.LoadAssetAsync<GameObject>("RoR2/DLC2/Child/ChargeChildTrackingSparkBall.prefab").WaitForCompletion();
            CreateEffect(LemExploCharge);

            // Clones the pod prefab that VoidSurvivorBody names as preferred, so the edits below
            // change only the clone named LemPodPrefab. The true argument asks PrefabAPI to
            // register the clone for networking.
            LemPodprefab = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidSurvivor/VoidSurvivorBody.prefab").WaitForCompletion().GetComponent<CharacterBody>().preferredPodPrefab, "LemPodPrefab", true);
            // Each Find path must exist in the clone's hierarchy: Transform.Find returns null on a
            // miss, the chained call then throws, and the rest of PrefabSetup does not run.
            LemPodprefab.transform.Find("Base/mdlVoidSurvivorPod/mdlVoidSurvivorPod").GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial = Addressables.LoadAssetAsync<Material>("RoR2/Base/FireballsOnHit/matFireballsOnHit.mat").WaitForCompletion();
            // Scale is relative to the parent Base, so a pod part one unit across becomes two
            // units along each axis.
            LemPodprefab.transform.Find("Base/mdlVoidSurvivorPod").transform.localScale = new Vector3(2, 2, 2);
            LemPodprefab.transform.Find("Base/mdlVoidSurvivorPod/VoidSurvivorPodArmature/ROOT/Body/Decal (1)").GetComponentInChildren<Decal>().Material = Addressables.LoadAssetAsync<Material>("RoR2/DLC1/Molotov/matMolotovDecal.mat").WaitForCompletion();
            // The Flames and FallingFX renderers get the same fire material; FallingFX also gets a
            // trail material that its particle trails draw with.
            LemPodprefab.transform.Find("Base/mdlVoidSurvivorPod/VoidSurvivorPodArmature/ROOT/Body/Flames (1)").GetComponentInChildren<ParticleSystemRenderer>().sharedMaterial = Addressables.LoadAssetAsync<Material>("RoR2/Base/Common/VFX/mageMageFireStarburst.mat").WaitForCompletion();
            LemPodprefab.transform.Find("Base/mdlVoidSurvivorPod/VoidSurvivorPodArmature/ROOT/Body/FallingFX").GetComponentInChildren<ParticleSystemRenderer>().sharedMaterial = Addressables.LoadAssetAsync<Material>("RoR2/Base/Common/VFX/mageMageFireStarburst.mat").WaitForCompletion();
            LemPodprefab.transform.Find("Base/mdlVoidSurvivorPod/VoidSurvivorPodArmature/ROOT/Body/FallingFX").GetComponentInChildren<ParticleSystemRenderer>().trailMaterial = Addressables.LoadAssetAsync<Material>("RoR2/Junk/Bandit/matThermiteFlame.mat").WaitForCompletion();
            CreateEffect(LemPodprefab);

            // From here on, each effect is a clone under its own name, registered for networking,
            // and CreateEffect gives it the effect components before any EffectDef is built.
            LemPrim2Explo = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LemurianBruiser/OmniExplosionVFXLemurianBruiserFireballImpact.prefab").WaitForCompletion(), "Prefabs/LemPrim2Explo", true);
            CreateEffect(LemPrim2Explo);

            LemJumpUtil1 = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Junk/ArchWisp/OmniExplosionVFXArchWispCannonImpact.prefab").WaitForCompletion(), "Prefabs/LemJumpUtil1", true);
            CreateEffect(LemJumpUtil1);

            // Clones the same source as LemPrim2Explo, giving two separate copies that can be
            // changed independently.
            LemJumpUtil2 = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LemurianBruiser/OmniExplosionVFXLemurianBruiserFireballImpact.prefab").WaitForCompletion(), "Prefabs/LemJumpUtil2", true);
            CreateEffect(LemJumpUtil2);

            LemExploUtil1 = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/FusionCellDestructible/FusionCellExplosion.prefab").WaitForCompletion(), "Prefabs/LemExploUtil2", true);
            CreateEffect(LemExploUtil1);

            FlameEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Drones/DroneFlamethrowerEffect.prefab").WaitForCompletion(), "Prefabs/SpecialFlame", true);
            CreateEffect(FlameEffect);

            LemExploSpecial2Charge = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/skymeadow/ArtifactworldPortalPrespawnEffect.prefab").WaitForCompletion(), "Prefabs/LemExploSpecial2Charge", true);
            CreateEffect(LemExploSpecial2Charge);

            LemExploSpecial2Magma = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/MagmaWorm/MagmaOrbExplosion.prefab").WaitForCompletion();
            CreateEffect(LemExploSpecial2Magma);

            ImpSecLaser = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Golem/TracerGolem.prefab").WaitForCompletion(), "Prefabs/ImpSecLaser", true);
            CreateEffect(ImpSecLaser);

            ImpSpecialBlink = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/ImpBoss/ImpBossBlink.prefab").WaitForCompletion(), "Prefabs/ImpSpecialBlink", true);
            CreateEffect(ImpSpecialBlink);

            ImpSpecialSlam = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/ImpBoss/ImpBossGroundSlam.prefab").WaitForCompletion(), "Prefabs/ImpSpecialSlam", true);
            CreateEffect(ImpSpecialSlam);

            LunGolShieldCharge = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarGolem/LunarGolemShieldCharge.prefab").WaitForCompletion(), "Prefabs/LunGoShieldcharge", true);
            CreateEffect(LunGolShieldCharge);

            NullifierExlpo = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Nullifier/NullifierExplosion.prefab").WaitForCompletion(), "Prefabs/LunGoNulExplo", true);
            CreateEffect(NullifierExlpo); 
            
            LunGolDeath = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarGolem/LunarGolemDeath.prefab").WaitForCompletion(), "Prefabs/LunGoDeath", true);
            CreateEffect(LunGolDeath);

            // Both materials are loaded here, ahead of the two indicators below that assign them
            // to their renderers.
            FireBuffMat = Addressables.LoadAssetAsync<Material>("RoR2/Base/Common/matOnFire.mat").WaitForCompletion();
            LunarSphereMat = Addressables.LoadAssetAsync<Material>("RoR2/Base/BurnNearby/matOnHelfire.mat").WaitForCompletion();
            SwitchEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC2/Items/MeteorAttackOnHighDamage/RunicMeteorStrikeImpact.prefab").WaitForCompletion(), "Prefabs/LemSwitchEffect", true);
            CreateEffect(SwitchEffect);

            // Both indicators clone the same arrow-rain indicator and differ only in the material
            // on their first MeshRenderer. GetComponentInChildren checks the object itself before
            // its children and returns the first renderer it finds.
            LemDicator = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Huntress/HuntressArrowRainIndicator.prefab").WaitForCompletion(), "Prefabs/LemDicator", true);
            LemDicator.GetComponentInChildren<MeshRenderer>().sharedMaterial = FireBuffMat;
            CreateEffect(LemDicator);

            LunDicator = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Huntress/HuntressArrowRainIndicator.prefab").WaitForCompletion(), "Prefabs/LunDicator", true);
            LunDicator.GetComponentInChildren<MeshRenderer>().sharedMaterial = LunarSphereMat;
            CreateEffect(LunDicator);

            // Runs after every CreateEffect call, so each EffectDef wraps a prefab that already
            // carries its EffectComponent; all of them are collected in Loader.effectPrefabs.
            Loader.effectPrefabs.Add(new EffectDef(LemFireCharge));
            Loader.effectPrefabs.Add(new EffectDef(LemExploCharge));
            Loader.effectPrefabs.Add(new EffectDef(LemPodprefab));
            Loader.effectPrefabs.Add(new EffectDef(LemPrim2Explo));
            Loader.effectPrefabs.Add(new EffectDef(LemJumpUtil1));
            Loader.effectPrefabs.Add(new EffectDef(LemJumpUtil2));
            Loader.effectPrefabs.Add(new EffectDef(LemExploUtil1));
            Loader.effectPrefabs.Add(new EffectDef(FlameEffect));
            Loader.effectPrefabs.Add(new EffectDef(LemExploSpecial2Charge));
            Loader.effectPrefabs.Add(new EffectDef(ImpSecLaser));
            Loader.effectPrefabs.Add(new EffectDef(ImpSpecialBlink));
            Loader.effectPrefabs.Add(new EffectDef(ImpSpecialSlam));
            Loader.effectPrefabs.Add(new EffectDef(LunGolShieldCharge));
            Loader.effectPrefabs.Add(new EffectDef(NullifierExlpo));
            Loader.effectPrefabs.Add(new EffectDef(LunGolDeath));
            Loader.effectPrefabs.Add(new EffectDef(LemDicator));
            Loader.effectPrefabs.Add(new EffectDef(SwitchEffect));
            Loader.effectPrefabs.Add(new EffectDef(LunDicator));
        }
        /// <summary>
        /// Adds EffectComponent, VFXAttributes and NetworkIdentity only where they are missing, so
        /// calling it twice on the same prefab adds no duplicates. A null prefab throws at the
        /// first GetComponent.
        /// </summary>
        public static void CreateEffect(GameObject effectPrfab)
        {
            // Unity's bool conversion of a component is false when the component is absent, so the
            // negated check holds only when one must be added.
            if (!effectPrfab.GetComponent<EffectComponent>())
            {
                effectPrfab.AddComponent<EffectComponent>();
            }
            if (!effectPrfab.GetComponent<VFXAttributes>())
            {
                effectPrfab.AddComponent<VFXAttributes>();
            }
            if (!effectPrfab.GetComponent<NetworkIdentity>())
            {
                effectPrfab.AddComponent<NetworkIdentity>();
            }
        }
    }
}
