/*
 * Serves as the BepInEx plugin entry point that wires the whole mod together. Awake binds every
 * config entry first, then registers language tokens and adds in-game settings when the optional
 * options plugin is present. It then calls each setup routine in a fixed order: buffs,
 * projectiles, prefabs and hooks, then each survivor with its item displays, and finally the
 * content pack. Placing item displays waits until the game finishes loading. The static lists at
 * the bottom are shared collections for content such as bodies, skills and effects.
 */
using BepInEx;
using RoR2;
using UnityEngine;
using System;
using System.Collections.Generic;
using Path = System.IO.Path;
using EntityStates;
using System.Runtime.CompilerServices;
using BepInEx.Bootstrap;
using R2API.Utils;
using static Rewired.InputMapper;
using RoR2.Projectile;
using Generic = System.Collections.Generic;
using RiskOfOptions;
using RiskOfOptions.Options;
using RoR2.Skills;
using BepInEx.Configuration;
using RiskOfOptions.OptionConfigs;
using UnityEngine.AddressableAssets;
using Rewired.UI.ControlMapper;
using UnityEngine.ResourceManagement.AsyncOperations;
using KinematicCharacterController;

namespace Lemurian
{
	/// <summary>
	/// BepInEx skips this plugin unless every hard dependency is present. The soft dependencies
	/// further down only affect load order when they are installed.
	/// </summary>
	[BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
	[BepInDependency("com.bepis.r2api.prefab", BepInDependency.DependencyFlags.HardDependency)]
	[BepInDependency("com.bepis.r2api.recalculatestats", BepInDependency.DependencyFlags.HardDependency)]
	[BepInDependency("com.bepis.r2api.language", BepInDependency.DependencyFlags.HardDependency)]
	[BepInDependency("com.bepis.r2api.addressables", BepInDependency.DependencyFlags.HardDependency)]
	[BepInDependency("com.bepis.r2api.content_management", BepInDependency.DependencyFlags.HardDependency)]
	[BepInDependency("com.bepis.r2api.skins", BepInDependency.DependencyFlags.HardDependency)]

	[R2API.Utils.NetworkCompatibility(R2API.Utils.CompatibilityLevel.EveryoneMustHaveMod, R2API.Utils.VersionStrictness.EveryoneNeedSameModVersion)]

	[BepInPlugin("com.Lanvalix.Lemurian", "Lemurian", "8.1.4")]

	[BepInDependency("com.rune580.riskofoptions", BepInDependency.DependencyFlags.SoftDependency)]
	[BepInDependency("com.KingEnderBrine.ScrollableLobbyUI", BepInDependency.DependencyFlags.SoftDependency)]
	public class Loader : BaseUnityPlugin
	{
        /// <summary>
        /// Each entry is bound in ReadConfig and stays null until Awake has called it. Other code
        /// reads the current setting through Value.
        /// </summary>
        public static ConfigEntry<bool> EliteHorns;
        public static ConfigEntry<bool> LemPod;
        public static ConfigEntry<bool> aimAssist;
        public static ConfigEntry<bool> ExploZoom;
        public static ConfigEntry<bool> LunarAimBubble;
        public static ConfigEntry<bool> LunarBlackExplo;
        /// <summary>
        /// The selected horn style, shown in the options menu as a choice list built from the
        /// HornChoser enum.
        /// </summary>
        public static ConfigEntry<HornChoser> Hornchoser;

        public void Awake()
		{
			// Runs first so that every config entry it assigns exists before any setup code runs.
			ReadConfig();
			Files.PluginInfo = Info;
			Tokens.RegisterLanguageTokens();

			// SetRiskOfOptions uses RiskOfOptions types, so it is only called when the Chainloader
			// reports that plugin as loaded.
			IsRiskOfOptionsLoaded = Chainloader.PluginInfos.ContainsKey("com.rune580.riskofoptions");
			if (IsRiskOfOptionsLoaded)
				SetRiskOfOptions();

            // Buffs are created before HookSetup, whose handlers read the Buffs fields whenever
            // stats are recalculated or damage is taken.
            Buffs.RegisterBuffs();
            Projectiles.ProjectileSetup();
            LemPrefabs.PrefabSetup();
            Hook.HookSetup();

            Lemurian.LemurianSetup();
            ElderLemurian.ElderLemurianSetup();
            LemurianItemDisplays.InitializeItemDisplays();

            Imp.ImpSetup();
            ImpItemDisplays.InitializeItemDisplays();

			LunarExploder.LunarExploderSetup();
            LunarExploderItemDisplays.InitializeItemDisplays();

            new ContentPacks().Initialize();

            // Item displays are set up in two steps. Initialization runs now, while
            // SetItemDisplays waits for RoR2Application.onLoad, which fires once the game's
            // content has loaded.
            RoR2Application.onLoad += SetItemDisplays;
		}

        /// <summary>
        /// Config.Bind reads each entry from the plugin's config file, or creates it with the given
        /// default on first run. Sections are split per survivor by their numbered names.
        /// </summary>
        public void ReadConfig()
		{
			// The default is the T key, the same default as the Imp's switch key below.
			Lemurian.switchKey = base.Config.Bind<KeyboardShortcut>(new ConfigDefinition("1 - Lemurian", "Transformation Key"), new KeyboardShortcut(KeyCode.T), new ConfigDescription("Used for transforming the Lemurian after first loop"));
			aimAssist = Config.Bind("1 - Lemurian", "Laser Aim Assist", true, "Enables/Disables aim assist on Lemurian Laser primary skill");
			ExploZoom = Config.Bind("1 - Lemurian", "Explosion Special Zoom Out", true, "Enables/Disables camera zoom on Lemurian Explosion special skill");
			LemPod = Config.Bind("1 - Lemurian", "Drop Pod", true, "Enables/Disables Lemurian's drop pod");
			EliteHorns = Config.Bind("1 - Lemurian", "EliteHorns", true, "Enables/Disables the Elite Horns on Lemurian");
            Hornchoser = Config.Bind("1 - Lemurian", "Horns", HornChoser.Fire, "Which Horns you wanna have");

			// The enabled flags and several stat entries are stored on the survivor classes
			// themselves rather than on this class.
			Imp.enabled = Config.Bind("2 - Imp", "Imp Enabled", true, "Enable or disable Imp Survivor");
			Imp.switchKey = base.Config.Bind<KeyboardShortcut>(new ConfigDefinition("2 - Imp", "Primary Switch Key"), new KeyboardShortcut(KeyCode.T), new ConfigDescription("Used for switching between melee/distance primary skill"));
			
			LunarExploder.enabled = Config.Bind("3 - LunarExploder", "Lunar Exploder Enabled", true, "Enable or disable Lunar Exploder Survivor");
			LunarAimBubble = Config.Bind("3 - LunarExploder", "Primary Aim Indicator", true, "Enable or disable aim indicator bubble for Lunar primary skill");
			LunarBlackExplo = Config.Bind("3 - LunarExploder", "Intense Explosion (special skill)", true, "Enable or disable the intense explosion effect on the Lunar special skill. Recommended in multiplayer!");
			// Off by default, matching the motion sickness warning in its description.
			LunarExploder.sprintingenabled = Config.Bind("3 - LunarExploder", "Sprinting animation enabled", false, "Enable or disable Lunar Exploder's sprinting animation. May give motion sickness when enabled.");

            // Each survivor follows one stat pattern: base values plus growth described as per
            // level. For example, Lemurian health defaults to 150, with 35 per level.
            Lemurian.baseDamage = Config.Bind("1 - Lemurian", "Damage", 10f, "Base damage");
			Lemurian.damageGrowth = Config.Bind("1 - Lemurian", "Damage growth", 2.4f, "Damage per level");
            Lemurian.baseHealth = Config.Bind("1 - Lemurian", "Health", 150f, "Base health");
            Lemurian.healthGrowth = Config.Bind("1 - Lemurian", "Health growth", 35f, "Health per level");
            Lemurian.baseArmor = Config.Bind("1 - Lemurian", "Armor", 10f, "Base armor");
            Lemurian.baseRegen = Config.Bind("1 - Lemurian", "Regen", 1.5f, "Base HP regen");
            Lemurian.regenGrowth = Config.Bind("1 - Lemurian", "Regen growth", 0.3f, "HP regen per level");
            Lemurian.baseJumpPower = Config.Bind("1 - Lemurian", "Jump power", 20f, "Base jump power");

            Imp.baseDamage = Config.Bind("2 - Imp", "Damage", 10f, "Base damage");
            Imp.damageGrowth = Config.Bind("2 - Imp", "Damage growth", 2.35f, "Damage per level");
            Imp.baseHealth = Config.Bind("2 - Imp", "Health", 150f, "Base health");
            Imp.healthGrowth = Config.Bind("2 - Imp", "Health growth", 35f, "Health per level");
            Imp.baseArmor = Config.Bind("2 - Imp", "Armor", 15f, "Base armor");
            Imp.baseRegen = Config.Bind("2 - Imp", "Regen", 1.3f, "Base HP regen");
            Imp.regenGrowth = Config.Bind("2 - Imp", "Regen growth", 0.15f, "HP regen per level");
            Imp.baseJumpPower = Config.Bind("2 - Imp", "Jump power", 17f, "Base jump power");

            // Lunar Exploder has the highest default health, health growth and armor of the three
            // (200, 40 and 25), but the lowest jump power at 15.
            LunarExploder.baseDamage = Config.Bind("3 - LunarExploder", "Damage", 10f, "Base damage");
            LunarExploder.damageGrowth = Config.Bind("3 - LunarExploder", "Damage growth", 2.5f, "Damage per level");
            LunarExploder.baseHealth = Config.Bind("3 - LunarExploder", "Health", 200f, "Base health");
            LunarExploder.healthGrowth = Config.Bind("3 - LunarExploder", "Health growth", 40f, "Health per level");
            LunarExploder.baseArmor = Config.Bind("3 - LunarExploder", "Armor", 25f, "Base armor");
            LunarExploder.baseRegen = Config.Bind("3 - LunarExploder", "Regen", 1.75f, "Base HP regen");
            LunarExploder.regenGrowth = Config.Bind("3 - LunarExploder", "Regen growth", 0.3f, "HP regen per level");
            LunarExploder.baseJumpPower = Config.Bind("3 - LunarExploder", "Jump power", 15f, "Base jump power");

            Hornchoser = Config.Bind("1 - Lemurian", "Horns", HornChoser.Fire, "Which Horns you wanna have. (Can even be configured mid run, needs to wait for next stage/respawn etc. though.)");
        }
        /// <summary>
        /// Adds settings widgets for entries that are already bound, so it depends on ReadConfig
        /// having run first. Entries marked restartRequired are flagged as needing a game restart
        /// to take effect.
        /// </summary>
        public void SetRiskOfOptions()
        {
            // The mod icon is a game sprite loaded synchronously.
            ModSettingsManager.SetModIcon(Addressables.LoadAssetAsync<Sprite>("RoR2/Base/loadingbasic/texLemurianWalkBW.png").WaitForCompletion());
            ModSettingsManager.AddOption(new CheckBoxOption(aimAssist));
            ModSettingsManager.AddOption(new CheckBoxOption(ExploZoom));
            ModSettingsManager.AddOption(new CheckBoxOption(EliteHorns));
            ModSettingsManager.AddOption(new CheckBoxOption(LemPod, new CheckBoxConfig
            {
                restartRequired = true
            }));
            ModSettingsManager.AddOption(new KeyBindOption(Lemurian.switchKey));

            ModSettingsManager.AddOption(new CheckBoxOption(Imp.enabled, new CheckBoxConfig
            {
                restartRequired = true
            }));
            ModSettingsManager.AddOption(new KeyBindOption(Imp.switchKey));

            ModSettingsManager.AddOption(new CheckBoxOption(LunarExploder.enabled, new CheckBoxConfig
            {
                restartRequired = true
            }));
            ModSettingsManager.AddOption(new CheckBoxOption(LunarExploder.sprintingenabled));
            ModSettingsManager.AddOption(new CheckBoxOption(LunarAimBubble));
            ModSettingsManager.AddOption(new CheckBoxOption(LunarBlackExplo));

            ModSettingsManager.AddOption(new ChoiceOption(Hornchoser));
        }

        /// <summary>
        /// Subscribed to RoR2Application.onLoad in Awake, it applies item displays for the three
        /// survivor model sets in turn.
        /// </summary>
        private static void SetItemDisplays()
        {
            LemurianItemDisplays.SetItemDisplays();
            ImpItemDisplays.SetItemDisplays();
            LunarExploderItemDisplays.SetItemDisplays();
        }

        /// <summary>
        /// Shared static content lists that start empty when the class loads.
        /// </summary>
        internal static List<GameObject> projectilePrefabs = new List<GameObject> { };
        internal static List<EffectDef> effectPrefabs = new List<EffectDef>();

        internal static List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
        public static List<GameObject> bodyPrefabs = new List<GameObject> { };
        internal static List<GameObject> masterPrefabs = new List<GameObject> { };

        internal static List<Type> entityStates = new List<Type>();
        internal static List<SkillDef> skillDefs = new List<SkillDef>();
        internal static List<SkillFamily> skillFamilies = new List<SkillFamily>();

        /// <summary>
        /// Set once in Awake from the Chainloader check; only this class can change it.
        /// </summary>
        public static bool IsRiskOfOptionsLoaded { get; private set; }

        /// <summary>
        /// Horn styles offered by the Hornchoser setting, with Fire as the default.
        /// </summary>
        public enum HornChoser
        {
            Fire,
            Ice,
            Thunder,
            Haunted,
            Poison,
            Gold,
            Lunar,
            Void,
            Bead,
            Antler
        }
    }
}
