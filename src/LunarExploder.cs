/*
 * Turns the game's Lunar Exploder monster body into a playable survivor and queues every piece it
 * builds for registration. LunarExploderSetup is the single entry point, and its order matters.
 * TokenSetup registers the text, and LunarExploderSurvivor clones and tunes the body into the
 * static myCharacter field. LunarSkillSetup, CreateMaster and the skin step then all work on that
 * same prefab, so none of them can run earlier. Body stats come from the ConfigEntry fields, which
 * must be bound before setup runs. Prefabs, SkillDefs, SkillFamilies and entity state types are
 * not handed to the game here but appended to Loader's lists.
 */
using BepInEx.Configuration;
using EntityStates;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Lemurian
{
    public static class LunarExploder
    {
        /// <summary>
        /// The body prefab clone made by LunarExploderSurvivor. It is null until that method runs,
        /// and LunarSkillSetup and CreateMaster both dereference it.
        /// </summary>
        public static GameObject myCharacter;
        /// <summary>
        /// A separate clone of the body's model base, scaled down and used as the SurvivorDef
        /// display prefab rather than as the playable body.
        /// </summary>
        public static GameObject characterDisplay;
        /// <summary>
        /// Assigned the same object as myCharacter, so both fields point at one prefab. The
        /// SurvivorDef reads its bodyPrefab from this field.
        /// </summary>
        public static GameObject LunarExploderPrefab;
        /// <summary>
        /// The AI master clone built by CreateMaster, whose bodyPrefab points back at myCharacter.
        /// </summary>
        public static GameObject doppelganger;

        /// <summary>
        /// Set only inside TokenSetup, so it reads false until TokenSetup has run.
        /// </summary>
        public static bool IsScrollableLobbyUILoaded { get; private set; }

        //Main values
        public static ConfigEntry<float> baseHealth;
        /// <summary>
        /// Each Value is read once and copied into the body prefab in LunarExploderSurvivor. Every
        /// entry must therefore be bound before LunarExploderSetup, or the Value reads there throw.
        /// The growth entries fill the per-level fields, the base entries the starting ones.
        /// </summary>
        public static ConfigEntry<float> healthGrowth;
        public static ConfigEntry<float> baseArmor;
        public static ConfigEntry<float> baseDamage;
        public static ConfigEntry<float> damageGrowth;
        public static ConfigEntry<float> baseRegen;
        public static ConfigEntry<float> regenGrowth;
        public static ConfigEntry<float> baseJumpPower;

        public static GameObject LunarPrimProjectile;
        public static GameObject LunarDot;
        public static GameObject LunarNuke;

        //Toggles
        public static ConfigEntry<bool> enabled;
        public static ConfigEntry<bool> sprintingenabled;

        /// <summary>
        /// The order here is required. LunarExploderSurvivor creates myCharacter, and the skill,
        /// master and skin steps all build on it. TokenSetup comes first so that its tokens exist
        /// for the names the later defs refer to.
        /// </summary>
        internal static void LunarExploderSetup()
        {
            //These 2 are the most important methods used for setting up the character
            TokenSetup();
            LunarExploderSurvivor();
            //And these are the 4 skills making up the character
            LunarSkillSetup();
            //This is the method for setting up the doppelganger ai
            CreateMaster();
            //Sets up the skins we have made for this character
            LunarExploderSkinSetup.BuildTheFuckingSkins();
        }

        /// <summary>
        /// Clones the monster body, overrides its camera, stats, flags and main state, then wraps
        /// it in a SurvivorDef. The cloned prefab keeps any component values that are not
        /// overwritten here.
        /// </summary>
        internal static void LunarExploderSurvivor()
        {
            //This is the prefab of the character, cloned from the game's Lunar Exploder body
            myCharacter = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LunarExploderBody"), "LunarExploderSurvivor");

            //Fix hit stun being allowed
            myCharacter.GetComponent<SetStateOnHurt>().canBeHitStunned = false;

            //This part sets up the character's follow camera and third person model
            characterDisplay = myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject.InstantiateClone("LunarDisplay");
            // Every axis is multiplied by 0.75, so the display model shows at three quarters of
            // the body model's size.
            characterDisplay.transform.localScale = Vector3.one * 0.75f;

            //Re-add destroyed network component
            characterDisplay.AddComponent<NetworkIdentity>();
            // A fresh camera parameter asset. Pitch is clamped to between -65 and 65 degrees, and
            // the ideal camera spot sits 5 units up and 15 back from the pivot. It only takes
            // effect once it is assigned to CameraTargetParams further down.
            CharacterCameraParams cameraParams = ScriptableObject.CreateInstance<CharacterCameraParams>();
            cameraParams.name = "LunarCam";
            cameraParams.data.minPitch = -65;
            cameraParams.data.maxPitch = 65;
            cameraParams.data.wallCushion = 0.1f;
            cameraParams.data.pivotVerticalOffset = 0f;
            cameraParams.data.idealLocalCameraPos = new Vector3(0, 5f, -15);

            //Change character parameters, this is where the survivor is defined and given its name, these are values you want to keep consistent even if another mod changes things
            myCharacter.GetComponent<CameraTargetParams>().cameraParams = cameraParams;
            CharacterBody charBody = myCharacter.GetComponent<CharacterBody>();
            // Plain assignment replaces every flag the cloned body carried with ImmuneToExecutes
            // alone. The later |= then adds IgnoreFallDamage on top, leaving exactly those two
            // flags.
            charBody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            // Bloom is zeroed on the prefab, then the curve and decay time are copied from the
            // Commando body, so spread grows and decays the way it does for that survivor.
            charBody.SetSpreadBloom(0f, false);
            charBody.spreadBloomCurve = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<CharacterBody>().spreadBloomCurve;
            charBody.spreadBloomDecayTime = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<CharacterBody>().spreadBloomDecayTime;

            charBody.name = "LunarExploder_Survivor";
            charBody.baseNameToken = "LunarExploder_Survivor";
            charBody.subtitleNameToken = "LunarExploder";

            //Setup the survivors base and scalable stats. Note, this is not its skill descriptions, nor its color or overall specs, but the actual numbers like health, damage, armor.
            charBody.baseMaxHealth = LunarExploder.baseHealth.Value;
            // Each level field holds the per-level gain, kept apart from the base value set on the
            // line above it.
            charBody.levelMaxHealth = LunarExploder.healthGrowth.Value;
            charBody.baseRegen = LunarExploder.baseRegen.Value;
            charBody.levelRegen = LunarExploder.regenGrowth.Value;

            charBody.baseDamage = LunarExploder.baseDamage.Value;
            charBody.levelDamage = LunarExploder.damageGrowth.Value;

            charBody.baseArmor = LunarExploder.baseArmor.Value;
            charBody.baseJumpPower = LunarExploder.baseJumpPower.Value;

            // Base move speed is a fixed 9 here and is not taken from the config, unlike the stats
            // above.
            charBody.baseMoveSpeed = 9f;
            charBody.isSprinting = false;

            // The crosshair and the drop pod are both taken from the Croco body. Each line loads
            // that prefab again only to read one field.
            charBody._defaultCrosshairPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().defaultCrosshairPrefab;
            charBody.preferredPodPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;

            // The per-level speed gain and the sprint multiplier are copied from the Loader body,
            // not set as numbers here.
            charBody.levelMoveSpeed = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;
            charBody.sprintingSpeedMultiplier = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().sprintingSpeedMultiplier;

            // The motor mass is raised to 500. IgnoreFallDamage is then added on the next line, as
            // described above.
            myCharacter.GetComponent<CharacterMotor>().mass = 500;
            charBody.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;

            //Set the main state of the body's state machine
            EntityStateMachine bodyStateMachine = myCharacter.GetComponent<CharacterBody>().GetComponent<EntityStateMachine>();
            // The main state is where this machine returns to between actions. The four skills
            // below run on the machine named Weapon instead.
            bodyStateMachine.mainStateType = new SerializableEntityStateType(typeof(LunarExploderMain));

            // From here on, LunarExploderPrefab and myCharacter refer to the same prefab.
            LunarExploderPrefab = myCharacter;

            //New SurvivorDef
            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            // The token fields on this def must match keys added in TokenSetup, or the select
            // screen shows the raw token text.
            survivorDef.cachedName = "LunarExploder_Survivor";
            survivorDef.descriptionToken = "Lunar_Description";
            survivorDef.primaryColor = Color.grey;
            survivorDef.bodyPrefab = LunarExploderPrefab;
            survivorDef.displayPrefab = characterDisplay;
            survivorDef.desiredSortPosition = 16;
            // A false setting hides the survivor.
            if (LunarExploder.enabled.Value == false)
            {
                // The body, skills and master are still built and queued as usual. Only the
                // survivor's listing is hidden.
                survivorDef.hidden = true;
            }

            //Add it to the lists so it can be registered as a new character
            Loader.entityStates.Add(typeof(LunarExploderMain));

            // The def, the body prefab and the main state type all go onto Loader's lists; this
            // method hands nothing to the game directly.
            Loader.survivorDefs.Add(survivorDef);

            Loader.bodyPrefabs.Add(myCharacter);
        }

        /// <summary>
        /// Replaces every skill slot with four newly built SkillDefs. Each def is wrapped in a
        /// one-variant SkillFamily held by a GenericSkill on the body root. It reads myCharacter,
        /// so it has to run after LunarExploderSurvivor.
        /// </summary>
        internal static void LunarSkillSetup()
        {
            //All current skills are removed and replaced by new ones
            foreach (GenericSkill oldSkill in myCharacter.GetComponentsInChildren<GenericSkill>())
            {
                // DestroyImmediate removes the old components at once instead of at frame end.
                // That way they are gone before the new GenericSkill components are added below.
                UnityEngine.Object.DestroyImmediate(oldSkill);
            }
            // After the loop the locator's slots still refer to the destroyed components, until
            // each slot is reassigned below.
            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();

            //Primary Attack

            SkillDef primary = ScriptableObject.CreateInstance<SkillDef>();
            // With requiredStock and stockToConsume at 0, activation never waits on a charge.
            // mustKeyPress false lets a held key keep re-triggering it, and InterruptPriority.Any
            // lets other skills cut it off.
            primary.activationState = new SerializableEntityStateType(typeof(LunarPrimary));
            primary.activationStateMachineName = "Weapon";
            primary.baseMaxStock = 0;
            primary.baseRechargeInterval = 0f;
            primary.beginSkillCooldownOnSkillEnd = true;
            primary.canceledFromSprinting = true;
            primary.fullRestockOnAssign = true;
            primary.interruptPriority = InterruptPriority.Any;
            primary.isCombatSkill = true;
            primary.mustKeyPress = false;
            primary.rechargeStock = 1;
            primary.requiredStock = 0;
            primary.cancelSprintingOnActivation = true;
            primary.stockToConsume = 0;
            primary.icon = LegacyResourcesAPI.Load<Sprite>("Textures/achievementicons/texCarryLunarItemsIcon");
            primary.skillDescriptionToken = "LunarPrimary_DESCRIPTION";
            primary.skillName = "LunarPrimary_NAME";
            primary.skillNameToken = "LunarPrimary_NAME";
            primary.keywordTokens = new string[] { "KEYWORD_Primary" };
            // All four new GenericSkill components sit on the root object itself, not on a child.
            skillLocator.primary = myCharacter.AddComponent<GenericSkill>();

            //This creates a SkillFamily, these are what are actually used to change out the skills
            SkillFamily primaryFamily = ScriptableObject.CreateInstance<SkillFamily>();
            primaryFamily.variants = new SkillFamily.Variant[1];
            // An R2API reflection helper writes the private _skillFamily field. The next statement
            // then reads it back through skillFamily to fill the family's single slot, index 0.
            skillLocator.primary.SetFieldValue("_skillFamily", primaryFamily);
            skillLocator.primary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = primary,
                viewableNode = new ViewablesCatalog.Node(primary.skillNameToken, false, null)
            };

            //Add the skill's entity state to the Loader's list so it can be registered
            Loader.entityStates.Add(typeof(LunarPrimary));

            //Secondary Attack   

            SkillDef secondary = ScriptableObject.CreateInstance<SkillDef>();
            // Two charges, one consumed per use, and rechargeStock 1 per 4-second interval.
            // Spending both means waiting about 8 seconds for a full refill.
            secondary.activationState = new SerializableEntityStateType(typeof(LunarSecondary));
            secondary.activationStateMachineName = "Weapon";
            secondary.baseMaxStock = 2;
            secondary.baseRechargeInterval = 4f;
            // False means the recharge timer starts on activation, not when the state ends.
            secondary.beginSkillCooldownOnSkillEnd = false;
            secondary.canceledFromSprinting = false;
            secondary.fullRestockOnAssign = true;
            secondary.interruptPriority = InterruptPriority.PrioritySkill;
            secondary.isCombatSkill = true;
            secondary.mustKeyPress = true;
            secondary.rechargeStock = 1;
            secondary.requiredStock = 1;
            secondary.cancelSprintingOnActivation = false;
            secondary.stockToConsume = 1;
            secondary.icon = LegacyResourcesAPI.Load<Sprite>("Textures/achievementicons/texMercDontTouchGroundIcon");
            secondary.skillDescriptionToken = "LunarSecondary_DESCRIPTION";
            secondary.skillName = "LunarSecondary_NAME";
            secondary.skillNameToken = "LunarSecondary_NAME";
            secondary.keywordTokens = new string[] { "KEYWORD_Secondary", "KEYWORD_Special" };
            skillLocator.secondary = myCharacter.AddComponent<GenericSkill>();

            SkillFamily secondaryFamily = ScriptableObject.CreateInstance<SkillFamily>();
            secondaryFamily.variants = new SkillFamily.Variant[1];
            skillLocator.secondary.SetFieldValue("_skillFamily", secondaryFamily);
            skillLocator.secondary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = secondary,
                viewableNode = new ViewablesCatalog.Node(secondary.skillNameToken, false, null)
            };

            Loader.entityStates.Add(typeof(LunarSecondary));

            //Utility Skill

            SkillDef utility = ScriptableObject.CreateInstance<SkillDef>();
            // Like the others, this runs on the Weapon machine, so it competes with the primary
            // for that machine. Its PrioritySkill interrupt level lets it cut the primary off.
            utility.activationState = new SerializableEntityStateType(typeof(LunarUtility));
            utility.activationStateMachineName = "Weapon";
            utility.baseMaxStock = 1;
            utility.baseRechargeInterval = 6f;
            utility.beginSkillCooldownOnSkillEnd = false;
            utility.canceledFromSprinting = false;
            utility.fullRestockOnAssign = true;
            utility.interruptPriority = InterruptPriority.PrioritySkill;
            // Marked as a non-combat skill, unlike the other three.
            utility.isCombatSkill = false;
            utility.mustKeyPress = true;
            utility.rechargeStock = 1;
            utility.requiredStock = 1;
            // Using it stops sprinting, while the secondary does not.
            utility.cancelSprintingOnActivation = true;
            utility.stockToConsume = 1;
            utility.icon = LegacyResourcesAPI.Load<Sprite>("Textures/achievementicons/texNeverBackDownIcon");
            utility.skillDescriptionToken = "LunarUtility_DESCRIPTION";
            utility.skillName = "LunarUtility_NAME";
            utility.skillNameToken = "LunarUtility_NAME";
            utility.keywordTokens = new string[] { "KEYWORD_Utility", "KEYWORD_Special" };
            skillLocator.utility = myCharacter.AddComponent<GenericSkill>();

            SkillFamily utilityFamily = ScriptableObject.CreateInstance<SkillFamily>();
            utilityFamily.variants = new SkillFamily.Variant[1];
            skillLocator.utility.SetFieldValue("_skillFamily", utilityFamily);
            skillLocator.utility.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = utility,
                viewableNode = new ViewablesCatalog.Node(utility.skillNameToken, false, null)
            };

            Loader.entityStates.Add(typeof(LunarUtility));

            //Special Skill

            SkillDef special = ScriptableObject.CreateInstance<SkillDef>();
            special.activationState = new SerializableEntityStateType(typeof(LunarSpecial));
            special.activationStateMachineName = "Weapon";
            special.baseMaxStock = 1;
            special.baseRechargeInterval = 10f;
            // Here the 10-second cooldown only starts once the LunarSpecial state ends, so a long
            // state delays the next use.
            special.beginSkillCooldownOnSkillEnd = true;
            special.canceledFromSprinting = false;
            special.fullRestockOnAssign = true;
            special.interruptPriority = InterruptPriority.PrioritySkill;
            special.isCombatSkill = true;
            special.mustKeyPress = true;
            special.rechargeStock = 1;
            special.requiredStock = 1;
            special.cancelSprintingOnActivation = true;
            special.stockToConsume = 1;
            special.icon = LegacyResourcesAPI.Load<Sprite>("Textures/achievementicons/texCompleteMainEndingHardIcon");
            special.skillDescriptionToken = "LunarSpecial_DESCRIPTION";
            special.skillName = "LunarSpecial_NAME";
            special.skillNameToken = "LunarSpecial_NAME";
            special.keywordTokens = new string[] { "KEYWORD_Special" };
            skillLocator.special = myCharacter.AddComponent<GenericSkill>();

            SkillFamily specialFamily = ScriptableObject.CreateInstance<SkillFamily>();
            specialFamily.variants = new SkillFamily.Variant[1];
            skillLocator.special.SetFieldValue("_skillFamily", specialFamily);
            skillLocator.special.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = special,
                viewableNode = new ViewablesCatalog.Node(special.skillNameToken, false, null)
            };

            Loader.entityStates.Add(typeof(LunarSpecial));

            // Each def and family has to be on Loader's lists as well; having the GenericSkill
            // hold them is not enough.
            Loader.skillDefs.Add(primary);
            Loader.skillDefs.Add(secondary);
            Loader.skillDefs.Add(utility);
            Loader.skillDefs.Add(special);

            Loader.skillFamilies.Add(primaryFamily);
            Loader.skillFamilies.Add(secondaryFamily);
            Loader.skillFamilies.Add(utilityFamily);
            Loader.skillFamilies.Add(specialFamily);

            // The passive is only text and an icon on the locator. Nothing here attaches behaviour
            // to it.
            skillLocator.passiveSkill.enabled = true;
            skillLocator.passiveSkill.skillNameToken = "LunarPassive_NAME";
            skillLocator.passiveSkill.skillDescriptionToken = "LunarPassive_DESCRIPTION";
            // Borrows the icon of the second variant in the TreeBot body's utility family. That
            // body must carry at least two variants there, or the index throws.
            skillLocator.passiveSkill.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/TreeBotBody").GetComponentInChildren<SkillLocator>().utility.skillFamily.variants[1].skillDef.icon;
        }

        /// <summary>
        /// Builds the AI master for the doppelganger. It reads myCharacter, so it only works after
        /// LunarExploderSurvivor.
        /// </summary>
        internal static void CreateMaster()
        {
            // The true argument asks PrefabAPI to register the clone for networking.
            doppelganger = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("prefabs/charactermasters/commandomonstermaster"), "LunarExploderSurvivorMaster", true);

            // Pointing the cloned master at this body makes it spawn and drive the new survivor
            // instead of the Commando body.
            doppelganger.GetComponent<CharacterMaster>().bodyPrefab = myCharacter;

            Loader.masterPrefabs.Add(doppelganger);
        }

        /// <summary>
        /// Registers the display strings for every token used by the defs above. The long
        /// description is built piece by piece, with per-skill detail added only when a given
        /// plugin is loaded.
        /// </summary>
        internal static void TokenSetup()
        {
            //we are just doing the minimum in the setup, with basic descriptions and names for things
            LanguageAPI.Add("LunarExploder_Survivor", "Lunar Exploder");

            // Environment.NewLine separates sections. The <style=...> tags are rich-text style
            // names, not plain text.
            string desc = "The Lunar Exploder does, what an Exploder does and explodes." + Environment.NewLine + Environment.NewLine;
            desc += "Each explosion drops a puddle of Lunar goo in the size of the explosion. The lunar goo cripples enemies and deals 10 x 50% damage in 2,5s. If his damage falls below 25% he explodes in a 100m radius and cripples enemies for 10s. Every hit enemy leaves behind a puddle of lunar goo. " + Environment.NewLine + Environment.NewLine + Environment.NewLine;

            //Check for other mods
            IsScrollableLobbyUILoaded = BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey("com.KingEnderBrine.ScrollableLobbyUI");

            // The flag above is set when the chainloader's PluginInfos contains the scrollable
            // lobby plugin's key. When it is absent, the per-skill sections are skipped and the
            // description ends after the general paragraph and its trailing blank lines.
            if (IsScrollableLobbyUILoaded)
            {
                desc += "<style=cIsUtility>Primary</style>" + Environment.NewLine;
                desc += "<style=cIsHealth>Exploding Orbs:</style> (0,5s base duration)" + Environment.NewLine;
                desc += "Shoot Exploding Orbs that deal <style=cIsDamage>200% damage</style>." + Environment.NewLine;
                desc += "- The orbs explode in a 7,5m radius" + Environment.NewLine + Environment.NewLine + Environment.NewLine;


                desc += "<style=cIsUtility>Secondary</style>" + Environment.NewLine;
                desc += "<style=cIsHealth>Explode upwards:</style> (... - 4s cooldown)" + Environment.NewLine;
                desc += "Explode dealing <style=cIsDamage>500% </style> and push yourself upwards (stuns enemies)." + Environment.NewLine;
                desc += "- Explosion is located at your feet with a 10m radius and leaves behind a puddle of lunar goo." + Environment.NewLine;
                desc += "- The explosion pushes you up a little bit" + Environment.NewLine + Environment.NewLine + Environment.NewLine;

                desc += "<style=cIsUtility>Utility</style>" + Environment.NewLine;
                desc += "<style=cIsHealth>Explode forward</style> (... - 6s cooldown)" + Environment.NewLine;
                desc += "Teleport to the desired position and explode dealing <style=cIsDamage>750% damage</style>. The explosion pulls nearby enemies towards you and gives you an armor boost for each enemy hit." + Environment.NewLine;
                desc += "- Has 50m range and explodes in a 10m radius. Explosion nullifies enemies for 3s and leaves behind a puddle of lunar goo" + Environment.NewLine;
                desc += "- Each armor boost stack gives you +15 armor" + Environment.NewLine + Environment.NewLine + Environment.NewLine;

                desc += "<style=cIsUtility>Special</style>" + Environment.NewLine;
                desc += "<style=cIsHealth>Explode:</style> (... - 10s cooldown)" + Environment.NewLine;
                desc += "Let all enemies inside a 25m radius explode dealing <style=cIsDamage>1500% damage</style>." + Environment.NewLine;
                desc += "- Instantly detonates and leaves behind a puddle of lunar goo" + Environment.NewLine;
            }

            // This key matches descriptionToken on the SurvivorDef.
            LanguageAPI.Add("Lunar_Description", desc);
            // These keys are listed in the keywordTokens arrays. KEYWORD_Special appears on the
            // secondary, utility and special defs, so its text shows for all three.
            LanguageAPI.Add("KEYWORD_Primary", "The Orbs eplxode in a 7,5m radius.");
            LanguageAPI.Add("KEYWORD_Secondary", "Explosion (Stuns) is located at your feet with a 10m radius and leaves behind a puddle of lunar goo.");
            LanguageAPI.Add("KEYWORD_Utility", "Has 50m range and explodes in a 10m radius. Explosion nullifies enemies for 3s and leaves behind a puddle of lunar goo.");
            LanguageAPI.Add("KEYWORD_Special", "The lunar goo cripples enemies and deals <style=cIsDamage>10 x 50% damage</style> in 2,5s.");

            // These names match the passive tokens set at the end of LunarSkillSetup.
            LanguageAPI.Add("LunarPassive_NAME", "Exploding resistance");
            LanguageAPI.Add("LunarPassive_DESCRIPTION", "Lunar Exploder gets no fall damage. If his damage falls below 25% he explodes in a 100m radius and cripples enemies for 10s. Every hit enemy leaves behind a puddle of lunar goo.");

            // Each NAME and DESCRIPTION pair matches the skillNameToken and skillDescriptionToken
            // of one SkillDef.
            LanguageAPI.Add("LunarPrimary_NAME", "Exploding Orbs");
            LanguageAPI.Add("LunarPrimary_DESCRIPTION", "Shoot Exploding Orbs that deal <style=cIsDamage>200% damage</style>.");

            LanguageAPI.Add("LunarSecondary_NAME", "Explode upwards");
            LanguageAPI.Add("LunarSecondary_DESCRIPTION", "Explode dealing <style=cIsDamage>500% damage</style> and push yourself upwards.");

            LanguageAPI.Add("LunarUtility_NAME", "Explode forward");
            LanguageAPI.Add("LunarUtility_DESCRIPTION", "Teleport yourself to the desired position and explode dealing <style=cIsDamage>750% damage</style>. The explosion pulls nearby enemies towards you and gives you an armor boost for each enemy hit.");

            LanguageAPI.Add("LunarSpecial_NAME", "Explode");
            LanguageAPI.Add("LunarSpecial_DESCRIPTION", "Let all enemies inside a 25m radius explode dealing <style=cIsDamage>1500% damage</style>. Leave behind a puddle of lunar goo.");
        }
    }
}
