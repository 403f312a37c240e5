/*
 * Turns the game's Imp monster body into a selectable survivor. It clones the body prefab,
 * rescales its model, capsule and camera, copies config stats onto it, replaces its skills with
 * custom skill families, builds an AI master for it and registers the language tokens its defs
 * refer to. ImpSetup runs these steps in a fixed order, and SkillSetup and CreateMaster
 * dereference the static myCharacter that ImpSurvivor fills, so neither can run before it. Nothing
 * is returned: results are queued on Loader's entityStates, skillDefs, survivorDefs, bodyPrefabs
 * and masterPrefabs lists. The config entries, switchKey included, must be bound beforehand
 * because their Value is read during setup.
 */
using Lemurian;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using R2API;
using R2API.Utils;
using UnityEngine.Networking;
using System;
using static Lemurian.ImpSkins;
using EntityStates;
using System.Runtime.CompilerServices;
using BepInEx.Configuration;
using KinematicCharacterController;

namespace Lemurian
{
    public static class Imp
    {
        /// <summary>
        /// Ends up referencing the same object as myCharacter once ImpSurvivor finishes; this class
        /// has no other writer for it.
        /// </summary>
        public static GameObject ImpPrefab;
        /// <summary>
        /// myCharacter is the cloned body every setup step after ImpSurvivor edits,
        /// characterDisplay is the character-select model cloned from its model base, and
        /// doppelganger is the AI master from CreateMaster. All three stay null until ImpSetup
        /// runs.
        /// </summary>
        public static GameObject myCharacter, characterDisplay, doppelganger;
        /// <summary>
        /// Survivor accent colour: 0.69803923 is 178/255, so this is a dark red with no green or
        /// blue and full alpha.
        /// </summary>
        private static readonly Color CHAR_COLOR = new Color(0.69803923f, 0, 0, 1);

        /// <summary>
        /// Read once in ImpSurvivor and copied into plain float fields on the body, so they must be
        /// bound before ImpSetup. Changing an entry afterwards does not reach the prefab that was
        /// already built.
        /// </summary>
        public static ConfigEntry<float> baseHealth, healthGrowth, baseArmor, baseDamage, damageGrowth, baseRegen, regenGrowth, baseJumpPower;
        public static GameObject VoidSpike, VoidWave;
        /// <summary>
        /// Both are strings. enabled hides the survivor only when it equals "false" exactly.
        /// switchKey is pasted into the description text and is also read by ImpMain as the
        /// primary-swap key.
        /// </summary>
        public static ConfigEntry<string> enabled, switchKey;
        /// <summary>
        /// Set in ImpSetup by looking the BetterUI plugin GUID up in the chainloader's PluginInfos;
        /// it is true only when that plugin is loaded.
        /// </summary>
        public static bool IsBUDefined { get; private set; }
        /// <summary>
        /// Set in TokenSetup. It decides whether the per-skill breakdown is appended to the
        /// survivor description.
        /// </summary>
        public static bool IsScrollableLobbyUILoaded { get; private set; }
        /// <summary>
        /// Entry point for the whole survivor. TokenSetup comes first because it reads switchKey
        /// and sets IsScrollableLobbyUILoaded. ImpSurvivor then creates myCharacter, which
        /// SkillSetup and CreateMaster both dereference; moved ahead of it, they would throw a
        /// NullReferenceException.
        /// </summary>
        internal static void ImpSetup()
        {
            TokenSetup();
            ImpSurvivor();
            SkillSetup();
            CreateMaster();
            // Runs after the body, its skills and its master exist.
            ImpSkins.RegisterSkins();
            // The lookup is by plugin GUID in the chainloader table, not by checking whether the
            // BetterUI assembly happens to be present.
            IsBUDefined = BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey("com.xoxfaby.BetterUI");
            if (IsBUDefined)
            {
                // BetterSetter is the only method that names BetterUI types, so ImpSetup can run
                // without that assembly whenever this branch is skipped.
                BetterSetter();
            }
        }

        /// <summary>
        /// Builds the body prefab and its SurvivorDef. Every edit goes to the clone, so the game's
        /// own Imp monster prefab keeps its settings.
        /// </summary>
        internal static void ImpSurvivor()
        {
            // The final true asks R2API to register the clone for networking. The clone's name
            // repeats the source resource path.
            myCharacter = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/ImpBody"), "Prefabs/CharacterBodies/ImpBody", true);
            // turnSpeed is in degrees per second: at 500, a half turn of 180 degrees takes about
            // 0.36 s.
            myCharacter.GetComponent<CharacterDirection>().turnSpeed = 500f;
            // With this off, SetStateOnHurt no longer forces the body into a hit-stun state when
            // it is damaged.
            myCharacter.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
            myCharacter.tag = "Player";
            //Crecimiento o transformación del personaje
            myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.localScale = Vector3.one * 1.7f;
            // Translate works in the transform's local axes by default, so the model base moves
            // one unit along the body's forward vector read as a local direction. The added zero
            // vector changes nothing.
            myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.Translate(new Vector3(0f, 0f, 0f) + myCharacter.transform.forward);
            // Moves the aim origin one unit up and one unit forward in its own local space, which
            // shifts where aim rays start.
            myCharacter.GetComponent<CharacterBody>().aimOriginTransform.Translate(new Vector3(0f, 1f, 1f));
            // The display clone is taken from the model base after it was scaled to 1.7. The next
            // line then replaces that scale with 1.1 instead of multiplying it, giving 1.1 rather
            // than 1.87.
            characterDisplay = PrefabAPI.InstantiateClone(myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "ImpDisplay", true);
            characterDisplay.transform.localScale = Vector3.one * 1.1f;
            // Gives the networked display clone a NetworkIdentity component.
            characterDisplay.AddComponent<NetworkIdentity>();
            // A fresh CharacterCameraParams asset replaces the Imp's camera settings: pitch is
            // clamped to ±75 degrees and the ideal camera position is 1.5 units up and 10 back
            // from the pivot.
            CharacterCameraParams cameraParams = ScriptableObject.CreateInstance<CharacterCameraParams>();
            cameraParams.name = "ImpCam";
            cameraParams.data.minPitch = -75f;
            cameraParams.data.maxPitch = 75f;
            cameraParams.data.wallCushion = 0.1f;
            cameraParams.data.pivotVerticalOffset = 0f;
            cameraParams.data.idealLocalCameraPos = new Vector3(0f, 1.5f, -10f);
            myCharacter.GetComponent<CameraTargetParams>().cameraParams = cameraParams;

            // Resizes every KinematicCharacterMotor in the hierarchy, not just the root one.
            foreach (KinematicCharacterMotor item in myCharacter.GetComponentsInChildren<KinematicCharacterMotor>())
            {
                // Radius is scaled by 1.6 and height by 0.70 × 2.0 = 1.4, so a capsule of radius
                // 0.5 and height 2 becomes 0.8 by 2.8. The third argument sets the capsule's
                // vertical offset to 0.
                item.SetCapsuleDimensions(item.Capsule.radius * 1.6f,item.Capsule.height * 0.70f * 2.0f, 0f);
            }

            // Setup Body //

            var bodyComponent = myCharacter.GetComponent<CharacterBody>();
            // Resets the current spread bloom to 0; passing false allows the value to be lowered
            // as well as raised.
            bodyComponent.SetSpreadBloom(0f , false);
            // Crosshair spread growth and decay are copied from the Commando body. That prefab is
            // loaded once here and again on the next line.
            bodyComponent.spreadBloomCurve = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<CharacterBody>().spreadBloomCurve;
            bodyComponent.spreadBloomDecayTime = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<CharacterBody>().spreadBloomDecayTime;
            // Assigning name on a component renames its GameObject. baseNameToken is the language
            // key that TokenSetup registers as "Imp".
            bodyComponent.name = ("Imp_Survivor");
            bodyComponent.subtitleNameToken = ("Imp");
            bodyComponent.baseNameToken = ("Imp_Survivor");
            // A plain assignment, so every flag the cloned body had is replaced by
            // ImmuneToExecutes alone.
            bodyComponent.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            // The level values are added once per level above 1. For example, base 110 with growth
            // 33 gives a level 3 Imp 110 + 2 × 33 = 176 max health before items.
            bodyComponent.baseMaxHealth = baseHealth.Value;
            bodyComponent.levelMaxHealth = healthGrowth.Value;
            bodyComponent.baseRegen = baseRegen.Value;
            bodyComponent.levelRegen = regenGrowth.Value;
            bodyComponent.baseDamage = baseDamage.Value;
            bodyComponent.levelDamage = damageGrowth.Value;
            bodyComponent.baseArmor = baseArmor.Value;
            bodyComponent.baseJumpPower = baseJumpPower.Value;
            // baseCrit is a percentage, so this is a 1% crit chance. Move speed 8 is fixed here
            // and does not come from config.
            bodyComponent.baseCrit = 1f;
            bodyComponent.baseMoveSpeed = 8f;
            // The crosshair and drop pod are borrowed from the Croco body; level move speed and
            // sprint multiplier come from the Loader body.
            bodyComponent._defaultCrosshairPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().defaultCrosshairPrefab;
            bodyComponent.preferredPodPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;
            bodyComponent.levelMoveSpeed = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;
            bodyComponent.sprintingSpeedMultiplier = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().sprintingSpeedMultiplier;
            bodyComponent.GetComponent<CharacterMotor>().mass = 125;

            // GetComponent returns the first EntityStateMachine on the body. Its main state
            // becomes ImpMain, which carries the primary-swap key handling.
            EntityStateMachine bodyStateMachine = myCharacter.GetComponent<CharacterBody>().GetComponent<EntityStateMachine>();
            bodyStateMachine.mainStateType = new SerializableEntityStateType(typeof(ImpMain));
            /////////////


            //Create Survivor
            ImpPrefab = myCharacter;
            // Ties the body, display prefab, description token and colour together into the entry
            // shown in character select.
            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.cachedName = "Imp_Survivor";
            survivorDef.descriptionToken = "Imp_Description";
            survivorDef.primaryColor = CHAR_COLOR;
            survivorDef.bodyPrefab = myCharacter;
            survivorDef.displayPrefab = characterDisplay;
            // Lower sort positions are listed earlier in character select.
            survivorDef.desiredSortPosition = 15f;
            // An exact, case-sensitive compare: only "false" hides the survivor, while values such
            // as "False" or "0" leave it selectable.
            if (enabled.Value == "false") survivorDef.hidden = true;


            // ImpMain is registered here because it is the main state set above; each skill state
            // is registered in its own setup method.
            Loader.entityStates.Add(typeof(ImpMain));
            Loader.survivorDefs.Add(survivorDef);
            Loader.bodyPrefabs.Add(myCharacter);
        }

        /// <summary>
        /// Replaces the cloned monster's skill slots with the survivor's. The destroy loop has to
        /// run first, because each setup method then adds a new GenericSkill and assigns it to a
        /// SkillLocator slot.
        /// </summary>
        internal static void SkillSetup()
        {
            //Remove all Base Skills
            GenericSkill[] skills = myCharacter.GetComponentsInChildren<GenericSkill>();
            // DestroyImmediate removes the old components right away. A deferred Destroy would
            // leave them on the object until the end of the frame, alongside the new ones added
            // just after.
            for (int i = 0; i < skills.Length; i++) UnityEngine.Object.DestroyImmediate(skills[i]);

            //PrimarySkills
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();

            PassiveSetup();
        }
        /// <summary>
        /// NoInlining keeps the BetterUI references inside this method's own body. The JIT
        /// therefore resolves BetterUI only when BetterSetter is actually called, and ImpSetup
        /// calls it only when the plugin is loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        internal static void BetterSetter()
        {
            // Each entry pairs a skill name token with a label and a proc coefficient of 1. The
            // tokens must match the skillNameToken values set in the setup methods.
            BetterUI.ProcCoefficientCatalog.AddSkill("PrimBleed1_NAME", "Spike", 1);
            BetterUI.ProcCoefficientCatalog.AddSkill("PrimBleed2_NAME", "Slash", 1);
            BetterUI.ProcCoefficientCatalog.AddSkill("SecBleed1_NAME", "Spike", 1);
            BetterUI.ProcCoefficientCatalog.AddSkill("UtilBleed1_NAME", "Blast", 1);
            BetterUI.ProcCoefficientCatalog.AddSkill("UtilBleed2_NAME", "Blast", 1);
            BetterUI.ProcCoefficientCatalog.AddSkill("BleedSpecial1_NAME", "Blast", 1);
        }

        /// <summary>
        /// Builds a primary family with two variants: index 0 runs BleedDistance and index 1 runs
        /// BleedMelee. ImpMain swaps between them by these indices, so their order must stay as it
        /// is.
        /// </summary>
        internal static void PrimarySetup()
        {
            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();

            // Primary Skill 1 //
            SkillDef primarySkillDef1A = ScriptableObject.CreateInstance<SkillDef>();
            primarySkillDef1A.activationState = new SerializableEntityStateType(typeof(BleedDistance));
            primarySkillDef1A.activationStateMachineName = "Weapon";
            // Max stock, required stock and stock to consume are all 0, so 0 available always
            // meets 0 required and the skill never waits on stock.
            primarySkillDef1A.baseMaxStock = 0;
            primarySkillDef1A.baseRechargeInterval = 0f;
            primarySkillDef1A.beginSkillCooldownOnSkillEnd = true;
            primarySkillDef1A.canceledFromSprinting = false;
            primarySkillDef1A.fullRestockOnAssign = true;
            // Activations enter the Weapon machine at Any, the lowest priority, so every
            // PrioritySkill activation outranks the primary.
            primarySkillDef1A.interruptPriority = InterruptPriority.Any;
            primarySkillDef1A.isCombatSkill = true;
            // With mustKeyPress off, holding the button keeps re-triggering the skill.
            primarySkillDef1A.mustKeyPress = false;
            primarySkillDef1A.rechargeStock = 1;
            primarySkillDef1A.requiredStock = 0;
            primarySkillDef1A.cancelSprintingOnActivation = true;
            primarySkillDef1A.stockToConsume = 0;
            // Borrows the icon of variant 0 of the TreeBot body's primary family.
            primarySkillDef1A.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/TreeBotBody").GetComponentInChildren<SkillLocator>().primary.skillFamily.variants[0].skillDef.icon;
            primarySkillDef1A.skillDescriptionToken = "PrimBleed1_DESCRIPTION";
            primarySkillDef1A.skillName = "PrimBleed1_NAME";
            primarySkillDef1A.skillNameToken = "PrimBleed1_NAME";
            // Each keyword token adds a tooltip entry whose text is registered in TokenSetup.
            primarySkillDef1A.keywordTokens = new string[] { "KEYWORD_ImpBleed", "KEYWORD_PrimSwitch" };

            // Add Skill to Character //
            skillLocator.primary = myCharacter.AddComponent<GenericSkill>();
            // The family starts with a single slot. It is written into GenericSkill's _skillFamily
            // field by reflection, and then read back through the skillFamily property.
            SkillFamily newFamily1 = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily1.variants = new SkillFamily.Variant[1];
            R2API.Utils.Reflection.SetFieldValue(skillLocator.primary, "_skillFamily", newFamily1);
            // skillFamily1 refers to the same SkillFamily object as newFamily1, so filling its
            // variants fills the family that is now attached.
            SkillFamily skillFamily1 = skillLocator.primary.skillFamily;
            skillFamily1.variants[0] = new SkillFamily.Variant
            {
                skillDef = primarySkillDef1A,
                viewableNode = new ViewablesCatalog.Node(primarySkillDef1A.skillNameToken, false, null)
            };
            ////

            SkillDef primarySkillDef1B = ScriptableObject.CreateInstance<SkillDef>();
            // Apart from the state, icon and tokens, every setting matches the ranged primary, so
            // switching variants keeps stock and interrupt behaviour the same.
            primarySkillDef1B.activationState = new SerializableEntityStateType(typeof(BleedMelee));
            primarySkillDef1B.activationStateMachineName = "Weapon";
            primarySkillDef1B.baseMaxStock = 0;
            primarySkillDef1B.baseRechargeInterval = 0f;
            primarySkillDef1B.beginSkillCooldownOnSkillEnd = true;
            primarySkillDef1B.canceledFromSprinting = false;
            primarySkillDef1B.cancelSprintingOnActivation = true;
            primarySkillDef1B.fullRestockOnAssign = true;
            primarySkillDef1B.interruptPriority = InterruptPriority.Any;
            primarySkillDef1B.isCombatSkill = true;
            primarySkillDef1B.mustKeyPress = false;
            primarySkillDef1B.rechargeStock = 1;
            primarySkillDef1B.requiredStock = 0;
            primarySkillDef1B.stockToConsume = 0;
            primarySkillDef1B.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponentInChildren<SkillLocator>().primary.skillFamily.variants[0].skillDef.icon;
            primarySkillDef1B.skillDescriptionToken = "PrimBleed2_DESCRIPTION";
            primarySkillDef1B.skillName = "PrimBleed2_NAME";
            primarySkillDef1B.skillNameToken = "PrimBleed2_NAME";
            primarySkillDef1B.keywordTokens = new string[] { "KEYWORD_ImpBleed", "KEYWORD_PrimSwitch" };

            // Array.Resize allocates a longer array, copies variant 0 into it and stores it back
            // in the family's variants field through ref. The family now holds 2 entries, and
            // Length - 1 = 1 is the slot filled next.
            Array.Resize(ref skillFamily1.variants, skillFamily1.variants.Length + 1);
            skillFamily1.variants[skillFamily1.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = primarySkillDef1B,
                viewableNode = new ViewablesCatalog.Node(primarySkillDef1B.skillNameToken, false, null)
            };

            // Entity states //
            Loader.entityStates.Add(typeof(BleedDistance));
            Loader.entityStates.Add(typeof(BleedMelee));

            // Skill Defs //
            Loader.skillDefs.Add(primarySkillDef1A);
            Loader.skillDefs.Add(primarySkillDef1B);
        }

        /// <summary>
        /// Single-variant secondary with one stock and a 5 s recharge. Because
        /// beginSkillCooldownOnSkillEnd is set, the countdown starts when BleedSec ends, not when
        /// it is activated.
        /// </summary>
        internal static void SecondarySetup()
        {
            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();

            // Secondary Skill 1 //
            SkillDef secondarySkillDef1 = ScriptableObject.CreateInstance<SkillDef>();
            secondarySkillDef1.activationState = new SerializableEntityStateType(typeof(BleedSec));
            secondarySkillDef1.activationStateMachineName = "Weapon";
            secondarySkillDef1.baseMaxStock = 1;
            secondarySkillDef1.baseRechargeInterval = 5f;
            secondarySkillDef1.beginSkillCooldownOnSkillEnd = true;
            secondarySkillDef1.canceledFromSprinting = false;
            secondarySkillDef1.fullRestockOnAssign = true;
            // PrioritySkill outranks the primary's Any, so this activation can take over the
            // Weapon machine from it.
            secondarySkillDef1.interruptPriority = InterruptPriority.PrioritySkill;
            secondarySkillDef1.isCombatSkill = true;
            // A new press is needed for each use; holding the button does not fire it again.
            secondarySkillDef1.mustKeyPress = true;
            secondarySkillDef1.rechargeStock = 1;
            secondarySkillDef1.requiredStock = 1;
            secondarySkillDef1.cancelSprintingOnActivation = true;
            secondarySkillDef1.stockToConsume = 1;
            secondarySkillDef1.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/BanditBody").GetComponentInChildren<SkillLocator>().primary.skillFamily.variants[0].skillDef.icon;
            secondarySkillDef1.skillDescriptionToken = "SecBleed1_DESCRIPTION";
            secondarySkillDef1.skillName = "SecBleed1_NAME";
            secondarySkillDef1.skillNameToken = "SecBleed1_NAME";
            secondarySkillDef1.keywordTokens = new string[] { "KEYWORD_ImpBleed", "KEYWORD_Release" };

            // Add Skill to Character //
            skillLocator.secondary = myCharacter.AddComponent<GenericSkill>();
            SkillFamily newFamily1 = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily1.variants = new SkillFamily.Variant[1];
            // The same reflection write as in the primary, because the slot has no family of its
            // own yet.
            R2API.Utils.Reflection.SetFieldValue(skillLocator.secondary, "_skillFamily", newFamily1);
            skillLocator.secondary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = secondarySkillDef1,
                viewableNode = new ViewablesCatalog.Node(secondarySkillDef1.skillNameToken, false, null)
            };

            // Entity states //
            Loader.entityStates.Add(typeof(BleedSec));

            // Skill Defs //
            Loader.skillDefs.Add(secondarySkillDef1);
        }

        /// <summary>
        /// Two utility variants with identical stock settings: 2 charges, one refilled every 4 s.
        /// Because beginSkillCooldownOnSkillEnd is off, recharge starts the moment a charge is
        /// spent. Using both at once returns the first after 4 s and the second after 8 s.
        /// </summary>
        internal static void UtilitySetup()
        {
            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();

            // Utility Skill 1 //
            SkillDef utilitySkillDef1 = ScriptableObject.CreateInstance<SkillDef>();
            utilitySkillDef1.activationState = new SerializableEntityStateType(typeof(BleedUtil));
            utilitySkillDef1.activationStateMachineName = "Weapon";
            utilitySkillDef1.baseMaxStock = 2;
            utilitySkillDef1.baseRechargeInterval = 4f;
            utilitySkillDef1.beginSkillCooldownOnSkillEnd = false;
            utilitySkillDef1.canceledFromSprinting = false;
            utilitySkillDef1.fullRestockOnAssign = true;
            utilitySkillDef1.interruptPriority = InterruptPriority.PrioritySkill;
            // Only this first variant is marked as a non-combat skill; the second one sets
            // isCombatSkill to true.
            utilitySkillDef1.isCombatSkill = false;
            utilitySkillDef1.mustKeyPress = true;
            utilitySkillDef1.rechargeStock = 1;
            utilitySkillDef1.requiredStock = 1;
            utilitySkillDef1.cancelSprintingOnActivation = true;
            utilitySkillDef1.stockToConsume = 1;
            // Icons come from the Commando body's utility family, variant 1 here and variant 0 for
            // the second def, so both indices must exist on that body.
            utilitySkillDef1.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<SkillLocator>().utility.skillFamily.variants[1].skillDef.icon;
            utilitySkillDef1.skillDescriptionToken = "UtilBleed1_DESCRIPTION";
            utilitySkillDef1.skillName = "UtilBleed1_NAME";
            utilitySkillDef1.skillNameToken = "UtilBleed1_NAME";
            utilitySkillDef1.keywordTokens = new string[] { "KEYWORD_ImpBleed", "KEYWORD_Aimdir", "KEYWORD_Slashbuff", "KEYWORD_Blink" };

            // Add Skill to Character //
            skillLocator.utility = myCharacter.AddComponent<GenericSkill>();
            SkillFamily newFamilyU = ScriptableObject.CreateInstance<SkillFamily>();
            newFamilyU.variants = new SkillFamily.Variant[1];
            R2API.Utils.Reflection.SetFieldValue(skillLocator.utility, "_skillFamily", newFamilyU);
            skillLocator.utility.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = utilitySkillDef1,
                viewableNode = new ViewablesCatalog.Node(utilitySkillDef1.skillNameToken, false, null)
            };
            ////                

            SkillDef utilitySkillDef2 = ScriptableObject.CreateInstance<SkillDef>();
            // Only the state, icon, tokens and combat flag differ from the first utility def.
            utilitySkillDef2.activationState = new SerializableEntityStateType(typeof(BleedUtil2));
            utilitySkillDef2.activationStateMachineName = "Weapon";
            utilitySkillDef2.baseMaxStock = 2;
            utilitySkillDef2.baseRechargeInterval = 4f;
            utilitySkillDef2.beginSkillCooldownOnSkillEnd = false;
            utilitySkillDef2.canceledFromSprinting = false;
            utilitySkillDef2.fullRestockOnAssign = true;
            utilitySkillDef2.interruptPriority = InterruptPriority.PrioritySkill;
            utilitySkillDef2.isCombatSkill = true;
            utilitySkillDef2.mustKeyPress = true;
            utilitySkillDef2.rechargeStock = 1;
            utilitySkillDef2.requiredStock = 1;
            utilitySkillDef2.cancelSprintingOnActivation = true;
            utilitySkillDef2.stockToConsume = 1;
            utilitySkillDef2.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<SkillLocator>().utility.skillFamily.variants[0].skillDef.icon;
            utilitySkillDef2.skillDescriptionToken = "UtilBleed2_DESCRIPTION";
            utilitySkillDef2.skillName = "UtilBleed2_NAME";
            utilitySkillDef2.skillNameToken = "UtilBleed2_NAME";
            utilitySkillDef2.keywordTokens = new string[] { "KEYWORD_ImpBleed", "KEYWORD_Shadow", "KEYWORD_Slashbuff", "KEYWORD_Blink" };

            // The same grow-by-one step as the primary: length goes from 1 to 2 and the new def
            // lands at index 1.
            SkillFamily skillFamilyU = skillLocator.utility.skillFamily;
            Array.Resize(ref skillFamilyU.variants, skillFamilyU.variants.Length + 1);
            skillFamilyU.variants[skillFamilyU.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = utilitySkillDef2,
                viewableNode = new ViewablesCatalog.Node(utilitySkillDef2.skillNameToken, false, null)
            };

            // Entity states //
            Loader.entityStates.Add(typeof(BleedUtil));
            Loader.entityStates.Add(typeof(BleedUtil2));

            // Skill Defs //
            Loader.skillDefs.Add(utilitySkillDef1);
            Loader.skillDefs.Add(utilitySkillDef2);
        }

        /// <summary>
        /// Single-variant special with one stock and a 7 s recharge, counted from when BleedSpecial
        /// ends because beginSkillCooldownOnSkillEnd is true.
        /// </summary>
        internal static void SpecialSetup()
        {
            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();

            // Special Skill 1 //
            SkillDef specialSkillDef1 = ScriptableObject.CreateInstance<SkillDef>();
            specialSkillDef1.activationState = new SerializableEntityStateType(typeof(BleedSpecial));
            specialSkillDef1.activationStateMachineName = "Weapon";
            specialSkillDef1.baseMaxStock = 1;
            specialSkillDef1.baseRechargeInterval = 7f;
            specialSkillDef1.beginSkillCooldownOnSkillEnd = true;
            specialSkillDef1.canceledFromSprinting = false;
            specialSkillDef1.fullRestockOnAssign = true;
            specialSkillDef1.interruptPriority = InterruptPriority.PrioritySkill;
            specialSkillDef1.isCombatSkill = true;
            specialSkillDef1.mustKeyPress = true;
            specialSkillDef1.rechargeStock = 1;
            specialSkillDef1.requiredStock = 1;
            specialSkillDef1.cancelSprintingOnActivation = true;
            specialSkillDef1.stockToConsume = 1;
            // Borrows the icon of variant 0 of the Captain body's utility family.
            specialSkillDef1.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CaptainBody").GetComponentInChildren<SkillLocator>().utility.skillFamily.variants[0].skillDef.icon;
            specialSkillDef1.skillDescriptionToken = "BleedSpecial1_DESCRIPTION";
            specialSkillDef1.skillName = "BleedSpecial1_NAME";
            specialSkillDef1.skillNameToken = "BleedSpecial1_NAME";
            specialSkillDef1.keywordTokens = new string[] { "KEYWORD_ImpBleed", "KEYWORD_Special1", "KEYWORD_Switch" };

            // Add Skill to Character //
            skillLocator.special = myCharacter.AddComponent<GenericSkill>();
            SkillFamily newFamilyS = ScriptableObject.CreateInstance<SkillFamily>();
            newFamilyS.variants = new SkillFamily.Variant[1];
            R2API.Utils.Reflection.SetFieldValue(skillLocator.special, "_skillFamily", newFamilyS);
            skillLocator.special.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = specialSkillDef1,
                viewableNode = new ViewablesCatalog.Node(specialSkillDef1.skillNameToken, false, null)
            };
            ////                         

            // Entity states //
            Loader.entityStates.Add(typeof(BleedSpecial));

            // Skill Defs //
            Loader.skillDefs.Add(specialSkillDef1);
        }

        /// <summary>
        /// Fills SkillLocator.passiveSkill with tokens and an icon only; it adds no GenericSkill
        /// and no entity state.
        /// </summary>
        internal static void PassiveSetup()
        {
            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();
            skillLocator.passiveSkill.enabled = true;
            skillLocator.passiveSkill.skillNameToken = "BleedPassive_NAME";
            skillLocator.passiveSkill.skillDescriptionToken = "BleedPassive_DESCRIPTION";
            // Borrows the icon of variant 0 of the TreeBot body's secondary family.
            skillLocator.passiveSkill.icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/TreeBotBody").GetComponentInChildren<SkillLocator>().secondary.skillFamily.variants[0].skillDef.icon;
        }

        /// <summary>
        /// Clones the Commando monster master and points it at myCharacter, so AI-controlled copies
        /// spawn the Imp body; myCharacter must already exist when this runs.
        /// </summary>
        internal static void CreateMaster()
        {
            // The resource path is lower-case; the final true registers the clone for networking.
            doppelganger = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("prefabs/charactermasters/commandomonstermaster"), "ImpSurvivorMaster", true);
            doppelganger.GetComponent<CharacterMaster>().bodyPrefab = myCharacter;
            Loader.masterPrefabs.Add(doppelganger);
        }

        /// <summary>
        /// Registers every language token that the body, survivor, skills and keywords refer to. It
        /// runs first in ImpSetup and reads switchKey.Value, so the chosen key is fixed into the
        /// text at this point.
        /// </summary>
        internal static void TokenSetup()
        {
            //General
            LanguageAPI.Add("Imp_Survivor", "Imp");
            // Each paragraph ends with two or three Environment.NewLine breaks, which space out
            // the sections.
            string Description = "The Imp is an assassin, that is able to teleport to the Red Plane and gains invisibility." + Environment.NewLine + Environment.NewLine;
            // switchKey.Value is inserted as raw text, so the configured string appears in the
            // description exactly as written.
            string skills = "The Imp relies on his mobility, so use your teleporting skills to evade attacks. Try to keep up as many Bleed stacks on enemies for more damage and additional health generation. The skills have variations that can be changed on the run. The primary skill can be switched by pressing " + switchKey.Value +Environment.NewLine + Environment.NewLine + Environment.NewLine;
            // The result is kept in the property and also decides the branch just below.
            IsScrollableLobbyUILoaded = BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey("com.KingEnderBrine.ScrollableLobbyUI");

            // Without that plugin, the description is only the two intro paragraphs. With it, a
            // per-slot breakdown of every skill is appended.
            if (IsScrollableLobbyUILoaded)
            {
                skills += "<style=cIsUtility>Primary</style>" + Environment.NewLine;
                skills += "<style=cIsHealth>Void Spikes / Void Claws:</style> (0,5s base duration)" + Environment.NewLine;
                skills += "Throw two Void Spikes, dealing <style=cIsDamage>2x70% damage</style> or rend your enemies with sharp claws, dealing 2x120% damage." + Environment.NewLine;
                skills += "- Press T key to switch between the two primary skills for either going range or melee" + Environment.NewLine + Environment.NewLine + Environment.NewLine;

                skills += "<style=cIsUtility>Secondary</style>" + Environment.NewLine;
                skills += "<style=cIsHealth>Void Burst:</style> (0-2s base duration - 5s cooldown)" + Environment.NewLine;
                skills += "Fire a burst of Void Spikes dealing <style=cIsDamage>5x70% damage</style> or charge a piercing laser that deals <style=cIsDamage>5x105%damage</style>." + Environment.NewLine;
                skills += "- When releasing the button before fully charging, you will fire the void spikes" + Environment.NewLine;
                skills += "- When charged (2s base duration - 0,5s min duration) you will fire a piercing laser" + Environment.NewLine + Environment.NewLine + Environment.NewLine;

                skills += "<style=cIsUtility>Utility</style>" + Environment.NewLine;
                skills += "<style=cIsHealth>Blink:</style> (... - 4s cooldown)" + Environment.NewLine;
                skills += "Teleport forward, while leaving a Void Spike behind. Stun enemies and deal <style=cIsDamage>100% damage</style> when reappearing." + Environment.NewLine;
                skills += "- You can teleport into any direction you're aiming" + Environment.NewLine + Environment.NewLine;

                skills += "<style=cIsHealth>Shadow Blink:</style> (... - 4s cooldown)" + Environment.NewLine;
                skills += "Teleport forward, while leaving a Void Spike behind. Stun enemies and deal <style=cIsDamage>100% damage</style> when reappearing." + Environment.NewLine;
                skills += "- You are only able to teleport on the ground, but you can teleport through enemies" + Environment.NewLine + Environment.NewLine + Environment.NewLine;

                skills += "<style=cIsUtility>Special</style>" + Environment.NewLine;
                skills += "<style=cIsHealth>Red Plane:</style>(2,5s base duration - 7s cooldown)" + Environment.NewLine;
                skills += "Angrily smash your claws against the ground, dealing <style=cIsDamage>5x150% damage</style> or temporarily return to the Red Plane for 2,5 seconds and reappear in a brilliant flash of red, dealing <style=cIsDamage>1000% damage</style>." + Environment.NewLine;
                skills += "- Holding down the skill button will teleport you to the Red Plane." + Environment.NewLine;
                skills += "- When just quickly pressing skill button and instantly releasing, you will instead start the pound attack" + Environment.NewLine;
            }

            // The string is built and registered once, so later changes to switchKey do not update
            // it.
            LanguageAPI.Add("Imp_Description", Description + skills);

            //KEYWORDS
            LanguageAPI.Add("KEYWORD_ImpBleed", "Inflict bleeding on hits, that deals <style=cIsDamage>5x20% damage</style> in 1,3s.");
            // The KEYWORD_ entries are the tooltips listed in each SkillDef's keywordTokens array.
            LanguageAPI.Add("KEYWORD_PrimSwitch", "Press T to switch between distance or melee primary skill.");

            LanguageAPI.Add("KEYWORD_Release", "When releasing the button before fully charging, you fire the void spikes. When charged (2s base duration - 0,5s min duration) you will automatically fire a piercing laser.");
            LanguageAPI.Add("KEYWORD_Slashbuff", "Gain a buff, that increases the damage of the next Double Slash for 25%.");
            LanguageAPI.Add("KEYWORD_Aimdir", "You can teleport into any direction you're aiming.");
            LanguageAPI.Add("KEYWORD_Blink", "After reappearing, you gain a short movement speed increase.");
            LanguageAPI.Add("KEYWORD_Shadow", "You are only able to teleport on the ground, but you can teleport through enemies.");
            LanguageAPI.Add("KEYWORD_Special1", "Increased jump power while moving in Red Plane.");
            LanguageAPI.Add("KEYWORD_Switch", "Holding down the skill button will teleport you to the Red Plane. When just quickly pressing skill button and instantly releasing, you will instead start the Pound attack.");

            //Skills
            //passive
            LanguageAPI.Add("BleedPassive_NAME", "Bleed");
            // Name and description keys used by PassiveSetup for the passive slot.
            LanguageAPI.Add("BleedPassive_DESCRIPTION", "Every attack inflicts bleed that will deal <style=cIsDamage>5x20% damage</style>. Heal 5% of bleeding damage inflicted on enemies.");
            //primary
            LanguageAPI.Add("PrimBleed1_NAME", "Void Spikes");
            // The _NAME keys also serve as skillName and skillNameToken, and ImpMain compares the
            // primary's token with PrimBleed1_NAME and PrimBleed2_NAME. Renaming a key here
            // therefore means changing those compares too.
            LanguageAPI.Add("PrimBleed1_DESCRIPTION", "Throw two Void Spikes, dealing <style=cIsDamage>2x70% damage</style>.");
            LanguageAPI.Add("PrimBleed2_NAME", "Void Claws");
            LanguageAPI.Add("PrimBleed2_DESCRIPTION", "Rend your enemies with sharp claws, dealing <style=cIsDamage>2x120% damage</style>.");
            //secondary
            LanguageAPI.Add("SecBleed1_NAME", "Void Burst");
            // Shown in the secondary slot tooltip; the values in the text are descriptive only and
            // set no damage.
            LanguageAPI.Add("SecBleed1_DESCRIPTION", "Fire a burst of Void Spikes dealing <style=cIsDamage>5x70% damage</style> or charge a piercing laser that deals <style=cIsDamage>5x105% damage</style>.");
            //utility
            LanguageAPI.Add("UtilBleed1_NAME", "Blink");
            LanguageAPI.Add("UtilBleed1_DESCRIPTION", "Teleport forward, while leaving a Void Spike behind. Stun enemies and deal <style=cIsDamage>100% damage</style> when reappearing.");
            LanguageAPI.Add("UtilBleed2_NAME", "Shadow Blink");
            LanguageAPI.Add("UtilBleed2_DESCRIPTION", "Teleport forward, while leaving a Void Spike behind. Stun enemies and deal <style=cIsDamage>100% damage</style> when reappearing.");
            //special
            LanguageAPI.Add("BleedSpecial1_NAME", "Red Plane");
            // Tooltip text for the special slot, whose SkillDef runs BleedSpecial.
            LanguageAPI.Add("BleedSpecial1_DESCRIPTION", "Angrily smash your claws against the ground, dealing <style=cIsDamage>5x150% damage</style> or temporarily return to the Red Plane for 2,5 seconds and reappear in a brilliant flash of red, dealing <style=cIsDamage>1000% damage</style>.");
        }
    }
}
