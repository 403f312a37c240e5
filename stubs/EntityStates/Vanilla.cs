// Stand-in for the game's own entity states (EntityStates.LemurianMonster, LemurianBruiserMonster,
// ImpMonster, ImpBossMonster, LunarExploderMonster, VoidRaidCrab, GolemMonster, TitanMonster,
// FalseSon, Commando, Croco, Toolbot): the plug-in reads only their sound names, effect prefabs and
// tuning numbers (static fields, or instance fields of a state it creates and never enters), so each
// class holds just those fields. Prefabs come from the asset catalogue; strings and numbers are
// made-up stand-in values.
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace EntityStates
{
    internal static class VanillaAssets
    {
        internal static GameObject Prefab(string key) => Addressables.LoadAssetAsync<GameObject>(key).WaitForCompletion();
        internal static T Asset<T>(string key) => Addressables.LoadAssetAsync<T>(key).WaitForCompletion();
    }
}

namespace EntityStates.LemurianMonster
{
    /// <summary>
    /// The game's ChargeFireball plays its charge and then moves on to FireFireball, while these
    /// states add no behaviour of their own to BaseState.
    /// </summary>
    public class ChargeFireball : BaseState
    {
        public static string attackString = "Play_lemurian_fireball_charge";
        public static GameObject chargeVfxPrefab = VanillaAssets.Prefab("RoR2/Base/Lemurian/ChargeLemurianFireballEffect.prefab");
    }

    public class FireFireball : BaseState
    {
        public static string attackString = "Play_lemurian_fireball_shoot";
        public static GameObject effectPrefab = VanillaAssets.Prefab("RoR2/Base/Lemurian/MuzzleflashLemurianFireballEffect.prefab");
    }
}

namespace EntityStates.LemurianBruiserMonster
{
    public class ChargeMegaFireball : BaseState
    {
        public static string attackString = "Play_lemurianBruiser_megafireball_charge";
        public static GameObject chargeEffectPrefab = VanillaAssets.Prefab("RoR2/Base/LemurianBruiser/ChargeLemurianBruiserMegaFireballEffect.prefab");
    }

    public class FireMegaFireball : BaseState
    {
        public static string attackString = "Play_lemurianBruiser_megafireball_shoot";
        public static GameObject muzzleflashEffectPrefab = VanillaAssets.Prefab("RoR2/Base/LemurianBruiser/MuzzleflashLemurianBruiserMegaFireballEffect.prefab");
        public static int projectileCount = 5; // stand-in value (callers divide by projectileCount - 1, so it must be at least 2)
        public static float projectileSpeed = 60f; // stand-in value
        public static float totalYawSpread = 5f; // stand-in value
    }

    public class Flamebreath : BaseState
    {
        public static string startAttackSoundString = "Play_lemurianBruiser_flamebreath_start";
        public static string endAttackSoundString = "Play_lemurianBruiser_flamebreath_end";
        public static GameObject impactEffectPrefab = VanillaAssets.Prefab("RoR2/Base/LemurianBruiser/FlamebreathImpactEffect.prefab");
    }
}

namespace EntityStates.ImpMonster
{
    public class BlinkState : BaseState
    {
        public static string beginSoundString = "Play_imp_blink_begin";
        public static string endSoundString = "Play_imp_blink_end";
        public static GameObject blinkPrefab = VanillaAssets.Prefab("RoR2/Base/Imp/ImpBlinkEffect.prefab");
        public static Material destealthMaterial = VanillaAssets.Asset<Material>("RoR2/Base/Imp/matImpDestealth.mat");
    }

    public class DoubleSlash : BaseState
    {
        public static string enterSoundString = "Play_imp_doubleslash_enter";
        public static string slashSoundString = "Play_imp_doubleslash_swing";
        public static GameObject swipeEffectPrefab = VanillaAssets.Prefab("RoR2/Base/Imp/ImpSwipeEffect.prefab");
    }
}

namespace EntityStates.ImpBossMonster
{
    public class FireVoidspikes : BaseState
    {
        public static string enterSoundString = "Play_impBoss_voidspikes_enter";
        public static string attackSoundString = "Play_impBoss_voidspikes_throw";
        public static GameObject swipeEffectPrefab = VanillaAssets.Prefab("RoR2/Base/ImpBoss/ImpBossVoidspikesSwipeEffect.prefab");
    }

    public class GroundPound : BaseState
    {
        public static string initialAttackSoundString = "Play_impBoss_groundpound_start";
    }
}

namespace EntityStates.LunarExploderMonster
{
    public class DeathState : GenericCharacterDeath
    {
        public static GameObject deathExplosionEffect = VanillaAssets.Prefab("RoR2/Base/LunarExploder/LunarExploderDeathExplosionEffect.prefab");
        public static GameObject deathPreExplosionVFX = VanillaAssets.Prefab("RoR2/Base/LunarExploder/LunarExploderDeathPreExplosionEffect.prefab");
        public static float deathExplosionRadius = 8f; // stand-in value
        public static string muzzleName = "MuzzleCore"; // the core child the plug-in's own exploder states also fire from
    }
}

namespace EntityStates.VoidRaidCrab
{
    public class DeathState : GenericCharacterDeath
    {
        public GameObject explosionEffectPrefab = VanillaAssets.Prefab("RoR2/DLC1/VoidRaidCrab/VoidRaidCrabDeathExplosionEffect.prefab");
    }
}

namespace EntityStates.GolemMonster
{
    public class FireLaser : BaseState
    {
        public static string attackSoundString = "Play_golem_laser_fire";
        public static GameObject hitEffectPrefab = VanillaAssets.Prefab("RoR2/Base/Golem/GolemLaserImpactEffect.prefab");
    }
}

namespace EntityStates.TitanMonster
{
    public class FireMegaLaser : BaseState
    {
        public GameObject laserPrefab = VanillaAssets.Prefab("RoR2/Base/Titan/TitanLaserBeamEffect.prefab");
    }
}

namespace EntityStates.FalseSon
{
    public class LaserFatherCharged : BaseState
    {
        public GameObject laserPrefab = VanillaAssets.Prefab("RoR2/DLC2/FalseSon/FalseSonLaserChargedBeamEffect.prefab");
    }
}

namespace EntityStates.Commando
{
    public class DodgeState : BaseState
    {
        public static string dodgeSoundString = "Play_commando_roll";
    }
}

namespace EntityStates.Commando.CommandoWeapon
{
    public class FireBarrage : BaseState
    {
        public static GameObject effectPrefab = VanillaAssets.Prefab("RoR2/Base/Commando/MuzzleflashBarrageEffect.prefab");
        public static float spreadBloomValue = 0.2f; // stand-in value
    }
}

namespace EntityStates.Croco
{
    public class BaseLeap : BaseCharacterMain
    {
        public static float minimumY = 0.05f; // stand-in value
        public static float upwardVelocity = 10f; // stand-in value
        public static float forwardVelocity = 4f; // stand-in value
        public static float minimumDuration = 0.3f; // stand-in value
        public static string leapSoundString = "Play_croco_leap";
        public static string soundLoopStartEvent = "Play_croco_leap_loop";
        public static string soundLoopStopEvent = "Stop_croco_leap_loop";
        public static NetworkSoundEventDef landingSound = VanillaAssets.Asset<NetworkSoundEventDef>("RoR2/Base/Croco/nseCrocoLeapLanding.asset");
    }
}

namespace EntityStates.Toolbot
{
    public class AimGrenade : AimThrowableBase
    {
    }

    public class AimStunDrone : AimGrenade
    {
        // The plug-in creates this state only to borrow its two visualizer prefabs.
        public AimStunDrone()
        {
            arcVisualizerPrefab = VanillaAssets.Prefab("RoR2/Base/Toolbot/StunDroneArcVisualizerEffect.prefab");
            endpointVisualizerPrefab = VanillaAssets.Prefab("RoR2/Base/Toolbot/StunDroneEndpointVisualizerEffect.prefab");
        }
    }
}
