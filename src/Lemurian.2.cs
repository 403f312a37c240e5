/*
 * Builds and registers a playable Lemurian survivor for Risk of Rain 2 by cloning the game's
 * Lemurian body prefab and reshaping it. LemurianSetup is the single entry point and fixes the
 * order: language tokens first, then the body and display prefabs, then the four skill slots and
 * the passive, then an AI master using that body, then skins and optional BetterUI data. Every
 * later step reads the shared static myCharacter, so LemurianSurvivor must run before them, and
 * config entries are read during setup, so they must already be bound. Prefabs, skill defs and
 * state types are added to Loader's lists, while language tokens go straight to LanguageAPI.
 */
using BepInEx;
using BepInEx.Configuration;
using EntityStates;
using KinematicCharacterController;
using Lemurian.Modules;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using System;
using System.Collections;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Networking;

namespace Lemurian
{
    /// <summary>
    /// Static holder for the survivor's prefabs, config entries and setup steps; the static fields
    /// keep what LemurianSetup puts in them for as long as the class is loaded.
    /// </summary>
    public class Lemurian
    {
        /// <summary>
        /// The cloned body prefab. Every setup method after LemurianSurvivor fetches components
        /// such as SkillLocator and CharacterBody from it, so it is null until that method has run.
        /// </summary>
        public static GameObject myCharacter;
        /// <summary>
        /// Character-select display model, cloned from the body's model base rather than from the
        /// whole body.
        /// </summary>
        public static GameObject characterDisplay;
        //Master
        public static GameObject doppelganger;
        //Config variables
        public static ConfigEntry<float> baseHealth;
        /// <summary>
        /// This and the other stat entries are read once in LemurianSurvivor and their Value copied
        /// into CharacterBody fields, so editing an entry later leaves the already built prefab
        /// unchanged.
        /// </summary>
        public static ConfigEntry<float> healthGrowth;
        public static ConfigEntry<float> baseArmor;
        public static ConfigEntry<float> baseDamage;
        public static ConfigEntry<float> damageGrowth;
        public static ConfigEntry<float> baseRegen;
        public static ConfigEntry<float> regenGrowth;
        /// <summary>
        /// In this file its value only appears in the description text that TokenSetup builds, as
        /// the bonus seconds per level.
        /// </summary>
        public static ConfigEntry<float> FireBuffDurationBonus; 
        /// <summary>
        /// Copied to baseJumpPower; there is no matching per-level entry for jump power.
        /// </summary>
        public static ConfigEntry<float> baseJumpPower;

        /// <summary>
        /// Created in LemurianSurvivor and assigned to the body's CameraTargetParams.
        /// </summary>
        public static CharacterCameraParams LemCam;

        /// <summary>
        /// Primary color of the SurvivorDef, given as normalized RGB floats.
        /// </summary>
        private static readonly Color CHAR_COLOR = new Color(0.78431374f, 0.29411766f, 0.05882353f);

        public static float lastSwitchLoopCount = 0f;
        
        /// <summary>
        /// Stored as a plain string; TokenSetup inserts its Value verbatim into the description, so
        /// the text shows whatever the config holds.
        /// </summary>
        public static ConfigEntry<string> switchKey;
        public static float BurnMultiplier = 0f;

        //Skills
        //Projectiles
        public static GameObject PrimProjectile;
        public static GameObject SecProjectile1;
        public static GameObject SecProjectile2;
        public static GameObject UtilProjectile;
        public static GameObject UtilFlameDot;
        public static GameObject UtilProjectile2;
        public static GameObject SecProjectile3;
        /// <summary>
        /// Assigned the same object as myCharacter in LemurianSurvivor, so both fields reference
        /// one prefab, not two copies.
        /// </summary>
        public static GameObject LemurianPrefab;

        //Skin
        public static string Skin2;
        /// <summary>
        /// Entry point whose order matters: TokenSetup reads FireBuffDurationBonus and switchKey,
        /// LemurianSurvivor creates the myCharacter that SkillSetup and CreateMaster read, and
        /// skins are registered only once body and display exist. A second call would clone another
        /// body and add everything to Loader's lists again.
        /// </summary>
        internal static void LemurianSetup()
        {
            TokenSetup();

            LemurianSurvivor();
            SkillSetup();

            CreateMaster();

            LemurianSkins.RegisterSkins();

            // Looks up the plugin GUID in the BepInEx chainloader's table of loaded plugins and
            // keeps the result in the public IsBUDefined.
            IsBUDefined = BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey("com.xoxfaby.BetterUI");
            if (IsBUDefined)
            {
                // Reached only when the plugin is present, so BetterUI's catalog types are touched
                // only in that case.
                BetterSetter();
            }
        }

        /// <summary>
        /// Turns a clone of the game's LemurianBody into a player body: a smaller model, a wider
        /// collision capsule, its own camera, stats from config, several values borrowed from other
        /// survivors' bodies, a custom main state, and a SurvivorDef that pairs the body with its
        /// display.
        /// </summary>
        internal static void LemurianSurvivor()
        {
            // The clone is a separate prefab named Lemurian_Survivor, so the changes below do not
            // touch the LemurianBody prefab it was copied from.
            myCharacter = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LemurianBody"), "Lemurian_Survivor");

            // Shrinks the visual model to 80% on every axis; the collision capsule is resized
            // separately further down.
            myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.localScale = Vector3.one * 0.8f;

            // Adding a zero vector changes nothing, so this moves the model base by exactly the
            // body's forward vector, one unit long, and Translate applies it in the model base's
            // local space.
            myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.Translate(new Vector3(0f, 0f, 0f) + myCharacter.transform.forward);

            // Shifts the aim origin 0.15 up and 0.8 forward in its own local space, so aim rays
            // and shots start ahead of its former point.
            myCharacter.GetComponent<CharacterBody>().aimOriginTransform.Translate(new Vector3(0f, 0.15f, 0.8f));

            // Hits can no longer put this body into the hurt-stun state through SetStateOnHurt.
            myCharacter.GetComponent<SetStateOnHurt>().canBeHitStunned = false;

            myCharacter.tag = "Player"; //Prefab is missing the player tag
            // Clones only the model base, not the body, as the lobby display; the final true asks
            // PrefabAPI to register the clone for networking.
            characterDisplay = PrefabAPI.InstantiateClone(myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "LemurianDisplay", true);
            characterDisplay.transform.localScale = Vector3.one * 0.8f;
            characterDisplay.AddComponent<NetworkIdentity>();

            // A new CameraTargetParams asset is created rather than editing the one the clone
            // still references from the vanilla prefab, since Instantiate does not copy
            // ScriptableObjects. Pitch is limited to 50 degrees up or down and the ideal camera
            // sits 2 units up and 9 behind.
            LemCam = ScriptableObject.CreateInstance<CharacterCameraParams>();
            LemCam.name = "LemCam";
            LemCam.data.minPitch = -50;
            LemCam.data.maxPitch = 50;
            LemCam.data.wallCushion = 0.1f;
            LemCam.data.pivotVerticalOffset = 0;
            LemCam.data.idealLocalCameraPos = new Vector3(0f, 2f, -9f);

            myCharacter.GetComponent<CameraTargetParams>().cameraParams = LemCam;

            // Each KinematicCharacterMotor in the hierarchy gets a capsule 1.5 times wider and
            // 1.05 times taller with zero vertical offset; for example radius 1 and height 2
            // become 1.5 and 2.1.
            foreach (KinematicCharacterMotor kinematicCharacterMotor in myCharacter.GetComponentsInChildren<KinematicCharacterMotor>())
            {
                kinematicCharacterMotor.SetCapsuleDimensions(kinematicCharacterMotor.Capsule.radius*1.5f, kinematicCharacterMotor.Capsule.height * 1.05f, 0f);
            }

            CharacterBody characterBody = myCharacter.GetComponent<CharacterBody>();
            // Starts crosshair spread at zero before the Commando bloom curve and decay time
            // copied below take over.
            characterBody.SetSpreadBloom(0f, false);
            characterBody.spreadBloomCurve = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<CharacterBody>().spreadBloomCurve;
            characterBody.spreadBloomDecayTime = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<CharacterBody>().spreadBloomDecayTime;

            // baseNameToken must match the key TokenSetup registers, Lemurian_Survivor; the
            // subtitle string has no LanguageAPI entry in this file.
            characterBody.name = "Lemurian_Survivor";
            characterBody.baseNameToken = "Lemurian_Survivor";
            characterBody.subtitleNameToken = "Master of Fire";
            // Plain assignment replaces whatever flags the cloned body had, leaving
            // ImmuneToExecutes as the only one.
            characterBody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            // Health, regen, damage, armor and jump come from config. The game adds the level
            // value once per level above 1, so for example base 110 with growth 33 gives 110 + 33
            // × 2 = 176 health at level 3.
            characterBody.baseMaxHealth = baseHealth.Value;
            characterBody.levelMaxHealth = healthGrowth.Value;
            characterBody.baseRegen = baseRegen.Value;
            characterBody.levelRegen = regenGrowth.Value;
            characterBody.baseDamage = baseDamage.Value;
            characterBody.levelDamage = damageGrowth.Value;
            characterBody.baseArmor = baseArmor.Value;
            characterBody.baseJumpPower = baseJumpPower.Value;

            // Fixed values not exposed in config: 1% base crit chance, acceleration 80 and move
            // speed 7.
            characterBody.baseCrit = 1;
            characterBody.baseAcceleration = 80;
            characterBody.baseMoveSpeed = 7;
            characterBody.autoCalculateLevelStats = true;
            // Crosshair and drop pod are copied from the Croco body; the crosshair is written to
            // the backing field _defaultCrosshairPrefab rather than through a property.
            characterBody._defaultCrosshairPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().defaultCrosshairPrefab;
            characterBody.preferredPodPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;

            // Per-level speed growth and sprint multiplier are copied from the Loader body.
            characterBody.levelMoveSpeed = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;
            characterBody.sprintingSpeedMultiplier = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().sprintingSpeedMultiplier;

            // A larger motor mass lets applied forces move the body less, since the motor divides
            // force by mass.
            characterBody.GetComponent<CharacterMotor>().mass = 175f;

            // GetComponent returns the first EntityStateMachine on the root object; mainStateType
            // is the state that machine returns to when no other state is set, here LemurianMain.
            EntityStateMachine stateMachine = myCharacter.GetComponent<CharacterBody>().GetComponent<EntityStateMachine>();
            stateMachine.mainStateType = new SerializableEntityStateType(typeof(LemurianMain));

            // Body and lobby display both get the horn component, so the horns appear in play and
            // on the character-select model.
            myCharacter.AddComponent<ApplyHorns>();
            characterDisplay.AddComponent<ApplyHorns>();

            LemurianPrefab = myCharacter;

            //SurvivorDef
            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            // The description and outro tokens must match keys registered in TokenSetup,
            // Lemurian_Description and LEMURIAN_ENDING.
            survivorDef.cachedName = "Lemurian_Survivor";
            survivorDef.descriptionToken = "Lemurian_Description";
            survivorDef.primaryColor = CHAR_COLOR;
            survivorDef.bodyPrefab = LemurianPrefab;
            survivorDef.displayPrefab = characterDisplay;
            survivorDef.outroFlavorToken = "LEMURIAN_ENDING";
            // Position in the character-select list; lower values sort earlier.
            survivorDef.desiredSortPosition = 14;

            // The main state type goes into Loader's list together with the survivor def and body
            // prefab below.
            Loader.entityStates.Add(typeof(LemurianMain));

            Loader.survivorDefs.Add(survivorDef);
            Loader.bodyPrefabs.Add(myCharacter);
        }

        #region Skills
        /// <summary>
        /// Replaces the body's vanilla skills: it strips the cloned GenericSkill components, then
        /// builds primary, secondary, utility and special families of two or three variants each,
        /// plus the passive text.
        /// </summary>
        internal static void SkillSetup()
        {
            // DestroyImmediate removes the components at once, so that after the
            // AddComponent<GenericSkill> calls in the methods below only the new skills remain on
            // the prefab; a deferred Destroy would still leave the old ones in place while those
            // calls run.
            foreach (GenericSkill genericSkill in myCharacter.GetComponentsInChildren<GenericSkill>())
            {
                UnityEngine.Object.DestroyImmediate(genericSkill);
            }

            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();
            // Each call adds its GenericSkill in turn, so the new skill components are added in
            // the order primary, secondary, utility, special.
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
            PassiveSetup();
        }

        /// <summary>
        /// Builds the primary family: Primary1 fills slot 0 of a one-element variant array, and the
        /// other two variants are appended by growing that array one element at a time.
        /// </summary>
        internal static void PrimarySetup()
        {
            SkillLocator skill = myCharacter.GetComponent<SkillLocator>();

            //Primary and Passive
            #region Primary1
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            // Every skill here runs on the state machine named Weapon, so a newly activated skill
            // and a running one compete through interruptPriority on that machine.
            skillDef.activationState = new SerializableEntityStateType(typeof(Primary1));
            skillDef.activationStateMachineName = "Weapon";
            // With zero max stock and zero required stock, activation never waits on charges, and
            // because mustKeyPress is false, holding the button keeps firing.
            skillDef.baseMaxStock = 0;
            skillDef.baseRechargeInterval = 0f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            // Any priority lets any other skill on the Weapon machine cut this attack short.
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 0;
            skillDef.stockToConsume = 0;
            // Borrows the icon of the Mage body's first primary variant.
            skillDef.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/MageBody").GetComponentInChildren<SkillLocator>().primary.skillFamily.variants[0].skillDef.icon;
            skillDef.skillDescriptionToken = "Primary1_DESCRIPTION";
            skillDef.skillName = "Primary1_NAME";
            skillDef.skillNameToken = "Primary1_NAME";
            // Keyword tokens add tooltip entries; each key here must match one registered in
            // TokenSetup.
            skillDef.keywordTokens = new[] { "IgniteKeyword" };

            // The family is attached through the private _skillFamily field by reflection with
            // R2API's SetFieldValue, as the freshly added GenericSkill has none.
            skill.primary = myCharacter.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            skill.primary.SetFieldValue("_skillFamily", skillFamily);
            // Read back through the property, this is the same object as skillFamily, so either
            // reference can be used for the appends below.
            SkillFamily newSkillFamily = skill.primary.skillFamily;

            // The viewable node is named after the skill's name token; false marks it as not a
            // folder and null gives it no parent node.
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            #endregion Primary1

            #region Primary 2 (Roar)
            SkillDef skillDef2 = ScriptableObject.CreateInstance<SkillDef>();
            skillDef2.activationState = new SerializableEntityStateType(typeof(Primary2));
            skillDef2.activationStateMachineName = "Weapon";
            skillDef2.baseMaxStock = 0;
            skillDef2.baseRechargeInterval = 0f;
            skillDef2.beginSkillCooldownOnSkillEnd = true;
            skillDef2.canceledFromSprinting = false;
            skillDef2.fullRestockOnAssign = true;
            skillDef2.interruptPriority = InterruptPriority.Any;
            skillDef2.isCombatSkill = true;
            skillDef2.mustKeyPress = false;
            // Unlike Primary1, starting this attack does not stop sprinting, and since
            // canceledFromSprinting is false, sprinting does not end it either.
            skillDef2.cancelSprintingOnActivation = false;
            skillDef2.rechargeStock = 1;
            skillDef2.requiredStock = 0;
            skillDef2.stockToConsume = 1;
            skillDef2.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponentInChildren<SkillLocator>().special.skillFamily.variants[0].skillDef.icon;
            skillDef2.skillDescriptionToken = "Primary2_DESCRIPTION";
            skillDef2.skillName = "Primary2_NAME";
            skillDef2.skillNameToken = "Primary2_NAME";
            skillDef2.keywordTokens = new[] { "IgniteKeyword", "Prim2Keyword" };

            // Array.Resize builds a new array one longer and stores it back into the family's
            // variants field through ref; for example length 1 becomes 2 and index 1 receives this
            // variant. Appending in this order sets the order the variants are listed in.
            Array.Resize(ref newSkillFamily.variants, newSkillFamily.variants.Length + 1);
            newSkillFamily.variants[newSkillFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = skillDef2,
                viewableNode = new ViewablesCatalog.Node(skillDef2.skillNameToken, false, null)
            };
            #endregion Primary 2

            #region Primary 3 (Laser)
            SkillDef skillDef3 = ScriptableObject.CreateInstance<SkillDef>();
            skillDef3.activationState = new SerializableEntityStateType(typeof(Primary3));
            skillDef3.activationStateMachineName = "Weapon";
            skillDef3.baseMaxStock = 0;
            skillDef3.baseRechargeInterval = 0f;
            skillDef3.beginSkillCooldownOnSkillEnd = true;
            // The laser is the only primary that sprinting ends.
            skillDef3.canceledFromSprinting = true;
            skillDef3.fullRestockOnAssign = true;
            skillDef3.interruptPriority = InterruptPriority.Any;
            skillDef3.isCombatSkill = true;
            skillDef3.mustKeyPress = false;
            skillDef3.cancelSprintingOnActivation = true;
            skillDef3.rechargeStock = 1;
            skillDef3.requiredStock = 0;
            skillDef3.stockToConsume = 1;
            skillDef3.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<SkillLocator>().secondary.skillFamily.variants[0].skillDef.icon;
            skillDef3.skillDescriptionToken = "Primary3_DESCRIPTION";
            skillDef3.skillName = "Primary3_NAME";
            skillDef3.skillNameToken = "Primary3_NAME";
            skillDef3.keywordTokens = new[] { "Prim3Keyword" };

            Array.Resize(ref newSkillFamily.variants, newSkillFamily.variants.Length + 1);
            newSkillFamily.variants[newSkillFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = skillDef3,
                viewableNode = new ViewablesCatalog.Node(skillDef3.skillNameToken, false, null)
            };
            #endregion Primary 3

            // Each activation state type and each SkillDef built above is added to Loader's lists,
            // three per list for the three variants.
            Loader.entityStates.Add(typeof(Primary1));
            Loader.entityStates.Add(typeof(Primary2));
            Loader.entityStates.Add(typeof(Primary3));

            Loader.skillDefs.Add(skillDef);
            Loader.skillDefs.Add(skillDef2);
            Loader.skillDefs.Add(skillDef3);
        }

        /// <summary>
        /// Builds the secondary family the same way; all three variants hold charges, so unlike the
        /// primaries they need a stock before they can fire.
        /// </summary>
        internal static void SecondarySetup()
        {
            SkillLocator skill = myCharacter.GetComponent<SkillLocator>();

            #region Secondary1
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(Secondary1));
            skillDef.activationStateMachineName = "Weapon";
            // One charge, refilled every 5 s; because beginSkillCooldownOnSkillEnd is false the
            // recharge starts when the skill fires rather than when its state ends.
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 5;
            skillDef.beginSkillCooldownOnSkillEnd = false;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            // Raised from the primaries' Any to Skill, so a primary cannot cut this state short.
            skillDef.interruptPriority = InterruptPriority.Skill;
            skillDef.isCombatSkill = true;
            // Each use needs a fresh key press; holding the button does not repeat it.
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<SkillLocator>().primary.skillFamily.variants[0].skillDef.icon;
            skillDef.skillDescriptionToken = "Secondary1_DESCRIPTION";
            skillDef.skillName = "Secondary1_NAME";
            skillDef.skillNameToken = "Secondary1_NAME";
            skillDef.keywordTokens = new[] { "IgniteKeyword", "Sec1Keyword" };

            skill.secondary = myCharacter.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            skill.secondary.SetFieldValue("_skillFamily", skillFamily);

            SkillFamily newSkillFamily = skill.secondary.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            #endregion Secondary1

            #region Secondary2
            SkillDef skillDef2 = ScriptableObject.CreateInstance<SkillDef>();
            skillDef2.activationState = new SerializableEntityStateType(typeof(Secondary2));
            skillDef2.activationStateMachineName = "Weapon";
            skillDef2.baseMaxStock = 1;
            skillDef2.baseRechargeInterval = 5;
            skillDef2.beginSkillCooldownOnSkillEnd = false;
            skillDef2.canceledFromSprinting = false;
            skillDef2.fullRestockOnAssign = true;
            skillDef2.interruptPriority = InterruptPriority.Skill;
            skillDef2.isCombatSkill = true;
            skillDef2.mustKeyPress = true;
            skillDef2.cancelSprintingOnActivation = true;
            skillDef2.rechargeStock = 1;
            skillDef2.requiredStock = 1;
            skillDef2.stockToConsume = 1;
            skillDef2.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CaptainBody").GetComponentInChildren<SkillLocator>().primary.skillFamily.variants[0].skillDef.icon;
            skillDef2.skillDescriptionToken = "Secondary2_DESCRIPTION";
            skillDef2.skillName = "Secondary2_NAME";
            skillDef2.skillNameToken = "Secondary2_NAME";
            skillDef2.keywordTokens = new[] { "IgniteKeyword", "Sec2Keyword" };

            Array.Resize(ref newSkillFamily.variants, newSkillFamily.variants.Length + 1);
            newSkillFamily.variants[newSkillFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = skillDef2,
                viewableNode = new ViewablesCatalog.Node(skillDef2.skillNameToken, false, null)
            };
            #endregion Secondary2

            #region Secondary3
            SkillDef skillDef3 = ScriptableObject.CreateInstance<SkillDef>();
            skillDef3.activationState = new SerializableEntityStateType(typeof(Secondary3));
            skillDef3.activationStateMachineName = "Weapon";
            // Two charges, one refilled every 3 s. With beginSkillCooldownOnSkillEnd true the
            // timer starts only after the state ends, so if the state lasts 0.5 s, a charge
            // returns 3.5 s after the press.
            skillDef3.baseMaxStock = 2;
            skillDef3.baseRechargeInterval = 3;
            skillDef3.beginSkillCooldownOnSkillEnd = true;
            skillDef3.canceledFromSprinting = false;
            skillDef3.fullRestockOnAssign = true;
            skillDef3.interruptPriority = InterruptPriority.Skill;
            skillDef3.isCombatSkill = true;
            skillDef3.mustKeyPress = true;
            skillDef3.cancelSprintingOnActivation = true;
            skillDef3.rechargeStock = 1;
            skillDef3.requiredStock = 1;
            skillDef3.stockToConsume = 1;
            skillDef3.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<SkillLocator>().special.skillFamily.variants[0].skillDef.icon;
            skillDef3.skillDescriptionToken = "Secondary3_DESCRIPTION";
            skillDef3.skillName = "Secondary3_NAME";
            skillDef3.skillNameToken = "Secondary3_NAME";
            skillDef3.keywordTokens = new[] { "IgniteKeyword", "Sec3Keyword", "Sec3Keyword2" };

            Array.Resize(ref newSkillFamily.variants, newSkillFamily.variants.Length + 1);
            newSkillFamily.variants[newSkillFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = skillDef3,
                viewableNode = new ViewablesCatalog.Node(skillDef3.skillNameToken, false, null)
            };
            #endregion Secondary3

            Loader.entityStates.Add(typeof(Secondary1));
            Loader.entityStates.Add(typeof(Secondary2));
            Loader.entityStates.Add(typeof(Secondary3));

            Loader.skillDefs.Add(skillDef);
            Loader.skillDefs.Add(skillDef2);
            Loader.skillDefs.Add(skillDef3);
        }

        /// <summary>
        /// Builds the utility family with two variants, again on the Weapon state machine.
        /// </summary>
        internal static void UtilitySetup()
        {
            SkillLocator skill = myCharacter.GetComponent<SkillLocator>();

            //Utility
            #region Utility1
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(Utility1));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 5;
            skillDef.beginSkillCooldownOnSkillEnd = false;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Skill;
            // Not a combat skill, the same as Special2 and unlike the other skills here, so
            // activating it does not count as combat for the body.
            skillDef.isCombatSkill = false;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            // Takes its icon from index 1, the second variant of the Croco utility family, not the
            // first.
            skillDef.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponentInChildren<SkillLocator>().utility.skillFamily.variants[1].skillDef.icon;
            skillDef.skillDescriptionToken = "Util1_DESCRIPTION";
            skillDef.skillName = "Util1_NAME";
            skillDef.skillNameToken = "Util1_NAME";
            skillDef.keywordTokens = new[] { "IgniteKeyword", "Util1Keyword" };

            skill.utility = myCharacter.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            skill.utility.SetFieldValue("_skillFamily", skillFamily);

            SkillFamily newSkillFamily = skill.utility.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            #endregion Utility1

            #region Utility2
            SkillDef skillDef2 = ScriptableObject.CreateInstance<SkillDef>();
            skillDef2.activationState = new SerializableEntityStateType(typeof(Utility2));
            skillDef2.activationStateMachineName = "Weapon";
            skillDef2.baseMaxStock = 1;
            // 7.5 s cooldown that starts after the state ends; for example a 2 s charge state
            // gives 9.5 s between uses.
            skillDef2.baseRechargeInterval = 7.5f;
            skillDef2.beginSkillCooldownOnSkillEnd = true;
            skillDef2.canceledFromSprinting = false;
            skillDef2.fullRestockOnAssign = true;
            skillDef2.interruptPriority = InterruptPriority.Skill;
            skillDef2.isCombatSkill = true;
            skillDef2.mustKeyPress = true;
            skillDef2.cancelSprintingOnActivation = true;
            skillDef2.rechargeStock = 1;
            skillDef2.requiredStock = 1;
            skillDef2.stockToConsume = 1;
            // Icon from index 1, the second variant of the Treebot secondary family.
            skillDef2.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/TreebotBody").GetComponentInChildren<SkillLocator>().secondary.skillFamily.variants[1].skillDef.icon;
            skillDef2.skillDescriptionToken = "Util2_DESCRIPTION";
            skillDef2.skillName = "Util2_NAME";
            skillDef2.skillNameToken = "Util2_NAME";
            skillDef2.keywordTokens = new[] { "IgniteKeyword", "Util2Keyword" };

            Array.Resize(ref newSkillFamily.variants, newSkillFamily.variants.Length + 1);
            newSkillFamily.variants[newSkillFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = skillDef2,
                viewableNode = new ViewablesCatalog.Node(skillDef2.skillNameToken, false, null)
            };
            #endregion Utility2

            Loader.entityStates.Add(typeof(Utility1));
            Loader.entityStates.Add(typeof(Utility2));

            Loader.skillDefs.Add(skillDef);
            Loader.skillDefs.Add(skillDef2);
        }

        /// <summary>
        /// Builds the special family from Special1, Special2Charge and Special3. Here the resizes
        /// go through the local skillFamily, which is the very object the GenericSkill now holds,
        /// so the outcome matches the other slots.
        /// </summary>
        internal static void SpecialSetup()
        {
            SkillLocator skill = myCharacter.GetComponent<SkillLocator>();

            //Special
            #region Special1
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(Special1));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            // 10 s recharge counted from activation, since the cooldown does not wait for the
            // state to end.
            skillDef.baseRechargeInterval = 10;
            skillDef.beginSkillCooldownOnSkillEnd = false;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Skill;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/MageBody").GetComponentInChildren<SkillLocator>().special.skillFamily.variants[0].skillDef.icon;
            skillDef.skillDescriptionToken = "Special1_DESCRIPTION";
            skillDef.skillName = "Special1_NAME";
            skillDef.skillNameToken = "Special1_NAME";
            skillDef.keywordTokens = new[] { "Special1Keyword" };

            skill.special = myCharacter.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            skill.special.SetFieldValue("_skillFamily", skillFamily);

            skill.special.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            #endregion Special1

            #region Special2
            SkillDef skillDef2 = ScriptableObject.CreateInstance<SkillDef>();
            // Activation enters the Special2Charge state type, and that same type is what gets
            // added to Loader's list below.
            skillDef2.activationState = new SerializableEntityStateType(typeof(Special2Charge));
            skillDef2.activationStateMachineName = "Weapon";
            skillDef2.baseMaxStock = 1;
            skillDef2.baseRechargeInterval = 8;
            skillDef2.beginSkillCooldownOnSkillEnd = true;
            skillDef2.canceledFromSprinting = false;
            skillDef2.fullRestockOnAssign = true;
            skillDef2.interruptPriority = InterruptPriority.Skill;
            skillDef2.isCombatSkill = false;
            // Neither a combat skill nor key-press gated: holding the button activates it whenever
            // a charge is ready, and sprinting continues on activation.
            skillDef2.mustKeyPress = false;
            skillDef2.cancelSprintingOnActivation = false;
            skillDef2.rechargeStock = 1;
            skillDef2.requiredStock = 1;
            skillDef2.stockToConsume = 1;
            skillDef2.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/HuntressBody").GetComponentInChildren<SkillLocator>().utility.skillFamily.variants[0].skillDef.icon;
            skillDef2.skillDescriptionToken = "Special2_DESCRIPTION";
            skillDef2.skillName = "Special2_NAME";
            skillDef2.skillNameToken = "Special2_NAME";
            skillDef2.keywordTokens = new[] { "Special2Keyword" };

            Array.Resize(ref skillFamily.variants, skillFamily.variants.Length + 1);
            skillFamily.variants[skillFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = skillDef2,
                viewableNode = new ViewablesCatalog.Node(skillDef2.skillNameToken, false, null)
            };
            #endregion Special2

            #region Special3
            SkillDef skillDef3 = ScriptableObject.CreateInstance<SkillDef>();
            skillDef3.activationState = new SerializableEntityStateType(typeof(Special3));
            skillDef3.activationStateMachineName = "Weapon";
            skillDef3.baseMaxStock = 1;
            // 25 s recharge that starts only after the state ends.
            skillDef3.baseRechargeInterval = 25;
            skillDef3.beginSkillCooldownOnSkillEnd = true;
            skillDef3.canceledFromSprinting = false;
            skillDef3.fullRestockOnAssign = true;
            // Pain ranks above Skill and Any, the priorities every other skill here uses, so none
            // of them can interrupt this one.
            skillDef3.interruptPriority = InterruptPriority.Pain;
            skillDef3.isCombatSkill = true;
            skillDef3.mustKeyPress = true;
            skillDef3.cancelSprintingOnActivation = true;
            skillDef3.rechargeStock = 1;
            skillDef3.requiredStock = 1;
            skillDef3.stockToConsume = 1;
            skillDef3.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponentInChildren<SkillLocator>().primary.skillFamily.variants[0].skillDef.icon;
            skillDef3.skillDescriptionToken = "Special3_DESCRIPTION";
            skillDef3.skillName = "Special3_NAME";
            skillDef3.skillNameToken = "Special3_NAME";
            skillDef3.keywordTokens = new[] { "Special3Keyword" };

            Array.Resize(ref skillFamily.variants, skillFamily.variants.Length + 1);
            skillFamily.variants[skillFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = skillDef3,
                viewableNode = new ViewablesCatalog.Node(skillDef3.skillNameToken, false, null)
            };
            #endregion Special3

            Loader.entityStates.Add(typeof(Special1));
            Loader.entityStates.Add(typeof(Special2Charge));
            Loader.entityStates.Add(typeof(Special3));

            Loader.skillDefs.Add(skillDef);
            Loader.skillDefs.Add(skillDef2);
            Loader.skillDefs.Add(skillDef3);
        }

        /// <summary>
        /// Creates an AI master for the survivor: the game's Commando monster master is cloned and
        /// registered for networking, then pointed at this body, so spawning the master produces
        /// this body. It must run after LemurianSurvivor, or bodyPrefab would be null.
        /// </summary>
        internal static void CreateMaster()
        {
            doppelganger = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("prefabs/charactermasters/commandomonstermaster"), "LemurianMonsterMaster", true);
            doppelganger.GetComponent<CharacterMaster>().bodyPrefab = myCharacter;

            Loader.masterPrefabs.Add(doppelganger);
        }

        /// <summary>
        /// Fills in the SkillLocator's passive entry with text tokens, a keyword and the Mage
        /// passive icon; it adds no GenericSkill and no behaviour.
        /// </summary>
        internal static void PassiveSetup()
        {
            SkillLocator skill = myCharacter.GetComponent<SkillLocator>();

            // The passive entry is displayed only while enabled is true.
            skill.passiveSkill.enabled = true;
            skill.passiveSkill.skillNameToken = "PASSIVE_NAME";
            skill.passiveSkill.skillDescriptionToken = "PASSIVE_DESCRIPTION";
            skill.passiveSkill.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/MageBody").GetComponentInChildren<SkillLocator>().passiveSkill.icon;
            skill.passiveSkill.keywordToken = "PassiveKeyword";
        }
        #endregion Skills

        #region ExternalMods
        /// <summary>
        /// Set at the end of LemurianSetup and false until then.
        /// </summary>
        public static bool IsBUDefined { get; private set; }
        /// <summary>
        /// Set in TokenSetup, where it decides whether the per-skill breakdown is appended to the
        /// description.
        /// </summary>
        public static bool IsScrollableLobbyUILoaded { get; private set; }
        #endregion ExternalMods

        /// <summary>
        /// Registers every language token this survivor uses through LanguageAPI. The description
        /// embeds the current values of FireBuffDurationBonus and switchKey at call time, so it
        /// must run after the config is bound, and later config changes do not update the
        /// registered text.
        /// </summary>
        internal static void TokenSetup()
        {
            LanguageAPI.Add("Lemurian_Survivor", "Lemurian");

            // descop grows by string concatenation; double line breaks separate the paragraphs.
            string descop = "The Lemurian is a hybrid that can play as melee or ranged survivor."+Environment.NewLine+Environment.NewLine;
            
            // Numbers join the text through the float's default ToString, which follows the
            // current culture; for example 0.1 reads as 0.1 or 0,1 depending on the decimal
            // separator.
            descop += "As a master of fire, the Lemurian is able to build up a <style=cIsUtility>Fire Buff</style> that increases the chance to ignite enemies on hit. Every stack increases the chance by 1%. " +
                "It also increases the Lemurians movementspeed with each stack. A <style=cIsUtility>Fire Buff</style> stack is aquired by every enemy hit, that lasts for 15 seconds and "+FireBuffDurationBonus.Value+" additional seconds for every level up. You also get 1 " +
                "base <style=cIsUtility>Fire Buff</style> stack for every character level on map start. " +
                " Some abilities also gain a damage buff in different kind of ways."+Environment.NewLine+Environment.NewLine+
                "After clearing the first loop the Lemurian is able to transform once every loop gaining a new stronger form and it's own abilities. " +
                "This form lasts for 30 seconds +1 second for every 5 character levels. You will get a Buff when you are ready to transform, which can then be done by pressing "+switchKey.Value+"."+Environment.NewLine+Environment.NewLine;

            // When the plugin with this GUID is loaded, the full per-skill breakdown is appended;
            // otherwise the description ends after the transformation paragraph.
            IsScrollableLobbyUILoaded = BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey("com.KingEnderBrine.ScrollableLobbyUI");
            if (IsScrollableLobbyUILoaded)
            {
                

                // Sections follow the slot order Primary, Secondary, Utility, Special. The figures
                // in this text are typed in, not read from the SkillDefs, so changing a cooldown
                // or stock above leaves what is shown here unchanged.
                descop += "<style=cIsUtility>Primary</style>" + Environment.NewLine;
                descop += "<style=cIsHealth>Fireball:</style> (0,45s base duration)" + Environment.NewLine;
                descop += "Shoot a fireball that deals <style=cIsDamage>175% damage</style>." + Environment.NewLine;
                descop += "- Projectile speed scales with <style=cIsUtility>Fire Buff</style> stacks (base speed = 75, every stack increases it by 1, so 75 stacks double the speed)" + Environment.NewLine + Environment.NewLine;

                descop += "<style=cIsHealth>Fire Roar:</style> (0.75s base duration)" + Environment.NewLine;
                descop += "Fire 3 explosions in front of you, dealing <style=cIsDamage>150% damage</style> each. Gain Armor boost while using." + Environment.NewLine;
                descop += "- Explosions are cast at 2,5m - 5m - 7,5m fixed distance with a 2,5m base blast radius, that increases with more <style=cIsUtility>Fire Buff</style> stacks" + Environment.NewLine;
                descop += "- Grants healing buff on third explosion, when hitting enemies" + Environment.NewLine + Environment.NewLine;

                descop += "<style=cIsHealth>Laser:</style> (5 ticks/s)" + Environment.NewLine;
                descop += "Fire a laser that deals <style=cIsDamage>60% damage</style> each tick." + Environment.NewLine;
                descop += "- Scaled to not grant a <style=cIsUtility>Fire Buff</style> stack on every hit. (base every 0,5s / attack speed)" + Environment.NewLine;
                descop += "- Has a small aim support and explodes on impact within a 3m radius." + Environment.NewLine + Environment.NewLine + Environment.NewLine;

                descop += "<style=cIsUtility>Secondary</style>" + Environment.NewLine;
                descop += "<style=cIsHealth>Fireballs:</style> (0,3s base duration - 5s cooldown)" + Environment.NewLine;
                descop += "Shoot 5 Fire Balls that deal <style=cIsDamage>300% damage</style> each." + Environment.NewLine;
                descop += "- Projectiles spread horizontally and have a 2.5m blast radius" + Environment.NewLine + Environment.NewLine;

                descop += "<style=cIsHealth>Flameburst:</style> (0,5s base duration - 5s cooldown)" + Environment.NewLine;
                descop += "Fire rapid Fire Balls that deal <style=cIsDamage>200% damage</style> each. Shoot more balls the more <style=cIsUtility>Fire Buff</style> stacks you have." + Environment.NewLine;
                descop += "- Start with 5 balls" + Environment.NewLine;
                descop += "- Add 1 ball for every 15 stacks - Maximum 10 bullets at 75 stacks" + Environment.NewLine + Environment.NewLine;

                descop += "<style=cIsHealth>Exploding Fire Ball:</style> (0,5s base duration - 3s cooldown)" + Environment.NewLine;
                descop += "Fire a fire ball that explodes on hit, dealing <style=cIsDamage>500% damage</style> within a 10m radius." + Environment.NewLine;
                descop += "- Projectile is affected by gravity" + Environment.NewLine + Environment.NewLine + Environment.NewLine;

                descop += "<style=cIsUtility>Utility</style>" + Environment.NewLine;
                descop += "<style=cIsHealth>Fiery Leap:</style> (... - 5s cooldown)" + Environment.NewLine;
                descop += "Leap to the enemy and and burn the ground on impact. The impact does <style=cIsDamage>500% damage</style> and pulls enemies into the burning zone and slows them down." + Environment.NewLine;
                descop += "- Has a 12,5m impact blast radius" + Environment.NewLine;
                descop += "- Every tick of the flame does 50% damage for 15 Ticks in 3s" + Environment.NewLine + Environment.NewLine;

                descop += "<style=cIsHealth>Detonation:</style> (... - 7,5s cooldown)" + Environment.NewLine;
                descop += "Cast an explosion that deals <style=cIsDamage>1250% damage</style> in a 1m - 12,5m radius." + Environment.NewLine;
                descop += "- 75m maximum distance" + Environment.NewLine;
                descop += "- Radius starts at 1m and grows to 12,5m in 2s. Attackspeed lowers this duration" + Environment.NewLine + Environment.NewLine + Environment.NewLine;

                descop += "<style=cIsUtility>Special</style>" + Environment.NewLine;
                descop += "<style=cIsHealth>Flamebreath:</style> (2,5s base duration - 7.5s cooldown)" + Environment.NewLine;
                descop += "Fire a flamebreath that deals <style=cIsDamage>50% damage</style> per tick for 2,5 seconds up to 35m." + Environment.NewLine;
                descop += "- You get slowed down while firing, but also gain an armor boost and more charactermass to better withstand enemy attacks" + Environment.NewLine;
                descop += "- Every <style=cIsUtility>Fire Buff</style> stack increases the tick count. Every tick increases the ignite percentage by 1%." + Environment.NewLine + Environment.NewLine;

                descop += "<style=cIsHealth>Explosion:</style> (2s base charge duration - 8s cooldown)" + Environment.NewLine;
                descop += "Explode and deal <style=cIsDamage>2500% damage</style> in a 20m radius. " + Environment.NewLine;
                descop += "- Damage and radius increase (1% damage and 0.1m radius) for every <style=cIsUtility>Fire Buff</style> stack." + Environment.NewLine;
                descop += "- You get slowed down while charging up, but also gain an armor boost and more charactermass to better withstand enemy attacks" + Environment.NewLine + Environment.NewLine;

                descop += "<style=cIsHealth>Summon:</style> (15s duration - 25s cooldown)" + Environment.NewLine;
                descop += "Summon a horde of Lemurians that help you out for 15s." + Environment.NewLine;
                descop += "- The base damage of the Lemurians is <style=cIsDamage>50%</style> of your own damage stat and increases with <style=cIsUtility>Fire Buff</style> Stacks." + Environment.NewLine;
                // The last line has no trailing newline because nothing is appended after it.
                descop += "- They are also able to crit, based on your crit percentage";
            }

            // Registered after the optional block, so the key gets whichever of the two texts was
            // built.
            LanguageAPI.Add("Lemurian_Description", descop);
            // Lore text is built separately in desc and registered under Lemurian_Lore.
            string desc = "..." + Environment.NewLine + Environment.NewLine;
            desc = desc + "I found one, this one seems perfect" + Environment.NewLine + Environment.NewLine;
            desc = desc + "..." + Environment.NewLine + Environment.NewLine + Environment.NewLine;
            desc = desc + "Perfect, no older than three years" + Environment.NewLine + Environment.NewLine;
            desc = desc + "..." + Environment.NewLine + Environment.NewLine;
            desc = desc + "This one will do perfect for our experiments." + Environment.NewLine + Environment.NewLine;
            desc = desc + "..." + Environment.NewLine + Environment.NewLine;
            desc = desc + "brzz...What was that!?" + Environment.NewLine + Environment.NewLine;
            desc = desc + "Lets leave quickly." + Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine;
            desc = desc + "And they started their experiments, brainwashing the Lemurian, forcing him to get stronger, leaving nothing of his mind behind. Only to let the Lemurian be " +
                "filled with rage, no longer knowing who really is a friend or foe." + Environment.NewLine;
            LanguageAPI.Add("Lemurian_Lore", desc);
            // Key referenced by survivorDef.outroFlavorToken.
            LanguageAPI.Add("LEMURIAN_ENDING", "..and so he left, leaving behind his raging flames.");

            // Keyword tooltips; each key matches an entry in some SkillDef's keywordTokens or in
            // the passive's keywordToken, and the keys must match exactly.
            LanguageAPI.Add("IgniteKeyword", "Gain 1 Fire Buff stack for every enemy hit. <style=cIsUtility>Fire Buff stacks</style> increase your ignite chance. (1 Stack = +1%)");
            LanguageAPI.Add("Prim2Keyword", "Hitting an enemy with the 3rd blast grants a small health regeneration buff.");
            LanguageAPI.Add("Prim3Keyword", "Every half second you gain a <style=cIsUtility>Fire Buff stack</style> when hitting an enemy. Intervall gets shortened by attack speed.");
            LanguageAPI.Add("Sec1Keyword", "Has horizontal spread.");
            LanguageAPI.Add("Sec2Keyword", "Shoot more balls the more <style=cIsUtility>Fire Buff stacks</style> you have. (15 stacks = +1 ball, up to max 10 balls.");
            LanguageAPI.Add("Sec3Keyword", "Explodes with a 10m radius.");
            LanguageAPI.Add("Sec3Keyword2", "Holds two base charges.");
            LanguageAPI.Add("Util1Keyword", "Every tick does 50% damage for 15 ticks in 3s.");
            LanguageAPI.Add("Util2Keyword", "Takes 2s to charge which gets reduced by attackspeed.");
            LanguageAPI.Add("Special1Keyword", "Base tick count (50 ticks) increases by +1 tick for every 2 <style=cIsUtility>Fire Buff stacks</style>.");
            LanguageAPI.Add("Special2Keyword", "20m base radius. Has a 2s charge duration that is reduced by attack speed. Damage and radius increase by 0.1m and 1% damage for every <style=cIsUtility>Fire Buff stack</style>.");
            LanguageAPI.Add("Special3Keyword", "Minion base damage increases by 1% for every <style=cIsUtility>Fire Buff stack</style>. Minions are invincible.");

            // Read through the passive's skillNameToken, skillDescriptionToken and keywordToken
            // set in PassiveSetup.
            LanguageAPI.Add("PASSIVE_NAME", "Fire Boy");
            LanguageAPI.Add("PASSIVE_DESCRIPTION", "Use your abilities to gain Lemurian's <style=cIsUtility>Fire Buff</style>. Hitting enemies increases your stack count and the chance to ignite enemies.");
            LanguageAPI.Add("PassiveKeyword", "Special skills profit of these <style=cIsUtility>Fire Buff stacks</style>, while every other skill increases the stack count when hitting enemies. " +
                "Every stack increases your movement speed. Duration per stack 15s + 0.1s/lvl) ");

            // Name and description pairs for every SkillDef; the _NAME keys also serve as the
            // SkillDefs' skillName and as the keys BetterSetter uses.
            LanguageAPI.Add("Primary1_NAME", "Fireball");
            LanguageAPI.Add("Primary1_DESCRIPTION", "Shoot a fireball that deals <style=cIsDamage>175% damage</style>.");

            LanguageAPI.Add("Primary2_NAME", "Fire Roar");
            LanguageAPI.Add("Primary2_DESCRIPTION", "Fire 3 explosions in front of you, dealing <style=cIsDamage>150% damage</style> each.");

            LanguageAPI.Add("Primary3_NAME", "Laser");
            LanguageAPI.Add("Primary3_DESCRIPTION", "Fire a consistent laser that deals <style=cIsDamage>60% damage</style> each tick.");

            LanguageAPI.Add("Secondary1_NAME", "Fireballs");
            LanguageAPI.Add("Secondary1_DESCRIPTION", "Fire 5 fireballs that deal <style=cIsDamage>300% damage</style> each.");

            LanguageAPI.Add("Secondary2_NAME", "Flame Burst");
            LanguageAPI.Add("Secondary2_DESCRIPTION", "Fire rapid fireballs that deal <style=cIsDamage>200% damage</style> each.");

            LanguageAPI.Add("Secondary3_NAME", "Exploding Fire Ball");
            LanguageAPI.Add("Secondary3_DESCRIPTION", "Fire an exploding fire ball that deals <style=cIsDamage>500% damage</style>.");

            LanguageAPI.Add("Util1_NAME", "Fiery Leap");
            LanguageAPI.Add("Util1_DESCRIPTION", "Leap to the enemy and and burn the ground on impact for 3s. The impact blast does <style=cIsDamage>500% damage</style>.");

            LanguageAPI.Add("Util2_NAME", "Detonation");
            LanguageAPI.Add("Util2_DESCRIPTION", "Cast an explosion that deals <style=cIsDamage>1250% damage</style> inside the aimsphere.");

            LanguageAPI.Add("Special1_NAME", "Flamebreath");
            LanguageAPI.Add("Special1_DESCRIPTION", "Fire a flamebreath that deals <style=cIsDamage>50% damage</style> per tick for 2.5 seconds.");

            LanguageAPI.Add("Special2_NAME", "Explosion");
            LanguageAPI.Add("Special2_DESCRIPTION", "Explode and deal <style=cIsDamage>2500% damage</style>.");

            LanguageAPI.Add("Special3_NAME", "Summon");
            LanguageAPI.Add("Special3_DESCRIPTION", "Summon 5 Lemurians that help you out for 15s. (Only use in single player or as host!)");
        }

        /// <summary>
        /// Adds proc coefficient entries to BetterUI's catalog, keyed by the same _NAME strings the
        /// SkillDefs use, so renaming a token requires changing it here too.
        /// </summary>
        internal static void BetterSetter()
        {
            BetterUI.ProcCoefficientCatalog.AddSkill("Primary1_NAME", "Fire Ball", 1f);
            BetterUI.ProcCoefficientCatalog.AddSkill("Primary2_NAME", "Blast", 1f);
            // The laser gets 0.75, lower than the 1.0 given to the single-hit attacks.
            BetterUI.ProcCoefficientCatalog.AddSkill("Primary3_NAME", "Laser", 0.75f);
            BetterUI.ProcCoefficientCatalog.AddSkill("Secondary1_NAME", "Fire Ball", 1f);
            BetterUI.ProcCoefficientCatalog.AddSkill("Secondary2_NAME", "Fire Ball", 1f);
            BetterUI.ProcCoefficientCatalog.AddSkill("Secondary3_NAME", "Fire Ball", 1f);
            BetterUI.ProcCoefficientCatalog.AddSkill("Util1_NAME", "Blast", 1f);
            // Util1 is listed twice: AddSkill for its impact blast, then AddToSkill for its flames
            // at 0.7.
            BetterUI.ProcCoefficientCatalog.AddToSkill("Util1_NAME", "Flames", 0.7f);
            BetterUI.ProcCoefficientCatalog.AddSkill("Util2_NAME", "Blast", 1f);
            // The flamebreath's ticks get 0.5.
            BetterUI.ProcCoefficientCatalog.AddSkill("Special1_NAME", "Flames", 0.5f);
            BetterUI.ProcCoefficientCatalog.AddSkill("Special2_NAME", "Blast", 1f);
        }

        /// <summary>
        /// Component placed on both body and display. On Start it takes the first two display rules
        /// the model's rule set holds for the red elite affix equipment and instantiates their
        /// prefabs on this model, so those parts show regardless of what equipment is held.
        /// </summary>
        public class ApplyHorns : MonoBehaviour
        {
            /// <summary>
            /// Cached in Start; AddHorns and Apply read these fields, so calling them before Start
            /// would find them null.
            /// </summary>
            private CharacterModel model;
            private ChildLocator childLocator;
            public void Start()
            {
                // Searches this object and its children, which finds the model whether it sits on
                // the root or below it.
                model = GetComponentInChildren<CharacterModel>();
                childLocator = GetComponentInChildren<ChildLocator>();

                AddHorns();
            }
            //Red Equipment Material
            //Rules for the Red Equipment Material

            public void AddHorns()
            {
                // Without a CharacterModel nothing is added.
                if ((bool)model)
                {
                    // Fetches the display rules the model's item display rule set lists for the
                    // red elite affix equipment.
                    DisplayRuleGroup EquipmentDRG = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixRed);
                    // Exactly rules[0] and rules[1] are used: a group with one rule adds nothing,
                    // and any rules past the second are ignored.
                    if (EquipmentDRG.rules.Length > 1)
                    {
                        // Each rule names a child transform; if the ChildLocator has no child by
                        // that name, that rule is skipped while the other one can still apply.
                        Transform t = childLocator.FindChild(EquipmentDRG.rules[0].childName);
                        if ((bool)t)
                        {
                            Apply(model, EquipmentDRG.rules[0].followerPrefab, t, EquipmentDRG.rules[0].localPos, Quaternion.Euler(EquipmentDRG.rules[0].localAngles), EquipmentDRG.rules[0].localScale);
                        }
                        Transform t2 = childLocator.FindChild(EquipmentDRG.rules[1].childName);
                        if ((bool)t2)
                        {
                            Apply(model, EquipmentDRG.rules[1].followerPrefab, t2, EquipmentDRG.rules[1].localPos, Quaternion.Euler(EquipmentDRG.rules[1].localAngles), EquipmentDRG.rules[1].localScale);
                        }
                    }
                }
            }
            /// <summary>
            /// Instantiates the prefab under parent, then overwrites its local position, rotation
            /// and scale with the rule's values, so the placement is relative to that child
            /// transform.
            /// </summary>
            public void Apply(CharacterModel characterModel, GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
            {
                GameObject followerInstance = UnityEngine.Object.Instantiate(prefab.gameObject, parent);
                followerInstance.transform.localPosition = localPosition;
                followerInstance.transform.localRotation = localRotation;
                followerInstance.transform.localScale = localScale;
                // If the instance has a LimbMatcher and a ChildLocator was found, the locator is
                // handed to it; instances without one keep only the transform set above.
                LimbMatcher limbMatcher = followerInstance.GetComponent<LimbMatcher>();
                if ((bool)limbMatcher && (bool)childLocator)
                {
                    limbMatcher.SetChildLocator(childLocator);
                }
            }
        }
    }
}
