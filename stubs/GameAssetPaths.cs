// Stand-in for RoR2BepInExPack's asset path constants (RoR2BepInExPack.GameAssetPathsBetter):
// one static class per asset folder, one field per asset. The real library holds Addressables GUIDs;
// our asset catalogue is keyed by path, so each field holds the decoded path. Only the assets src/ names.
namespace RoR2BepInExPack.GameAssetPaths { internal static class NamespaceMarker { } }

namespace RoR2BepInExPack.GameAssetPathsBetter
{
    public static class RoR2_Base_ArmorPlate
    {
        public static string DisplayRepulsionArmorPlate_prefab = "RoR2/Base/ArmorPlate/DisplayRepulsionArmorPlate.prefab";
    }
    public static class RoR2_Base_ArmorReductionOnHit
    {
        public static string DisplayWarhammer_prefab = "RoR2/Base/ArmorReductionOnHit/DisplayWarhammer.prefab";
    }
    public static class RoR2_Base_AttackSpeedOnCrit
    {
        public static string DisplayWolfPelt_prefab = "RoR2/Base/AttackSpeedOnCrit/DisplayWolfPelt.prefab";
    }
    public static class RoR2_Base_AutoCastEquipment
    {
        public static string DisplayFossil_prefab = "RoR2/Base/AutoCastEquipment/DisplayFossil.prefab";
    }
    public static class RoR2_Base_BarrierOnKill
    {
        public static string DisplayBrooch_prefab = "RoR2/Base/BarrierOnKill/DisplayBrooch.prefab";
    }
    public static class RoR2_Base_BarrierOnOverHeal
    {
        public static string DisplayAegis_prefab = "RoR2/Base/BarrierOnOverHeal/DisplayAegis.prefab";
    }
    public static class RoR2_Base_Bear
    {
        public static string DisplayBear_prefab = "RoR2/Base/Bear/DisplayBear.prefab";
    }
    public static class RoR2_Base_Behemoth
    {
        public static string DisplayBehemoth_prefab = "RoR2/Base/Behemoth/DisplayBehemoth.prefab";
    }
    public static class RoR2_Base_Blackhole
    {
        public static string DisplayGravCube_prefab = "RoR2/Base/Blackhole/DisplayGravCube.prefab";
    }
    public static class RoR2_Base_BleedOnHit
    {
        public static string DisplayTriTip_prefab = "RoR2/Base/BleedOnHit/DisplayTriTip.prefab";
    }
    public static class RoR2_Base_BonusGoldPackOnKill
    {
        public static string DisplayTome_prefab = "RoR2/Base/BonusGoldPackOnKill/DisplayTome.prefab";
    }
    public static class RoR2_Base_BounceNearby
    {
        public static string DisplayHook_prefab = "RoR2/Base/BounceNearby/DisplayHook.prefab";
    }
    public static class RoR2_Base_ChainLightning
    {
        public static string DisplayUkulele_prefab = "RoR2/Base/ChainLightning/DisplayUkulele.prefab";
    }
    public static class RoR2_Base_CommandMissile
    {
        public static string DisplayMissileRack_prefab = "RoR2/Base/CommandMissile/DisplayMissileRack.prefab";
    }
    public static class RoR2_Base_CritGlasses
    {
        public static string DisplayGlasses_prefab = "RoR2/Base/CritGlasses/DisplayGlasses.prefab";
    }
    public static class RoR2_Base_Dagger
    {
        public static string DisplayDagger_prefab = "RoR2/Base/Dagger/DisplayDagger.prefab";
    }
    public static class RoR2_Base_DeathMark
    {
        public static string DisplayDeathMark_prefab = "RoR2/Base/DeathMark/DisplayDeathMark.prefab";
    }
    public static class RoR2_Base_ElementalRings
    {
        public static string DisplayFireRing_prefab = "RoR2/Base/ElementalRings/DisplayFireRing.prefab";
        public static string DisplayIceRing_prefab = "RoR2/Base/ElementalRings/DisplayIceRing.prefab";
    }
    public static class RoR2_Base_ExecuteLowHealthElite
    {
        public static string DisplayGuillotine_prefab = "RoR2/Base/ExecuteLowHealthElite/DisplayGuillotine.prefab";
    }
    public static class RoR2_Base_ExplodeOnDeath
    {
        public static string DisplayWilloWisp_prefab = "RoR2/Base/ExplodeOnDeath/DisplayWilloWisp.prefab";
    }
    public static class RoR2_Base_Feather
    {
        public static string DisplayFeather_prefab = "RoR2/Base/Feather/DisplayFeather.prefab";
    }
    public static class RoR2_Base_FlatHealth
    {
        public static string DisplaySteakCurved_prefab = "RoR2/Base/FlatHealth/DisplaySteakCurved.prefab";
    }
    public static class RoR2_Base_GhostOnKill
    {
        public static string DisplayMask_prefab = "RoR2/Base/GhostOnKill/DisplayMask.prefab";
    }
    public static class RoR2_Base_GoldGat
    {
        public static string DisplayGoldGat_prefab = "RoR2/Base/GoldGat/DisplayGoldGat.prefab";
    }
    public static class RoR2_Base_HealOnCrit
    {
        public static string DisplayScythe_prefab = "RoR2/Base/HealOnCrit/DisplayScythe.prefab";
    }
    public static class RoR2_Base_HealWhileSafe
    {
        public static string DisplaySnail_prefab = "RoR2/Base/HealWhileSafe/DisplaySnail.prefab";
    }
    public static class RoR2_Base_Hoof
    {
        public static string DisplayHoof_prefab = "RoR2/Base/Hoof/DisplayHoof.prefab";
    }
    public static class RoR2_Base_IgniteOnKill
    {
        public static string DisplayGasoline_prefab = "RoR2/Base/IgniteOnKill/DisplayGasoline.prefab";
    }
    public static class RoR2_Base_Imp
    {
        public static string matImp_mat = "RoR2/Base/Imp/matImp.mat";
        public static string skinImpBodyDefault_asset = "RoR2/Base/Imp/skinImpBodyDefault.asset";
        public static string skinImpBodyDefault_params_asset = "RoR2/Base/Imp/skinImpBodyDefault_params.asset";
    }
    public static class RoR2_Base_IncreaseHealing
    {
        public static string DisplayAntler_prefab = "RoR2/Base/IncreaseHealing/DisplayAntler.prefab";
    }
    public static class RoR2_Base_Jetpack
    {
        public static string DisplayBugWings_prefab = "RoR2/Base/Jetpack/DisplayBugWings.prefab";
    }
    public static class RoR2_Base_JumpBoost
    {
        public static string DisplayWaxBird_prefab = "RoR2/Base/JumpBoost/DisplayWaxBird.prefab";
    }
    public static class RoR2_Base_Lemurian
    {
        public static string matLemurianBruiser_mat = "RoR2/Base/Lemurian/matLemurianBruiser.mat";
        public static string matLemurian_mat = "RoR2/Base/Lemurian/matLemurian.mat";
        public static string skinLemurianBodyDefault_asset = "RoR2/Base/Lemurian/skinLemurianBodyDefault.asset";
        public static string skinLemurianBodyDefault_params_asset = "RoR2/Base/Lemurian/skinLemurianBodyDefault_params.asset";
    }
    public static class RoR2_Base_LemurianBruiser
    {
        public static string skinLemurianBruiserBodyDefault_asset = "RoR2/Base/LemurianBruiser/skinLemurianBruiserBodyDefault.asset";
        public static string skinLemurianBruiserBodyDefault_params_asset = "RoR2/Base/LemurianBruiser/skinLemurianBruiserBodyDefault_params.asset";
    }
    public static class RoR2_Base_LunarExploder
    {
        public static string matLunarExploderCore_mat = "RoR2/Base/LunarExploder/matLunarExploderCore.mat";
        public static string matLunarExploder_mat = "RoR2/Base/LunarExploder/matLunarExploder.mat";
        public static string skinLunarExploderBodyDefault_asset = "RoR2/Base/LunarExploder/skinLunarExploderBodyDefault.asset";
        public static string skinLunarExploderBodyDefault_params_asset = "RoR2/Base/LunarExploder/skinLunarExploderBodyDefault_params.asset";
    }
    public static class RoR2_Base_Missile
    {
        public static string DisplayMissileLauncher_prefab = "RoR2/Base/Missile/DisplayMissileLauncher.prefab";
    }
    public static class RoR2_Base_Mushroom
    {
        public static string DisplayMushroom_prefab = "RoR2/Base/Mushroom/DisplayMushroom.prefab";
    }
    public static class RoR2_Base_NovaOnHeal
    {
        public static string DisplayDevilHorns_prefab = "RoR2/Base/NovaOnHeal/DisplayDevilHorns.prefab";
    }
    public static class RoR2_Base_NovaOnLowHealth
    {
        public static string DisplayJellyGuts_prefab = "RoR2/Base/NovaOnLowHealth/DisplayJellyGuts.prefab";
    }
    public static class RoR2_Base_RoboBallBuddy
    {
        public static string RoboBallFriendGreen_mat = "RoR2/Base/RoboBallBuddy/RoboBallFriendGreen.mat";
    }
    public static class RoR2_Base_SecondarySkillMagazine
    {
        public static string DisplayDoubleMag_prefab = "RoR2/Base/SecondarySkillMagazine/DisplayDoubleMag.prefab";
    }
    public static class RoR2_Base_Seed
    {
        public static string DisplaySeed_prefab = "RoR2/Base/Seed/DisplaySeed.prefab";
    }
    public static class RoR2_Base_ShockNearby
    {
        public static string DisplayTeslaCoil_prefab = "RoR2/Base/ShockNearby/DisplayTeslaCoil.prefab";
    }
    public static class RoR2_Base_Shopkeeper
    {
        public static string matNewt_mat = "RoR2/Base/Shopkeeper/matNewt.mat";
    }
    public static class RoR2_Base_SlowOnHit
    {
        public static string DisplayBauble_prefab = "RoR2/Base/SlowOnHit/DisplayBauble.prefab";
    }
    public static class RoR2_Base_SprintArmor
    {
        public static string DisplayBuckler_prefab = "RoR2/Base/SprintArmor/DisplayBuckler.prefab";
    }
    public static class RoR2_Base_Squid
    {
        public static string DisplaySquidTurret_prefab = "RoR2/Base/Squid/DisplaySquidTurret.prefab";
    }
    public static class RoR2_Base_Syringe
    {
        public static string DisplaySyringeCluster_prefab = "RoR2/Base/Syringe/DisplaySyringeCluster.prefab";
    }
    public static class RoR2_Base_Titan
    {
        public static string matTitanGold_mat = "RoR2/Base/Titan/matTitanGold.mat";
    }
    public static class RoR2_Base_UtilitySkillMagazine
    {
        public static string DisplayAfterburnerShoulderRing_prefab = "RoR2/Base/UtilitySkillMagazine/DisplayAfterburnerShoulderRing.prefab";
    }
    public static class RoR2_DLC1_VoidSurvivor
    {
        public static string matVoidSurvivorBlasterSphereAreaIndicatorCorrupted_mat = "RoR2/DLC1/VoidSurvivor/matVoidSurvivorBlasterSphereAreaIndicatorCorrupted.mat";
    }
    public static class RoR2_DLC2_FalseSon
    {
        public static string matFalseSon_mat = "RoR2/DLC2/FalseSon/matFalseSon.mat";
    }
    public static class RoR2_DLC2_Scorchling
    {
        public static string matScorchling_mat = "RoR2/DLC2/Scorchling/matScorchling.mat";
    }
    public static class RoR2_DLC2_Seeker
    {
        public static string matSeeker_mat = "RoR2/DLC2/Seeker/matSeeker.mat";
    }
}
