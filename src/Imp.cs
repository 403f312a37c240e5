/*
 * Builds a selectable Imp survivor from the game's Imp monster body, loading every source prefab
 * synchronously through Addressables. ImpSetup registers the description text first, then clones
 * and reshapes the body, swaps in custom skill families and builds an AI master. SkillSetup and
 * CreateMaster read the static myCharacter that ImpSurvivor fills, so that call has to come before
 * them. New defs, families, states, prefabs and masters are queued on Loader's lists rather than
 * returned. The stat, enabled and switchKey config entries must be bound first because their Value
 * is read during setup.
 */
using System;
using BepInEx.Configuration;
using Decalicious;
using EntityStates;
using EntityStates.ImpMonster;
using HG;
using KinematicCharacterController;
using RoR2;
using RoR2.Skills;
using RoR2.UI;
using R2API;
using R2API.Utils;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.AddressableAssets;

namespace Lemurian
{
    public static class Imp
    {
        #region Variables

        /// <summary>
        /// Set to the same object as myCharacter at the end of ImpSurvivor.
        /// </summary>
        public static GameObject ImpPrefab = null;
        /// <summary>
        /// The cloned body that each setup step after ImpSurvivor edits; it stays null until
        /// ImpSurvivor runs.
        /// </summary>
        public static GameObject myCharacter = null;
        /// <summary>
        /// Character-select model, cloned from the rescaled model base of myCharacter.
        /// </summary>
        public static GameObject characterDisplay = null;
        /// <summary>
        /// AI master built in CreateMaster whose bodyPrefab is myCharacter.
        /// </summary>
        public static GameObject doppelganger = null;

        // Stats
        public static ConfigEntry<float> baseHealth;
        /// <summary>
        /// Each stat entry is read once in ImpSurvivor and copied into the body's fields, so later
        /// changes to an entry do not alter the built prefab.
        /// </summary>
        public static ConfigEntry<float> healthGrowth;
        public static ConfigEntry<float> baseArmor;
        public static ConfigEntry<float> baseDamage;
        public static ConfigEntry<float> damageGrowth;
        public static ConfigEntry<float> baseRegen;
        public static ConfigEntry<float> regenGrowth;
        public static ConfigEntry<float> baseJumpPower;
        public static GameObject VoidSpike;
        public static GameObject VoidWave;

        // Core
        public static ConfigEntry<bool> enabled;

        // Color
        private static readonly Color CHAR_COLOR = new Color(0.69803923f, 0.0f, 0.0f);

        /// <summary>
        /// A KeyboardShortcut: TokenSetup prints it with ToString, while ImpMain polls only its
        /// MainKey.
        /// </summary>
        public static BepInEx.Configuration.ConfigEntry<BepInEx.Configuration.KeyboardShortcut> switchKey;

        /// <summary>
        /// Declared here, but no method in this class assigns it.
        /// </summary>
        public static bool IsBUDefined
        { get; private set; }
        /// <summary>
        /// Assigned inside the condition of TokenSetup's if statement.
        /// </summary>
        public static bool IsScrollableLobbyUILoaded
        { get; private set; }

        #endregion

        #region Setup

        /// <summary>
        /// Order matters: TokenSetup sets IsScrollableLobbyUILoaded and reads switchKey,
        /// ImpSurvivor creates myCharacter, and SkillSetup and CreateMaster both dereference
        /// myCharacter.
        /// </summary>
        internal static void ImpSetup()
        {
            TokenSetup();
            ImpSurvivor();
            SkillSetup();
            CreateMaster();
        }

        internal static void ImpSurvivor()
        {
            // WaitForCompletion blocks until the Addressables load finishes, so the prefab is
            // ready on the next line. Edits from here on touch only the clone.
            myCharacter = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Imp/ImpBody.prefab").WaitForCompletion(), "ImpSurvivor");
            // At 500 degrees per second, a 180-degree turn takes about 0.36 s.
            myCharacter.GetComponent<CharacterDirection>().turnSpeed = 500f;
            // Damage no longer sends the body into SetStateOnHurt's hit-stun state.
            myCharacter.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
            // Scales the model base by 1.7 in all three axes.
            myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.localScale = Vector3.one * 1.7f;
            // Translate uses local axes by default, so the model base moves one unit along the
            // body's forward vector read in its own space; the zero vector adds nothing.
            myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.Translate(new Vector3(0, 0, 0) + myCharacter.transform.forward);
            // Aim rays start one unit higher and one unit further forward, in the aim origin's
            // local axes.
            myCharacter.GetComponent<CharacterBody>().aimOriginTransform.Translate(new Vector3(0, 1f, 1f));
            myCharacter.tag = "Player";

            // skins!!
            ImpSkinSetup.BuildTheFuckingSkins();



            // display character

            characterDisplay = PrefabAPI.InstantiateClone(myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "ImpDisplay");
            // Overwrites the 1.7 scale inherited from the model base rather than multiplying it,
            // leaving 1.1.
            characterDisplay.transform.localScale = Vector3.one * 1.1f;
            // Adds a NetworkIdentity component to the display clone.
            characterDisplay.AddComponent<NetworkIdentity>();
            // The true argument includes inactive children, so every AimAnimator on the display
            // model is removed.
            foreach (AimAnimator component in characterDisplay.GetComponentsInChildren<AimAnimator>(true))
            {
                UnityEngine.Object.Destroy(component);
            }

            // camera
            var ImpCam = ScriptableObject.CreateInstance<CharacterCameraParams>();
            // A separate camera asset: pitch is limited to ±75 degrees and the ideal position is
            // 1.5 units up and 10 back from the pivot.
            ImpCam.name = "ImpCam";
            ImpCam.data.minPitch = -75f;
            ImpCam.data.maxPitch = 75f;
            ImpCam.data.wallCushion = 0.1f;
            ImpCam.data.pivotVerticalOffset = 0.0f;
            ImpCam.data.idealLocalCameraPos = new Vector3(0.0f, 1.5f, -10f);
            myCharacter.GetComponent<CameraTargetParams>().cameraParams = ImpCam;

            // make simulacrum put us on the training dummies
            KinematicCharacterMotor motorComponent = myCharacter.GetComponent<KinematicCharacterMotor>();
            motorComponent.playerCharacter = true;
            // increase motor size
            foreach (KinematicCharacterMotor component in myCharacter.GetComponentsInChildren<KinematicCharacterMotor>())
            {
                // Radius is multiplied by 1.6 and height by 1.4, so radius 0.5 and height 2 become
                // 0.8 and 2.8; the vertical offset is set to 0.
                component.SetCapsuleDimensions(component.Capsule.radius * 1.6f, component.Capsule.height * 1.4f, 0.0f);
            }

            // finish
            myCharacter.GetComponent<DeathRewards>().logUnlockableDef = null;

            // body
            CharacterBody bodyComponent = myCharacter.GetComponent<CharacterBody>();
            // Clears the current spread bloom; false allows it to go down as well as up.
            bodyComponent.SetSpreadBloom(0f, false);
            // Spread curve and decay time are copied from the Commando body, which is loaded
            // twice, once per line.
            bodyComponent.spreadBloomCurve = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion().GetComponent<CharacterBody>().spreadBloomCurve;
            bodyComponent.spreadBloomDecayTime = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion().GetComponent<CharacterBody>().spreadBloomDecayTime;
            // Renames the body's GameObject; baseNameToken is the language key used for its
            // display name.
            bodyComponent.name = "Imp_Survivor";
            bodyComponent.subtitleNameToken = "Imp";
            bodyComponent.baseNameToken = "Imp_Survivor";
            // The body component's GameObject is the root, so this sets the same tag as the line
            // that tagged myCharacter above.
            bodyComponent.tag = "Player";


            // body flags
            bodyComponent.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            // Replaces all inherited flags with ImmuneToExecutes. Level values are added per level
            // above 1: base 110 with growth 33 gives 176 max health at level 3.
            bodyComponent.baseMaxHealth = Imp.baseHealth.Value;
            bodyComponent.levelMaxHealth = Imp.healthGrowth.Value;
            bodyComponent.baseRegen = Imp.baseRegen.Value;
            bodyComponent.levelRegen = Imp.regenGrowth.Value;
            bodyComponent.baseDamage = Imp.baseDamage.Value;
            bodyComponent.levelDamage = Imp.damageGrowth.Value;
            bodyComponent.baseArmor = Imp.baseArmor.Value;
            bodyComponent.baseJumpPower = Imp.baseJumpPower.Value;
            // A 1% crit chance and a fixed base move speed of 8; neither comes from config.
            bodyComponent.baseCrit = 1;
            bodyComponent.baseMoveSpeed = 8;

            // new environment
            bodyComponent.preferredPodPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Croco/CrocoBody.prefab").WaitForCompletion().GetComponent<CharacterBody>().preferredPodPrefab;
            bodyComponent.levelMoveSpeed = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Loader/LoaderBody.prefab").WaitForCompletion().GetComponent<CharacterBody>().levelMoveSpeed;
            bodyComponent.sprintingSpeedMultiplier = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Loader/LoaderBody.prefab").WaitForCompletion().GetComponent<CharacterBody>().sprintingSpeedMultiplier;
            // Sets the cloned CharacterMotor's mass to 125.
            myCharacter.GetComponent<CharacterMotor>().mass = 125f;

            // codebase stuff
            EntityStateMachine stateMachine = myCharacter.GetComponent<CharacterBody>().GetComponent<EntityStateMachine>();
            // GetComponent returns the first EntityStateMachine on the body; ImpMain becomes its
            // main state and adds the primary swap and crosshair override.
            stateMachine.mainStateType = new EntityStates.SerializableEntityStateType(typeof(ImpMain));
            ImpPrefab = myCharacter;

            // Creating survivor def
            SurvivorDef ImpSurv = ScriptableObject.CreateInstance<SurvivorDef>();
            // The name and description token link this SurvivorDef to the body and to the text
            // registered in TokenSetup.
            ImpSurv.cachedName = "Imp_Survivor";
            ImpSurv.descriptionToken = "Imp_Description";


            // CHAR_COLOR SECTION //
            ImpSurv.primaryColor = CHAR_COLOR;

            // PREFABS SECTION
            ImpSurv.bodyPrefab = myCharacter;
            // The display prefab is the clone stripped of its AimAnimator components.
            ImpSurv.displayPrefab = characterDisplay;

            // BALANCE SECTION
            ImpSurv.desiredSortPosition = 21;

            // VISIBILITY SECTION //
            if (!Imp.enabled.Value)
            {
                // The survivor stays registered but is hidden whenever the enabled entry is false.
                ImpSurv.hidden = true;
            }

            // Register Assets 
            Loader.entityStates.Add(typeof(ImpMain));
            // ImpMain, the SurvivorDef and the body are queued together so they are all registered
            // with the same content.
            Loader.survivorDefs.Add(ImpSurv);
            Loader.bodyPrefabs.Add(myCharacter);
        }


        /// <summary>
        /// Removes the cloned monster's skill slots, then rebuilds primary, secondary, utility and
        /// special before the passive.
        /// </summary>
        internal static void SkillSetup()
        {
            GenericSkill[] skills = myCharacter.GetComponentsInChildren<GenericSkill>();
            for (int i = 0; i < skills.Length; i++)
            {
                // DestroyImmediate takes effect at once, so the old GenericSkills are gone before
                // the setup methods add new ones in the same frame.
                UnityEngine.Object.DestroyImmediate(skills[i]);
            }

            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
            PassiveSetup();
        }

        #endregion

        #region Staggered Setup

        /// <summary>
        /// Builds a two-variant primary family: index 0 runs BleedDistance and index 1 runs
        /// BleedMelee. ImpMain relies on that order when it swaps.
        /// </summary>
        internal static void PrimarySetup()
        {
            SkillLocator sls = myCharacter.GetComponent<SkillLocator>();

            // SKILLDEF
            var ImpPrim1 = ScriptableObject.CreateInstance<SkillDef>();
            ImpPrim1.activationState = new SerializableEntityStateType(typeof(BleedDistance));
            ImpPrim1.activationStateMachineName = "Weapon";
            // With max stock, required stock and consumption all at 0, stock never blocks
            // activation, because 0 always meets 0.
            ImpPrim1.baseMaxStock = 0;
            ImpPrim1.baseRechargeInterval = 0f;
            ImpPrim1.beginSkillCooldownOnSkillEnd = true;
            ImpPrim1.canceledFromSprinting = false;
            ImpPrim1.fullRestockOnAssign = true;
            ImpPrim1.interruptPriority = InterruptPriority.Any;
            ImpPrim1.isCombatSkill = true;
            ImpPrim1.mustKeyPress = false;
            ImpPrim1.rechargeStock = 1;
            ImpPrim1.requiredStock = 0;
            ImpPrim1.cancelSprintingOnActivation = true;
            ImpPrim1.stockToConsume = 0;
            // Borrows the icon of the first primary variant of the Treebot body.
            ImpPrim1.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Treebot/TreebotBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().primary.skillFamily.variants[0].skillDef.icon;
            ImpPrim1.skillDescriptionToken = "PrimBleed1_DESCRIPTION";
            ImpPrim1.skillName = "PrimBleed1_NAME";
            ImpPrim1.skillNameToken = "PrimBleed1_NAME";
            ImpPrim1.keywordTokens = new string[]
            {
                "KEYWORD_ImpBleed",
                "KEYWORD_PrimSwitch"
            };
            // The asset name is separate from skillName; it names the ScriptableObject itself.
            ImpPrim1.name = "BleedPrimary1";

            // SKILL FAMILY CREATION //
            sls.primary = myCharacter.AddComponent<GenericSkill>();
            var ImpFamPrim = ScriptableObject.CreateInstance<SkillFamily>();
            ImpFamPrim.name = "ImpPrimaryFamily";
            ImpFamPrim.variants = new SkillFamily.Variant[1];
            // The family is attached by writing GenericSkill's _skillFamily field by reflection,
            // then read back through sls.primary.skillFamily, which is the same object as
            // ImpFamPrim.
            Reflection.SetFieldValue(sls.primary, "_skillFamily", ImpFamPrim);

            // The Variant's viewableNode is keyed by the skill name token.
            sls.primary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = ImpPrim1,
                viewableNode = new ViewablesCatalog.Node(ImpPrim1.skillNameToken, false, null)
            };

            // SKILLDEF
            var ImpPrim2 = ScriptableObject.CreateInstance<SkillDef>();
            ImpPrim2.activationState = new SerializableEntityStateType(typeof(BleedMelee));
            ImpPrim2.activationStateMachineName = "Weapon";
            ImpPrim2.baseMaxStock = 0;
            ImpPrim2.baseRechargeInterval = 0f;
            ImpPrim2.beginSkillCooldownOnSkillEnd = true;
            ImpPrim2.canceledFromSprinting = false;
            ImpPrim2.cancelSprintingOnActivation = true;
            ImpPrim2.fullRestockOnAssign = true;
            ImpPrim2.interruptPriority = InterruptPriority.Any;
            ImpPrim2.isCombatSkill = true;
            ImpPrim2.mustKeyPress = false;
            ImpPrim2.rechargeStock = 1;
            ImpPrim2.requiredStock = 0;
            ImpPrim2.stockToConsume = 0;
            ImpPrim2.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Croco/CrocoBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().primary.skillFamily.variants[0].skillDef.icon;
            ImpPrim2.skillDescriptionToken = "PrimBleed2_DESCRIPTION";
            ImpPrim2.skillName = "PrimBleed2_NAME";
            ImpPrim2.skillNameToken = "PrimBleed2_NAME";
            ImpPrim2.keywordTokens = new string[]
            {
                "KEYWORD_ImpBleed",
                "KEYWORD_PrimSwitch"
            };
            // Every setting except the state, icon, tokens and asset name matches the first
            // primary, so switching keeps the same stock and interrupt rules.
            ImpPrim2.name = "BleedPrimary2";

            // ADD SKILL VARIANTS
            // increase the size of the variants array by 1
            Array.Resize(ref ImpFamPrim.variants, ImpFamPrim.variants.Length + 1);
            // add the new variant
            ImpFamPrim.variants[1] = new SkillFamily.Variant
            {
                skillDef = ImpPrim2,
                viewableNode = new ViewablesCatalog.Node(ImpPrim2.skillNameToken, false, null)
            };

            // REGISTER SKILLS
            Loader.entityStates.Add(typeof(BleedDistance));
            Loader.entityStates.Add(typeof(BleedMelee));
            // The family is queued as well as its defs.
            Loader.skillDefs.Add(ImpPrim1);
            Loader.skillDefs.Add(ImpPrim2);
            // Registering ImpFamPrim also covers the grown variants array, since Array.Resize
            // wrote the new array back into that family.
            Loader.skillFamilies.Add(ImpFamPrim);

        }

        /// <summary>
        /// Single-variant secondary: one stock, 5 s recharge counted from when BleedSec ends, and a
        /// fresh key press needed for each use.
        /// </summary>
        internal static void SecondarySetup()
        {
            SkillLocator sls = myCharacter.GetComponent<SkillLocator>();

            var ImpSec = ScriptableObject.CreateInstance<SkillDef>();
            ImpSec.activationState = new SerializableEntityStateType(typeof(BleedSec));
            ImpSec.activationStateMachineName = "Weapon";
            // Only one stock, so a second use has to wait out the full 5 s recharge.
            ImpSec.baseMaxStock = 1;
            ImpSec.baseRechargeInterval = 5f;
            ImpSec.beginSkillCooldownOnSkillEnd = true;
            ImpSec.canceledFromSprinting = false;
            ImpSec.fullRestockOnAssign = true;
            ImpSec.interruptPriority = InterruptPriority.PrioritySkill;
            ImpSec.isCombatSkill = true;
            ImpSec.mustKeyPress = true;
            ImpSec.rechargeStock = 1;
            ImpSec.requiredStock = 1;
            ImpSec.cancelSprintingOnActivation = true;
            ImpSec.stockToConsume = 1;
            // This icon is loaded from a prefab under the Junk path: variant 0 of that Bandit
            // body's primary family.
            ImpSec.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Junk/Bandit/BanditBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().primary.skillFamily.variants[0].skillDef.icon;
            ImpSec.skillDescriptionToken = "SecBleed1_DESCRIPTION";
            ImpSec.skillName = "SecBleed1_NAME";
            ImpSec.skillNameToken = "SecBleed1_NAME";
            ImpSec.keywordTokens = new string[]
            {
                "KEYWORD_ImpBleed",
                "KEYWORD_Release",
            };
            // Names the SkillDef asset; skillNameToken is what ImpMain and the tooltips use.
            ImpSec.name = "BleedSecondary";

            sls.secondary = myCharacter.AddComponent<GenericSkill>();
            var ImpFamSec = ScriptableObject.CreateInstance<SkillFamily>();
            ImpFamSec.name = "ImpSecondaryFamily";
            ImpFamSec.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue(sls.secondary, "_skillFamily", ImpFamSec);

            sls.secondary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = ImpSec,
                viewableNode = new ViewablesCatalog.Node(ImpSec.skillNameToken, false, null)
            };

            Loader.entityStates.Add(typeof(BleedSec));
            Loader.skillDefs.Add(ImpSec);
            // Each slot's family is queued as well as its skill defs.
            Loader.skillFamilies.Add(ImpFamSec);

        }

        /// <summary>
        /// Blink - Shadow Blink
        /// </summary>
        internal static void UtilitySetup()
        {
            // Both utility variants have 2 charges and refill one every 4 s, starting as soon as a
            // charge is spent. Using both back to back returns the first after 4 s and the second
            // after 8 s.
            SkillLocator sls = myCharacter.GetComponent<SkillLocator>();
            // FIRST SKILLDEF
            var ImpUtil1 = ScriptableObject.CreateInstance<SkillDef>();
            ImpUtil1.activationState = new SerializableEntityStateType(typeof(BleedUtil));
            ImpUtil1.activationStateMachineName = "Weapon";
            // baseMaxStock 2 lets two blinks be used back to back.
            ImpUtil1.baseMaxStock = 2;
            ImpUtil1.baseRechargeInterval = 4f;
            ImpUtil1.beginSkillCooldownOnSkillEnd = false;
            ImpUtil1.canceledFromSprinting = false;
            ImpUtil1.fullRestockOnAssign = true;
            ImpUtil1.interruptPriority = InterruptPriority.PrioritySkill;
            // This variant alone is flagged as non-combat; Shadow Blink is a combat skill.
            ImpUtil1.isCombatSkill = false;
            ImpUtil1.mustKeyPress = true;
            ImpUtil1.rechargeStock = 1;
            ImpUtil1.requiredStock = 1;
            ImpUtil1.cancelSprintingOnActivation = true;
            ImpUtil1.stockToConsume = 1;
            // Icons are variant 1 here and variant 0 below of the Commando utility family, so that
            // family needs at least two entries.
            ImpUtil1.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().utility.skillFamily.variants[1].skillDef.icon;
            ImpUtil1.skillDescriptionToken = "UtilBleed1_DESCRIPTION";
            ImpUtil1.skillName = "UtilBleed1_NAME";
            ImpUtil1.skillNameToken = "UtilBleed1_NAME";
            ImpUtil1.keywordTokens = new string[]
            {
                "KEYWORD_ImpBleed",
                "KEYWORD_Aimdir",
                "KEYWORD_Slashbuff",
                "KEYWORD_Blink"
            };
            // Asset name of the first utility SkillDef.
            ImpUtil1.name = "BleedUtility1";

            // SKILL FAMILY CREATION //
            sls.utility = myCharacter.AddComponent<GenericSkill>();
            var ImpFamUtil = ScriptableObject.CreateInstance<SkillFamily>();
            ImpFamUtil.name = "ImpUtilFamily";
            ImpFamUtil.variants = new SkillFamily.Variant[1];
            // Attached through the private _skillFamily field because the slot is newly added and
            // has no family yet.
            Reflection.SetFieldValue(sls.utility, "_skillFamily", ImpFamUtil);

            sls.utility.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = ImpUtil1,
                viewableNode = new ViewablesCatalog.Node(ImpUtil1.skillNameToken, false, null)
            };

            // SECOND SKILLDEF
            var ImpUtil2 = ScriptableObject.CreateInstance<SkillDef>();
            // Differs from the first utility only in state, combat flag, icon, tokens and asset
            // name.
            ImpUtil2.activationState = new SerializableEntityStateType(typeof(BleedUtil2));
            ImpUtil2.activationStateMachineName = "Weapon";
            ImpUtil2.baseMaxStock = 2;
            ImpUtil2.baseRechargeInterval = 4f;
            ImpUtil2.beginSkillCooldownOnSkillEnd = false;
            ImpUtil2.canceledFromSprinting = false;
            ImpUtil2.fullRestockOnAssign = true;
            ImpUtil2.interruptPriority = InterruptPriority.PrioritySkill;
            // Unlike Blink, this variant counts as a combat skill.
            ImpUtil2.isCombatSkill = true;
            ImpUtil2.mustKeyPress = true;
            ImpUtil2.rechargeStock = 1;
            ImpUtil2.requiredStock = 1;
            ImpUtil2.cancelSprintingOnActivation = true;
            ImpUtil2.stockToConsume = 1;
            ImpUtil2.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().utility.skillFamily.variants[0].skillDef.icon;
            ImpUtil2.skillDescriptionToken = "UtilBleed2_DESCRIPTION";
            ImpUtil2.skillName = "UtilBleed2_NAME";
            ImpUtil2.skillNameToken = "UtilBleed2_NAME";
            ImpUtil2.keywordTokens = new string[]
            {
                "KEYWORD_ImpBleed",
                "KEYWORD_Shadow",
                "KEYWORD_Slashbuff",
                "KEYWORD_Blink"
            };
            ImpUtil2.name = "BleedUtility2";

            // ADD SKILL VARIANTS
            // increase the size of the variants array by 1
            Array.Resize(ref ImpFamUtil.variants, ImpFamUtil.variants.Length + 1);
            // add the new variant
            ImpFamUtil.variants[1] = new SkillFamily.Variant
            {
                skillDef = ImpUtil2,
                viewableNode = new ViewablesCatalog.Node(ImpUtil2.skillNameToken, false, null)
            };

            // REGISTER SKILLS
            Loader.entityStates.Add(typeof(BleedUtil));
            // Both utility states are queued even though only one variant is equipped at a time.
            Loader.entityStates.Add(typeof(BleedUtil2));
            Loader.skillDefs.Add(ImpUtil1);
            Loader.skillDefs.Add(ImpUtil2);
            // One family holds both utility variants, grown from 1 to 2 entries above.
            Loader.skillFamilies.Add(ImpFamUtil);

        }

        /// <summary>
        /// swap between red state
        /// </summary>
        internal static void SpecialSetup()
        {
            // Single-variant special: one stock and a 7 s recharge that starts once BleedSpecial
            // ends.
            SkillLocator sls = myCharacter.GetComponent<SkillLocator>();

            var ImpSpec = ScriptableObject.CreateInstance<SkillDef>();
            ImpSpec.activationState = new SerializableEntityStateType(typeof(BleedSpecial));
            ImpSpec.activationStateMachineName = "Weapon";
            ImpSpec.baseMaxStock = 1;
            // The 7 s recharge starts only after the state ends, because
            // beginSkillCooldownOnSkillEnd is true.
            ImpSpec.baseRechargeInterval = 7f;
            ImpSpec.beginSkillCooldownOnSkillEnd = true;
            ImpSpec.canceledFromSprinting = false;
            ImpSpec.fullRestockOnAssign = true;
            ImpSpec.interruptPriority = InterruptPriority.PrioritySkill;
            ImpSpec.isCombatSkill = true;
            ImpSpec.mustKeyPress = true;
            ImpSpec.rechargeStock = 1;
            ImpSpec.requiredStock = 1;
            ImpSpec.cancelSprintingOnActivation = true;
            ImpSpec.stockToConsume = 1;
            // Borrows the icon of the first utility variant of the Captain body.
            ImpSpec.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Captain/CaptainBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().utility.skillFamily.variants[0].skillDef.icon;
            ImpSpec.skillDescriptionToken = "BleedSpecial1_DESCRIPTION";
            ImpSpec.skillName = "BleedSpecial1_NAME";
            ImpSpec.skillNameToken = "BleedSpecial1_NAME";
            ImpSpec.keywordTokens = new string[]
            {
                "KEYWORD_ImpBleed",
                "KEYWORD_Special1",
                "KEYWORD_Switch"
            };
            ImpSpec.name = "BleedSpecial";

            sls.special = myCharacter.AddComponent<GenericSkill>();
            var ImpFamSpec = ScriptableObject.CreateInstance<SkillFamily>();
            ImpFamSpec.name = "ImpSpecialFamily";
            ImpFamSpec.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue(sls.special, "_skillFamily", ImpFamSpec);

            sls.special.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = ImpSpec,
                viewableNode = new ViewablesCatalog.Node(ImpSpec.skillNameToken, false, null)
            };

            Loader.entityStates.Add(typeof(BleedSpecial));
            Loader.skillDefs.Add(ImpSpec);
            // The special family is queued alongside its single def.
            Loader.skillFamilies.Add(ImpFamSpec);

        }

        /// <summary>
        /// Only fills the passive slot's tokens and icon; there is no GenericSkill or state behind
        /// it.
        /// </summary>
        internal static void PassiveSetup()
        {
            SkillLocator sls = myCharacter.GetComponent<SkillLocator>();

            sls.passiveSkill.enabled = true;
            sls.passiveSkill.skillNameToken = "BleedPassive_NAME";
            sls.passiveSkill.skillDescriptionToken = "BleedPassive_DESCRIPTION";
            // Borrows the icon of the first secondary variant of the Treebot body.
            sls.passiveSkill.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Treebot/TreebotBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().secondary.skillFamily.variants[0].skillDef.icon;
        }

        #endregion

        #region Master Copy
        /// <summary>
        /// Clones the Commando monster master and points it at myCharacter, so AI-driven copies
        /// spawn the Imp body; myCharacter must already be set.
        /// </summary>
        internal static void CreateMaster()
        {
            // The loaded master is cloned, leaving the game's Commando master prefab unchanged.
            doppelganger = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoMonsterMaster.prefab").WaitForCompletion(), "ImpSurvivorMaster");

            // Character Master
            doppelganger.GetComponent<CharacterMaster>().bodyPrefab = myCharacter;
            // Queued so the master is registered together with the body prefab.
            Loader.masterPrefabs.Add(doppelganger);
        }
        #endregion

        #region Assets
        /// <summary>
        /// Builds only the Imp_Description token; switchKey must be bound because it is read here.
        /// </summary>
        internal static void TokenSetup()
        {
            // Description

            string desc = "The Imp is an assassin, that is able to teleport to the Red Plane and gains invisibility." + Environment.NewLine + Environment.NewLine;

            // KeyboardShortcut.ToString supplies the key text, which is fixed into the description
            // at this point.
            desc += "The Imp relies on his mobility, so use your teleporting skills to evade attacks. Try to keep up as many Bleed stacks on enemies for more damage and additional health generation. The skills have variations that can be changed on the run. The primary skill can be switched by pressing " + switchKey.Value.ToString() + "."
             + Environment.NewLine + Environment.NewLine + Environment.NewLine;

            // An assignment inside the condition: it stores the chainloader lookup in
            // IsScrollableLobbyUILoaded and branches on that same value.
            if (IsScrollableLobbyUILoaded = BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey("com.KingEnderBrine.ScrollableLobbyUI") == true)
            {
                // Appended only when the lobby-scrolling plugin is loaded; otherwise the
                // description is just the two intro paragraphs.
                desc += "<style=cIsUtility>Primary</style>" + Environment.NewLine;
                desc += "<style=cIsHealth>Void Spikes / Void Claws:</style> (0,5s base duration)"
                     + Environment.NewLine + "Throw two Void Spikes, dealing <style=cIsDamage>2x 75% damage</style> or rend your enemies with sharp claws, dealing 2x 120% damage."
                     + Environment.NewLine + "- Press " + switchKey.Value.ToString() + " key to switch between the two primary skills for either going range or melee"
                     + Environment.NewLine + Environment.NewLine + Environment.NewLine;

                desc += "<style=cIsUtility>Secondary</style>" + Environment.NewLine;
                desc += "<style=cIsHealth>Void Burst:</style> (0-2s base duration - 5s cooldown)"
                     + Environment.NewLine + "Fire a burst of Void Spikes dealing <style=cIsDamage>5x 75% damage</style> or charge a piercing laser that deals <style=cIsDamage>5x 75%damage</style>."
                     + Environment.NewLine + "- When releasing the button before fully charging, you will fire the void spikes"
                     + Environment.NewLine + "- When charged (2s base duration - 0,5s min duration) you will fire a piercing laser"
                     + Environment.NewLine + Environment.NewLine + Environment.NewLine;


                desc += "<style=cIsUtility>Utility</style>" + Environment.NewLine;
                desc += "<style=cIsHealth>Blink:</style> (... - 4s cooldown)" + Environment.NewLine
                     + "Teleport forward, while leaving a Void Spike behind. Stun enemies and deal <style=cIsDamage>100% damage</style> when reappearing."
                     + Environment.NewLine + "- You can teleport into any direction you're aiming" + Environment.NewLine + Environment.NewLine;

                desc += "<style=cIsHealth>Shadow Blink:</style> (... - 4s cooldown)" + Environment.NewLine
                     + "Teleport forward, while leaving a Void Spike behind. Stun enemies and deal <style=cIsDamage>100% damage</style> when reappearing."
                     + Environment.NewLine + "- You are only able to teleport on the ground, but you can teleport through enemies" + Environment.NewLine + Environment.NewLine + Environment.NewLine;

                desc += "<style=cIsUtility>Special</style>" + Environment.NewLine;
                desc += "<style=cIsHealth>Red Plane:</style>(2,5s base duration - 7s cooldown)" + Environment.NewLine
                     + "Angrily smash your claws against the ground, dealing <style=cIsDamage>5x 150% damage</style> or temporarily return to the Red Plane for 2,5 seconds and reappear in a brilliant flash of red, dealing <style=cIsDamage>1000% damage</style>."
                     + Environment.NewLine + "- Holding down the skill button will teleport you to the Red Plane."
                     + Environment.NewLine + "- When just quickly pressing skill button and instantly releasing, you will instead start the pound attack" + Environment.NewLine;
            }
            // Registered once, so later changes to switchKey leave this text unchanged.
            LanguageAPI.Add("Imp_Description", desc);
        }

        #endregion
    }
}
