/*
 * Serves as the BepInEx plugin entry point that sets up the mod's survivors. Its attributes
 * require R2API and the listed submodules, mark two UI plugins as optional, and require every
 * player to run the same mod version. Awake binds the configuration first, then registers buffs,
 * projectiles and hooks, then runs each survivor's setup followed by its item display
 * initialisation. It finally subscribes a content pack provider and an onLoad callback that sets
 * the item displays. The static lists are shared registries that other setup classes can add to.
 */
using System;
using System.Collections.Generic;

using System.Runtime.CompilerServices;

using BepInEx;
using BepInEx.Configuration;
using UnityEngine;

using R2API;
using R2API.Utils;

using HG;
using RoR2;
using RoR2.ContentManagement;
using RoR2.UI;
using RoR2.Projectile;
using RoR2.Skills;

namespace Lemurian

{
    /// <summary>
    /// Hard dependency: the plugin does not load without R2API. Soft dependencies only affect load
    /// order when those plugins are present.
    /// </summary>
    [BepInDependency(R2API.R2API.PluginGUID, BepInDependency.DependencyFlags.HardDependency)]

    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]

    [BepInPlugin("com.Lanvalix.Lemurian", "Lemurian", "7.3.2")]

	[BepInDependency("com.xoxfaby.BetterUI", BepInDependency.DependencyFlags.SoftDependency)]
	[BepInDependency("com.KingEnderBrine.ScrollableLobbyUI", BepInDependency.DependencyFlags.SoftDependency)]

    [R2APISubmoduleDependency(nameof(PrefabAPI),nameof(SurvivorAPI),nameof(LanguageAPI), nameof(LoadoutAPI), nameof(BuffAPI))]

	public class Loader : BaseUnityPlugin

	{

        /// <summary>
        /// Static and created at class load, so entries added by any setup code persist for the
        /// whole session.
        /// </summary>
        internal static List<GameObject> projectilePrefabs = new List<GameObject>();
		internal static List<SurvivorDef> survivorDefs = new List<SurvivorDef>();

		public static List<GameObject> bodyPrefabs = new List<GameObject>();

		internal static List<GameObject> masterPrefabs = new List<GameObject>();

		internal static List<System.Type> entityStates = new List<System.Type>();

		internal static List<SkillDef> skillDefs = new List<SkillDef>();
		internal static List<SkillFamily> skillFamilies = new List<SkillFamily>();

        public void Awake()
		{
			// Must come first, because it fills the ConfigEntry fields the other classes read,
			// such as FireBuffDurationBonus in the damage hook.
			ReadConfig();

			Buffs.RegisterBuffs();

			Projectiles.ProjectileSetup();
			
			Hook.HookSetup();

			Lemurian.LemurianSetup();
            ElderLemurian.ElderLemurianSetup();
			LemurianItemDisplays.InitializeItemDisplays();

			Imp.ImpSetup();
			ImpItemDisplays.InitializeItemDisplays();


			LunarExploder.LunarExploderSetup();
			LunarExploderItemDisplays.InitializeItemDisplays();

			// ContentManager invokes this while gathering content packs, and the handler hands it
			// a ContentPacks instance.
			ContentManager.collectContentPackProviders += ContentManager_collectContentPackProviders;

			// Item displays are set only when RoR2Application finishes loading, not during Awake.
			RoR2Application.onLoad += SetItemDisplays;



		}

		/// <summary>
		/// Each Bind uses the section and key to find the entry in the config file, creates it with
		/// the given default when it is absent, and returns the live ConfigEntry. Section names
		/// start with 1, 2 and 3 to group the survivors in that order.
		/// </summary>
		public void ReadConfig()
		{
			Lemurian.baseDamage = Config.Bind<float>(new ConfigDefinition("1 - Lemurian", "Damage"), 10f, new ConfigDescription("Base damage"));
			Lemurian.damageGrowth = Config.Bind<float>(new ConfigDefinition("1 - Lemurian", "Damage growth"), 2.4f, new ConfigDescription("Damage per level"));
			Lemurian.baseHealth = Config.Bind<float>(new ConfigDefinition("1 - Lemurian", "Health"), 150f, new ConfigDescription("Base health"));
			Lemurian.healthGrowth = Config.Bind<float>(new ConfigDefinition("1 - Lemurian", "Health growth"), 35f, new ConfigDescription("Health per level"));
			Lemurian.baseArmor = Config.Bind<float>(new ConfigDefinition("1 - Lemurian", "Armor"), 10f, new ConfigDescription("Base armor"));
			Lemurian.baseRegen = Config.Bind<float>(new ConfigDefinition("1 - Lemurian", "Regen"), 1.5f, new ConfigDescription("Base HP regen"));
			Lemurian.regenGrowth = Config.Bind<float>(new ConfigDefinition("1 - Lemurian", "Regen growth"), 0.3f, new ConfigDescription("HP regen per level"));
			Lemurian.baseJumpPower = Config.Bind<float>(new ConfigDefinition("1 - Lemurian", "Jump power"), 20f, new ConfigDescription("Base jump power"));
			Lemurian.FireBuffDurationBonus = Config.Bind<float>(new ConfigDefinition("1 - Lemurian", "Fire Buff duration bonus"), 0.25f, new ConfigDescription("Duration bonus you gain each time you level up"));
			// Stored as free text; the description lists the accepted forms, such as "caps lock".
			Lemurian.switchKey = Config.Bind<string>(new ConfigDefinition("1 - Lemurian", "Switch Key"), "t", new ConfigDescription("Example: 1, t, caps lock, up, down"));

			// The enabled flags are strings holding "true" or "false" rather than bool entries.
			Imp.enabled = Config.Bind<string>(new ConfigDefinition("2 - Imp", "Enabled"), "true", new ConfigDescription("Enable or disable Imp Survivor"));
			Imp.baseDamage = Config.Bind<float>(new ConfigDefinition("2 - Imp", "Damage"), 10f, new ConfigDescription("Base damage"));
			Imp.damageGrowth = Config.Bind<float>(new ConfigDefinition("2 - Imp", "Damage growth"), 2.35f, new ConfigDescription("Damage per level"));
			Imp.baseHealth = Config.Bind<float>(new ConfigDefinition("2 - Imp", "Health"), 150f, new ConfigDescription("Base health"));
			Imp.healthGrowth = Config.Bind<float>(new ConfigDefinition("2 - Imp", "Health growth"), 35f, new ConfigDescription("Health per level"));
			Imp.baseArmor = Config.Bind<float>(new ConfigDefinition("2 - Imp", "Armor"), 15f, new ConfigDescription("Base armor"));
			Imp.baseRegen = Config.Bind<float>(new ConfigDefinition("2 - Imp", "Regen"), 1.3f, new ConfigDescription("Base HP regen"));
			Imp.regenGrowth = Config.Bind<float>(new ConfigDefinition("2 - Imp", "Regen growth"), 0.15f, new ConfigDescription("HP regen per level"));
			Imp.baseJumpPower = Config.Bind<float>(new ConfigDefinition("2 - Imp", "Jump power"), 17f, new ConfigDescription("Base jump power"));
			Imp.switchKey = Config.Bind<string>(new ConfigDefinition("2 - Imp", "Switch Key"), "t", new ConfigDescription("Example: 1, t, caps lock, up, down"));

			LunarExploder.enabled = Config.Bind<string>(new ConfigDefinition("3 - LunarExploder", "Enabled"), "true", new ConfigDescription("Enable or disable Lunar Exploder Survivor"));
            LunarExploder.sprintingenabled = Config.Bind<string>(new ConfigDefinition("3 - LunarExploder", "Sprtining animation enabled"), "false", new ConfigDescription("Enable or disable Lunar Exploder's sprinting animation. May give motion sickness."));
			LunarExploder.baseDamage = Config.Bind<float>(new ConfigDefinition("3 - LunarExploder", "Damage"), 10f, new ConfigDescription("Base damage"));
			LunarExploder.damageGrowth = Config.Bind<float>(new ConfigDefinition("3 - LunarExploder", "Damage growth"), 2.5f, new ConfigDescription("Damage per level"));
			LunarExploder.baseHealth = Config.Bind<float>(new ConfigDefinition("3 - LunarExploder", "Health"), 200f, new ConfigDescription("Base health"));
			LunarExploder.healthGrowth = Config.Bind<float>(new ConfigDefinition("3 - LunarExploder", "Health growth"), 40f, new ConfigDescription("Health per level"));
			LunarExploder.baseArmor = Config.Bind<float>(new ConfigDefinition("3 - LunarExploder", "Armor"), 25f, new ConfigDescription("Base armor"));
			LunarExploder.baseRegen = Config.Bind<float>(new ConfigDefinition("3 - LunarExploder", "Regen"), 1.75f, new ConfigDescription("Base HP regen"));
			LunarExploder.regenGrowth = Config.Bind<float>(new ConfigDefinition("3 - LunarExploder", "Regen growth"), 0.3f, new ConfigDescription("HP regen per level"));
			LunarExploder.baseJumpPower = Config.Bind<float>(new ConfigDefinition("3 - LunarExploder", "Jump power"), 15f, new ConfigDescription("Base jump power"));
		}

		/// <summary>
		/// Runs once the game has loaded, calling each survivor's display setter in turn.
		/// </summary>
		private static void SetItemDisplays()
		{
			LemurianItemDisplays.SetItemDisplays();
			ImpItemDisplays.SetItemDisplays();
			LunarExploderItemDisplays.SetItemDisplays();
		}
        /// <summary>
        /// Each invocation adds a fresh ContentPacks provider.
        /// </summary>
        void ContentManager_collectContentPackProviders(ContentManager.AddContentPackProviderDelegate addContentPackProvider)
        {
            addContentPackProvider(new ContentPacks());
        }

    }

}
