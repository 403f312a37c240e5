/*
 * Turns the game's Lemurian monster prefab into a playable survivor at load time, with its body,
 * lobby display, skills, description text and an AI master. LemurianSetup writes the description
 * token, then LemurianSurvivor clones and tunes the body and display, then SkillSetup strips the
 * cloned skills and installs new primary, secondary, utility, special and passive skills, and
 * finally CreateMaster builds an AI master around the body. Every step after the first reads the
 * static myCharacter set by LemurianSurvivor, so that order has to hold. The config entries must
 * be bound before setup runs, because their values are read and copied during it. The survivor,
 * body, master, skill definitions, skill families and entity-state types are added to Loader's
 * static lists and are not registered directly here.
 */
using BepInEx.Configuration;
using BepInEx.Bootstrap;
using EntityStates;
using KinematicCharacterController;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Networking;

namespace Lemurian
{
    /// <summary>
    /// All members are static, so the prefabs, config handles and flags exist once per process and
    /// are shared by every setup method below.
    /// </summary>
    public class Lemurian
    {
        /// <summary>
        /// These are null until LemurianSetup runs. myCharacter is the body prefab,
        /// characterDisplay is the character-select copy of its model, and doppelganger is the AI
        /// master clone that spawns myCharacter.
        /// </summary>
        public static GameObject myCharacter, characterDisplay, doppelganger;
        /// <summary>
        /// Camera settings created in LemurianSurvivor and given to the body's CameraTargetParams.
        /// They are an instance created at runtime, not an asset loaded from disk.
        /// </summary>
        public static CharacterCameraParams LemCam;
        public static string Skin2;

        /// <summary>
        /// These config values are read once, in LemurianSurvivor, and copied into the
        /// CharacterBody. Changing them after setup does not change the prefab. They must be bound
        /// before LemurianSetup runs, or reading .Value throws.
        /// </summary>
        public static ConfigEntry<float> baseHealth, healthGrowth, baseArmor;

        public static ConfigEntry<float> baseDamage, damageGrowth;

        public static ConfigEntry<float> baseRegen, regenGrowth;

        public static ConfigEntry<float> baseJumpPower;

        /// <summary>
        /// Read only in TokenSetup, where its current value is concatenated into the description
        /// string.
        /// </summary>
        public static ConfigEntry<KeyboardShortcut> switchKey;

        /// <summary>
        /// Set to the same object as myCharacter, so the two fields always refer to one prefab. The
        /// SurvivorDef takes its body from this field.
        /// </summary>
        public static GameObject LemurianPrefab;

        /// <summary>
        /// Entry point. TokenSetup runs first because it does not depend on any prefab. The other
        /// three calls must keep their order: SkillSetup and CreateMaster both read myCharacter,
        /// which only LemurianSurvivor assigns.
        /// </summary>
        internal static void LemurianSetup()
        {
            TokenSetup();
            LemurianSurvivor();
            SkillSetup();
            CreateMaster();
        }

        /// <summary>
        /// Linear RGB in the 0–1 range, roughly bytes 200, 75 and 15. Its only use here is the
        /// SurvivorDef's primaryColor.
        /// </summary>
        private static readonly Color CHAR_COLOR = new Color(0.78431374f, 0.29411766f, 0.05882353f);

        public static float lastSwitchLoopCount = 0;

        internal static void LemurianSurvivor()
        {
            // Loads the vanilla Lemurian body synchronously and clones it with PrefabAPI under a
            // new name. All later edits change the clone, not the game's own prefab.
            myCharacter = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Lemurian/LemurianBody.prefab").WaitForCompletion(), "Lemurian_Survivor");
            // Scales the model to 80% of its size without touching the root, so colliders and the
            // motor capsule keep their own sizes. The capsule is resized separately below.
            myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.localScale = Vector3.one * 0.8f;
            // Adding a zero vector to the root's forward vector leaves just that forward vector.
            // Translate with no Space argument moves in the model base's local space, so the model
            // shifts one unit along that axis relative to the body root.
            myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.Translate(new Vector3(0f, 0f, 0f) + myCharacter.transform.forward);
            // Moves the point that aim rays and projectiles start from 0.15 up and 0.8 forward in
            // its own local axes. This keeps shots in line with the shrunk, offset model.
            myCharacter.GetComponent<CharacterBody>().aimOriginTransform.Translate(new Vector3(0f, .15f, .8f));
            // With hit-stun off, the SetStateOnHurt component will not stagger the body into a
            // stun state from damage.
            myCharacter.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
            myCharacter.tag = "Player";
            // Pitch is clamped to ±60 degrees. The ideal camera position is 2 units up and 9
            // behind the pivot, and wallCushion keeps the camera 0.1 away from geometry it
            // collides with.
            LemCam = ScriptableObject.CreateInstance<CharacterCameraParams>();
            LemCam.name = "LemCam";
            LemCam.data.minPitch = -60f;
            LemCam.data.maxPitch = 60f;
            LemCam.data.wallCushion = 0.1f;
            LemCam.data.pivotVerticalOffset = 0f;
            LemCam.data.idealLocalCameraPos = new Vector3(0f, 2f, -9f);
            myCharacter.GetComponent<CameraTargetParams>().cameraParams = LemCam;

            // Only the root motor is flagged as a player character. The loop below covers every
            // motor in the hierarchy, the root included.
            KinematicCharacterMotor bodyMotor = myCharacter.GetComponent<KinematicCharacterMotor>();
            bodyMotor.playerCharacter = true;

            // Widens each motor's capsule by 20% and keeps the height, with a vertical offset of
            // 0. For example, a radius of 1.0 becomes 1.2 while the height stays the same. The
            // motor is also re-enabled after the resize.
            foreach (KinematicCharacterMotor motor in myCharacter.GetComponentsInChildren<KinematicCharacterMotor>())
            {
                motor.SetCapsuleDimensions(motor.Capsule.radius * 1.2f, motor.Capsule.height * 1f, 0f);
                motor.enabled = true;
            }
            // The root CapsuleCollider is force-enabled so the cloned body keeps a live physics
            // collider.
            CapsuleCollider collider = myCharacter.GetComponent<CapsuleCollider>();
            collider.enabled = true;
            // Clears the logbook unlockable that DeathRewards would otherwise give when this body
            // dies.
            myCharacter.GetComponent<DeathRewards>().logUnlockableDef = null;
            // The skin setup runs before the display is cloned at the next step, so any changes it
            // makes to the model are already in the copy.
            LemurianSkinSetup.BuildTheFuckingSkins();
            // The display is a clone of the model base only, without the body root. Its 0.8 scale
            // repeats the model scale set above, because the clone's root transform is the object
            // being scaled.
            characterDisplay = PrefabAPI.InstantiateClone(myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "LemurianDisplay");
            characterDisplay.transform.localScale = Vector3.one * 0.8f;
            // A NetworkIdentity is added because the clone does not get one from the model base.
            characterDisplay.AddComponent<NetworkIdentity>();
            // Passing true to the lookup also reaches inactive children. Destroy is deferred until
            // the end of the frame, so the components are still there for the rest of this method.
            foreach (AimAnimator aimAnimator in characterDisplay.GetComponentsInChildren<AimAnimator>(true))
            {
                UnityEngine.Object.Destroy(aimAnimator);
            }
            CharacterBody characterBody = myCharacter.GetComponent<CharacterBody>();
            // Spread bloom is reset to 0 without a network sync. The bloom curve and decay time
            // are then copied from the Commando body, so crosshair spread behaves like Commando's.
            characterBody.SetSpreadBloom(0f, false);
            characterBody.spreadBloomCurve = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion().GetComponent<CharacterBody>().spreadBloomCurve;
            characterBody.spreadBloomDecayTime = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion().GetComponent<CharacterBody>().spreadBloomDecayTime;
            characterBody.name = "Lemurian_Survivor";
            characterBody.baseNameToken = "Lemurian_Survivor";
            characterBody.subtitleNameToken = "Master of Fire";
            characterBody.tag = "Player";
            // This assignment replaces all the flags cloned from the Lemurian prefab with just
            // ImmuneToExecutes.
            characterBody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            // Base and per-level stats come from config. Because autoCalculateLevelStats is set
            // below, the level values feed into the game's per-level growth.
            characterBody.baseMaxHealth = baseHealth.Value;
            characterBody.levelMaxHealth = healthGrowth.Value;
            characterBody.baseRegen = baseRegen.Value;
            characterBody.levelRegen = regenGrowth.Value;
            characterBody.baseDamage = baseDamage.Value;
            characterBody.levelDamage = damageGrowth.Value;
            characterBody.baseArmor = baseArmor.Value;
            characterBody.baseJumpPower = baseJumpPower.Value;
            // A base crit chance of 1 means 1% crit before items.
            characterBody.baseCrit = 1;
            // Acceleration and move speed are fixed literals. Level move-speed growth and the
            // sprint multiplier are copied from the Loader survivor's body prefab two lines below.
            characterBody.baseAcceleration = 80f;
            characterBody.baseMoveSpeed = 7f;
            characterBody.autoCalculateLevelStats = true;
            // "LoaderBody" here is the vanilla survivor prefab, not the mod's Loader class that
            // holds the lists and the LemPod config. Each line loads the prefab again through
            // WaitForCompletion.
            characterBody.levelMoveSpeed = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Loader/LoaderBody.prefab").WaitForCompletion().GetComponent<CharacterBody>().levelMoveSpeed;
            characterBody.sprintingSpeedMultiplier = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Loader/LoaderBody.prefab").WaitForCompletion().GetComponent<CharacterBody>().sprintingSpeedMultiplier;
            // Mass is set on the CharacterMotor. A higher mass means knockback forces move the
            // body less.
            myCharacter.GetComponent<CharacterMotor>().mass = 175f;
            // The two branches cover both values of the LemPod flag. When it is true the mod's own
            // pod prefab is used, and when it is false the Acrid body's pod is reused.
            if (Loader.LemPod.Value == true)
            {
                characterBody.preferredPodPrefab = LemPrefabs.LemPodprefab;
            }
            else if (Loader.LemPod.Value == false)
            {
                characterBody.preferredPodPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Croco/CrocoBody.prefab").WaitForCompletion().GetComponent<CharacterBody>().preferredPodPrefab;
            }
            // GetComponent returns the first EntityStateMachine on the root. Its mainStateType is
            // what that machine falls back to when no other state is active, so LemurianMain
            // drives normal movement.
            EntityStateMachine stateMachine = myCharacter.GetComponent<CharacterBody>().GetComponent<EntityStateMachine>();
            stateMachine.mainStateType = new SerializableEntityStateType(typeof(LemurianMain));

            // The horns component is added to both the body and the display. The display was
            // cloned before this point, so it would not get the component any other way.
            myCharacter.AddComponent<Horns.ApplyLemurianHorns>();
            characterDisplay.AddComponent<Horns.ApplyLemurianHorns>();

            // The survivor definition and the Loader lists receive this same object. The two
            // fields hold one reference, not separate copies.
            LemurianPrefab = myCharacter;

            // The description token points at the string that TokenSetup registers with
            // LanguageAPI, and the display prefab is the clone made above. A larger
            // desiredSortPosition places the survivor later in the character-select ordering.
            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.cachedName = "Lemurian_Survivor";
            survivorDef.descriptionToken = "Lemurian_Description";
            survivorDef.primaryColor = CHAR_COLOR;
            survivorDef.bodyPrefab = LemurianPrefab;
            survivorDef.displayPrefab = characterDisplay;
            survivorDef.outroFlavorToken = "LEMURIAN_ENDING";
            survivorDef.mainEndingEscapeFailureFlavorToken = "LEMURIAN_FAIL_ENDING";
            survivorDef.desiredSortPosition = 20f;

            // Switch and LemurianMain are registered here because LemurianSurvivor is where this
            // body's own states are set up. The skill states are registered in their own setup
            // methods.
            Loader.entityStates.Add(typeof(LemurianMain));
            Loader.entityStates.Add(typeof(Switch));
            Loader.survivorDefs.Add(survivorDef);
            Loader.bodyPrefabs.Add(myCharacter);
        }

        /// <summary>
        /// Removes every GenericSkill on the body and its children, then rebuilds the four skill
        /// slots and the passive. DestroyImmediate is used so the old components are gone before
        /// each setup method adds new GenericSkill components. Plain Destroy would leave them in
        /// place until the end of the frame.
        /// </summary>
        internal static void SkillSetup()
        {
            foreach (GenericSkill genericSkill in myCharacter.GetComponentsInChildren<GenericSkill>())
            {
                UnityEngine.Object.DestroyImmediate(genericSkill);
            }
            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();

            // Each setup method adds one GenericSkill to the body root and assigns it to its
            // SkillLocator slot. The order decides the component order on the body, not which slot
            // each skill lands in.
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
            PassiveSetup();
        }

        /// <summary>
        /// Builds the primary family with three variants. In each block a SkillDef is configured,
        /// the family array is grown by one, and a Variant is written at the new last index.
        /// Variant 0 is what the slot uses unless the loadout picks another.
        /// </summary>
        internal static void PrimarySetup()
        {
            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();
            SkillDef primary1 = ScriptableObject.CreateInstance<SkillDef>();
            primary1.activationState = new SerializableEntityStateType(typeof(Primary1));
            primary1.activationStateMachineName = "Weapon";
            // All stock fields are 0, so no stock is ever consumed or required and the 0-second
            // recharge never gates use. Firing is limited only by the Primary1 state's own
            // duration.
            primary1.baseMaxStock = 0;
            primary1.baseRechargeInterval = 0f;
            primary1.beginSkillCooldownOnSkillEnd = true;
            primary1.canceledFromSprinting = false;
            primary1.fullRestockOnAssign = true;
            primary1.interruptPriority = InterruptPriority.Any;
            primary1.isCombatSkill = true;
            primary1.mustKeyPress = false;
            primary1.cancelSprintingOnActivation = true;
            primary1.rechargeStock = 1;
            primary1.requiredStock = 0;
            primary1.stockToConsume = 0;
            // The icon is borrowed from the Mage body's first primary variant. This depends on
            // that vanilla prefab having a SkillLocator whose primary family has at least one
            // variant.
            primary1.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Mage/MageBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().primary.skillFamily.variants[0].skillDef.icon;
            primary1.skillDescriptionToken = "Primary1_DESCRIPTION";
            primary1.skillName = "Primary1_NAME";
            primary1.skillNameToken = "Primary1_NAME";
            primary1.keywordTokens = new string[] { "IgniteKeyword" };
            primary1.name = "LemurianPrimary1";
            // The skill slot is a new component on the body root. The family must be attached
            // before variants are written through skillLocator.primary.skillFamily.
            skillLocator.primary = myCharacter.AddComponent<GenericSkill>();
            skillLocator.primary.skillName = "LemurianPrimary";
            SkillFamily primary1Family = ScriptableObject.CreateInstance<SkillFamily>();
            primary1Family.name = "LemurianPrimaryFamily";
            primary1Family.variants = new SkillFamily.Variant[1];
            // The family is written to the private backing field by reflection through
            // R2API.Utils, because skillFamily is only read through its property here. The
            // variants must be set after this call, since the next statement reaches the array
            // through that property.
            skillLocator.primary.SetFieldValue("_skillFamily", primary1Family);
            // The Variant's viewable node is named by the skill's name token and is not marked as
            // a folder.
            skillLocator.primary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = primary1,
                viewableNode = new ViewablesCatalog.Node(primary1.skillNameToken, false, null)
            };

            SkillDef primary2 = ScriptableObject.CreateInstance<SkillDef>();
            primary2.activationState = new SerializableEntityStateType(typeof(Primary2));
            primary2.activationStateMachineName = "Weapon";
            primary2.baseMaxStock = 0;
            primary2.baseRechargeInterval = 0f;
            primary2.beginSkillCooldownOnSkillEnd = true;
            primary2.canceledFromSprinting = false;
            primary2.fullRestockOnAssign = true;
            primary2.interruptPriority = InterruptPriority.Any;
            primary2.isCombatSkill = true;
            primary2.mustKeyPress = false;
            // Unlike Primary1, this variant consumes one stock per use and does not cancel
            // sprinting when it starts, so the body can keep sprinting while it fires.
            primary2.cancelSprintingOnActivation = false;
            primary2.rechargeStock = 1;
            primary2.requiredStock = 0;
            primary2.stockToConsume = 1;
            primary2.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Croco/CrocoBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().special.skillFamily.variants[0].skillDef.icon;
            primary2.skillDescriptionToken = "Primary2_DESCRIPTION";
            primary2.skillName = "Primary2_NAME";
            primary2.skillNameToken = "Primary2_NAME";
            primary2.keywordTokens = new string[] { "Prim2Keyword" };
            primary2.name = "LemurianPrimary2";
            // Array.Resize allocates a new array and assigns it back to the family's field. The
            // slot holds the family object rather than the array, so it sees the new array. The
            // written index must equal the old length: 1 becomes 2, then slot [1] is filled.
            Array.Resize(ref primary1Family.variants, primary1Family.variants.Length + 1);
            primary1Family.variants[1] = new SkillFamily.Variant
            {
                skillDef = primary2,
                viewableNode = new ViewablesCatalog.Node(primary2.skillNameToken, false, null)
            };

            SkillDef primary3 = ScriptableObject.CreateInstance<SkillDef>();
            primary3.activationState = new SerializableEntityStateType(typeof(Primary3));
            primary3.activationStateMachineName = "Weapon";
            primary3.baseMaxStock = 0;
            primary3.baseRechargeInterval = 0f;
            primary3.beginSkillCooldownOnSkillEnd = true;
            // This is the only primary with canceledFromSprinting set, so starting to sprint
            // interrupts the Primary3 state.
            primary3.canceledFromSprinting = true;
            primary3.fullRestockOnAssign = true;
            primary3.interruptPriority = InterruptPriority.Any;
            primary3.isCombatSkill = true;
            primary3.mustKeyPress = false;
            primary3.cancelSprintingOnActivation = true;
            primary3.rechargeStock = 1;
            primary3.requiredStock = 0;
            primary3.stockToConsume = 1;
            primary3.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().secondary.skillFamily.variants[0].skillDef.icon;
            primary3.skillDescriptionToken = "Primary3_DESCRIPTION";
            primary3.skillName = "Primary3_NAME";
            primary3.skillNameToken = "Primary3_NAME";
            primary3.keywordTokens = new string[] { "Prim3Keyword" };
            primary3.name = "LemurianPrimary3";
            Array.Resize(ref primary1Family.variants, primary1Family.variants.Length + 1);
            primary1Family.variants[2] = new SkillFamily.Variant
            {
                skillDef = primary3,
                viewableNode = new ViewablesCatalog.Node(primary3.skillNameToken, false, null)
            };

            // Each state type and definition is queued once in the Loader lists. The family is
            // queued once as well, and its variants go with it.
            Loader.entityStates.Add(typeof(Primary1));
            Loader.entityStates.Add(typeof(Primary2));
            Loader.entityStates.Add(typeof(Primary3));
            Loader.skillDefs.Add(primary1);
            Loader.skillDefs.Add(primary2);
            Loader.skillDefs.Add(primary3);
            Loader.skillFamilies.Add(primary1Family);
        }

        /// <summary>
        /// Follows the same build pattern as PrimarySetup, but every variant here needs and uses
        /// one stock and interrupts at PrioritySkill.
        /// </summary>
        internal static void SecondarySetup()
        {
            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();
            SkillDef secondary1 = ScriptableObject.CreateInstance<SkillDef>();
            secondary1.activationState = new SerializableEntityStateType(typeof(Secondary1));
            secondary1.activationStateMachineName = "Weapon";
            // With beginSkillCooldownOnSkillEnd false, the 5-second recharge starts when the skill
            // is activated, not when the Secondary1 state ends.
            secondary1.baseMaxStock = 1;
            secondary1.baseRechargeInterval = 5f;
            secondary1.beginSkillCooldownOnSkillEnd = false;
            secondary1.canceledFromSprinting = false;
            secondary1.fullRestockOnAssign = true;
            secondary1.interruptPriority = InterruptPriority.PrioritySkill;
            secondary1.isCombatSkill = true;
            // With mustKeyPress set, holding the button does not recast after the cooldown. Each
            // use needs a fresh press.
            secondary1.mustKeyPress = true;
            secondary1.cancelSprintingOnActivation = true;
            secondary1.rechargeStock = 1;
            secondary1.requiredStock = 1;
            secondary1.stockToConsume = 1;
            secondary1.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().primary.skillFamily.variants[0].skillDef.icon;
            secondary1.skillDescriptionToken = "Secondary1_DESCRIPTION";
            secondary1.skillName = "Secondary1_NAME";
            secondary1.skillNameToken = "Secondary1_NAME";
            secondary1.keywordTokens = new string[] { "IgniteKeyword", "Sec1Keyword" };
            secondary1.name = "LemurianSecondary1";
            skillLocator.secondary = myCharacter.AddComponent<GenericSkill>();
            skillLocator.secondary.skillName = "LemurianSecondary";
            SkillFamily secondary1Family = ScriptableObject.CreateInstance<SkillFamily>();
            secondary1Family.name = "LemurianSecondaryFamily";
            secondary1Family.variants = new SkillFamily.Variant[1];
            skillLocator.secondary.SetFieldValue("_skillFamily", secondary1Family);
            skillLocator.secondary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = secondary1,
                viewableNode = new ViewablesCatalog.Node(secondary1.skillNameToken, false, null)
            };

            SkillDef secondary2 = ScriptableObject.CreateInstance<SkillDef>();
            secondary2.activationState = new SerializableEntityStateType(typeof(Secondary2));
            secondary2.activationStateMachineName = "Weapon";
            secondary2.baseMaxStock = 1;
            secondary2.baseRechargeInterval = 5f;
            secondary2.beginSkillCooldownOnSkillEnd = false;
            secondary2.canceledFromSprinting = false;
            secondary2.fullRestockOnAssign = true;
            secondary2.interruptPriority = InterruptPriority.PrioritySkill;
            secondary2.isCombatSkill = true;
            secondary2.mustKeyPress = true;
            secondary2.cancelSprintingOnActivation = true;
            secondary2.rechargeStock = 1;
            secondary2.requiredStock = 1;
            secondary2.stockToConsume = 1;
            secondary2.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Captain/CaptainBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().primary.skillFamily.variants[0].skillDef.icon;
            secondary2.skillDescriptionToken = "Secondary2_DESCRIPTION";
            secondary2.skillName = "Secondary2_NAME";
            secondary2.skillNameToken = "Secondary2_NAME";
            secondary2.keywordTokens = new string[] { "IgniteKeyword", "Sec2Keyword" };
            secondary2.name = "LemurianSecondary2";
            // The family goes from 1 to 2 variants here and from 2 to 3 below. The hard-coded
            // indices 1 and 2 stay valid only while the resize steps keep this order.
            Array.Resize(ref secondary1Family.variants, secondary1Family.variants.Length + 1);
            secondary1Family.variants[1] = new SkillFamily.Variant
            {
                skillDef = secondary2,
                viewableNode = new ViewablesCatalog.Node(secondary2.skillNameToken, false, null)
            };

            SkillDef secondary3 = ScriptableObject.CreateInstance<SkillDef>();
            secondary3.activationState = new SerializableEntityStateType(typeof(Secondary3));
            secondary3.activationStateMachineName = "Weapon";
            // Two charges, with one charge restored per 3-second interval. Because the cooldown
            // waits for the state to end, emptying both charges means about 6 seconds after the
            // last cast before both are back.
            secondary3.baseMaxStock = 2;
            secondary3.baseRechargeInterval = 3f;
            secondary3.beginSkillCooldownOnSkillEnd = true;
            secondary3.canceledFromSprinting = false;
            secondary3.fullRestockOnAssign = true;
            secondary3.interruptPriority = InterruptPriority.PrioritySkill;
            secondary3.isCombatSkill = true;
            secondary3.mustKeyPress = true;
            secondary3.cancelSprintingOnActivation = true;
            secondary3.rechargeStock = 1;
            secondary3.requiredStock = 1;
            secondary3.stockToConsume = 1;
            secondary3.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().special.skillFamily.variants[0].skillDef.icon;
            secondary3.skillDescriptionToken = "Secondary3_DESCRIPTION";
            secondary3.skillName = "Secondary3_NAME";
            secondary3.skillNameToken = "Secondary3_NAME";
            secondary3.keywordTokens = new string[] { "IgniteKeyword", "Sec3Keyword", "Sec3Keyword2" };
            secondary3.name = "LemurianSecondary3";
            Array.Resize(ref secondary1Family.variants, secondary1Family.variants.Length + 1);
            secondary1Family.variants[2] = new SkillFamily.Variant
            {
                skillDef = secondary3,
                viewableNode = new ViewablesCatalog.Node(secondary3.skillNameToken, false, null)
            };

            Loader.entityStates.Add(typeof(Secondary1));
            Loader.entityStates.Add(typeof(Secondary2));
            Loader.entityStates.Add(typeof(Secondary3));
            Loader.skillDefs.Add(secondary1);
            Loader.skillDefs.Add(secondary2);
            Loader.skillDefs.Add(secondary3);
            Loader.skillFamilies.Add(secondary1Family);
        }

        /// <summary>
        /// Builds the utility family with two variants, following the same pattern as the primary
        /// and secondary setups.
        /// </summary>
        internal static void UtilitySetup()
        {
            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();
            SkillDef utility1 = ScriptableObject.CreateInstance<SkillDef>();
            utility1.activationState = new SerializableEntityStateType(typeof(Utility1));
            utility1.activationStateMachineName = "Weapon";
            utility1.baseMaxStock = 1;
            utility1.baseRechargeInterval = 5f;
            utility1.beginSkillCooldownOnSkillEnd = false;
            utility1.canceledFromSprinting = false;
            utility1.fullRestockOnAssign = true;
            utility1.interruptPriority = InterruptPriority.PrioritySkill;
            // Utility1 is not a combat skill, so using it does not by itself mark the body as
            // being in combat.
            utility1.isCombatSkill = false;
            utility1.mustKeyPress = true;
            utility1.cancelSprintingOnActivation = true;
            utility1.rechargeStock = 1;
            utility1.requiredStock = 1;
            utility1.stockToConsume = 1;
            // The icon is taken from Acrid's utility variant at index 1. This requires that
            // vanilla family to have at least two variants, or an index exception ends setup.
            utility1.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Croco/CrocoBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().utility.skillFamily.variants[1].skillDef.icon;
            utility1.skillDescriptionToken = "Util1_DESCRIPTION";
            utility1.skillName = "Util1_NAME";
            utility1.skillNameToken = "Util1_NAME";
            utility1.keywordTokens = new string[] { "IgniteKeyword", "Util1Keyword" };
            utility1.name = "LemurianUtility1";
            skillLocator.utility = myCharacter.AddComponent<GenericSkill>();
            skillLocator.utility.skillName = "LemurianUtility";
            SkillFamily utility1Family = ScriptableObject.CreateInstance<SkillFamily>();
            utility1Family.name = "LemurianUtilityFamily";
            utility1Family.variants = new SkillFamily.Variant[1];
            skillLocator.utility.SetFieldValue("_skillFamily", utility1Family);
            skillLocator.utility.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = utility1,
                viewableNode = new ViewablesCatalog.Node(utility1.skillNameToken, false, null)
            };

            SkillDef utility2 = ScriptableObject.CreateInstance<SkillDef>();
            utility2.activationState = new SerializableEntityStateType(typeof(Utility2));
            utility2.activationStateMachineName = "Weapon";
            utility2.baseMaxStock = 1;
            // The 7.5-second recharge starts only after the Utility2 state ends. For example, a
            // state lasting 1 second makes the skill ready again about 8.5 seconds after it was
            // pressed.
            utility2.baseRechargeInterval = 7.5f;
            utility2.beginSkillCooldownOnSkillEnd = true;
            utility2.canceledFromSprinting = false;
            utility2.fullRestockOnAssign = true;
            utility2.interruptPriority = InterruptPriority.PrioritySkill;
            utility2.isCombatSkill = true;
            utility2.mustKeyPress = true;
            utility2.cancelSprintingOnActivation = true;
            utility2.rechargeStock = 1;
            utility2.requiredStock = 1;
            utility2.stockToConsume = 1;
            utility2.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Treebot/TreebotBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().secondary.skillFamily.variants[1].skillDef.icon;
            utility2.skillDescriptionToken = "Util2_DESCRIPTION";
            utility2.skillName = "Util2_NAME";
            utility2.skillNameToken = "Util2_NAME";
            utility2.keywordTokens = new string[] { "IgniteKeyword", "Util2Keyword" };
            utility2.name = "LemurianUtility2";
            Array.Resize(ref utility1Family.variants, utility1Family.variants.Length + 1);
            utility1Family.variants[1] = new SkillFamily.Variant
            {
                skillDef = utility2,
                viewableNode = new ViewablesCatalog.Node(utility2.skillNameToken, false, null)
            };

            Loader.entityStates.Add(typeof(Utility1));
            Loader.entityStates.Add(typeof(Utility2));
            Loader.skillDefs.Add(utility1);
            Loader.skillDefs.Add(utility2);
            Loader.skillFamilies.Add(utility1Family);
        }

        /// <summary>
        /// Builds the special family with two variants, following the same pattern as the other
        /// slots.
        /// </summary>
        internal static void SpecialSetup()
        {
            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();
            SkillDef special1 = ScriptableObject.CreateInstance<SkillDef>();
            special1.activationState = new SerializableEntityStateType(typeof(Special1));
            special1.activationStateMachineName = "Weapon";
            special1.baseMaxStock = 1;
            // The 10-second recharge starts when Special1 is activated, because the cooldown is
            // not deferred to the end of the skill.
            special1.baseRechargeInterval = 10f;
            special1.beginSkillCooldownOnSkillEnd = false;
            special1.canceledFromSprinting = false;
            special1.fullRestockOnAssign = true;
            special1.interruptPriority = InterruptPriority.PrioritySkill;
            special1.isCombatSkill = true;
            special1.mustKeyPress = true;
            special1.cancelSprintingOnActivation = true;
            special1.rechargeStock = 1;
            special1.requiredStock = 1;
            special1.stockToConsume = 1;
            special1.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Mage/MageBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().special.skillFamily.variants[0].skillDef.icon;
            special1.skillDescriptionToken = "Special1_DESCRIPTION";
            special1.skillName = "Special1_NAME";
            special1.skillNameToken = "Special1_NAME";
            special1.keywordTokens = new string[] { "Special1Keyword" };
            special1.name = "LemurianSpecial1";
            skillLocator.special = myCharacter.AddComponent<GenericSkill>();
            skillLocator.special.skillName = "LemurianSpecial";
            SkillFamily special1Family = ScriptableObject.CreateInstance<SkillFamily>();
            special1Family.name = "LemurianSpecialFamily";
            special1Family.variants = new SkillFamily.Variant[1];
            skillLocator.special.SetFieldValue("_skillFamily", special1Family);
            skillLocator.special.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = special1,
                viewableNode = new ViewablesCatalog.Node(special1.skillNameToken, false, null)
            };

            // The skill enters Special2Charge, not an explosion state. Special2Explosion has no
            // SkillDef of its own and is only queued alongside the charge state below.
            SkillDef special2 = ScriptableObject.CreateInstance<SkillDef>();
            special2.activationState = new SerializableEntityStateType(typeof(Special2Charge));
            special2.activationStateMachineName = "Weapon";
            special2.baseMaxStock = 1;
            special2.baseRechargeInterval = 8f;
            special2.beginSkillCooldownOnSkillEnd = true;
            special2.canceledFromSprinting = false;
            special2.fullRestockOnAssign = true;
            special2.interruptPriority = InterruptPriority.PrioritySkill;
            special2.isCombatSkill = false;
            // mustKeyPress is false, so holding the button recasts as soon as stock is back.
            // Because cancelSprintingOnActivation is false, charging does not stop sprinting at
            // activation.
            special2.mustKeyPress = false;
            special2.cancelSprintingOnActivation = false;
            special2.rechargeStock = 1;
            special2.requiredStock = 1;
            special2.stockToConsume = 1;
            special2.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Huntress/HuntressBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().utility.skillFamily.variants[0].skillDef.icon;
            special2.skillDescriptionToken = "Special2_DESCRIPTION";
            special2.skillName = "Special2_NAME";
            special2.skillNameToken = "Special2_NAME";
            special2.keywordTokens = new string[] { "Special2Keyword" };
            special2.name = "LemurianSpecial2";
            Array.Resize(ref special1Family.variants, special1Family.variants.Length + 1);
            special1Family.variants[1] = new SkillFamily.Variant
            {
                skillDef = special2,
                viewableNode = new ViewablesCatalog.Node(special2.skillNameToken, false, null)
            };

            // Three state types are queued but only two SkillDefs, because Special2Explosion is
            // queued without a definition.
            Loader.entityStates.Add(typeof(Special1));
            Loader.entityStates.Add(typeof(Special2Charge));
            Loader.entityStates.Add(typeof(Special2Explosion));
            Loader.skillDefs.Add(special1);
            Loader.skillDefs.Add(special2);
            Loader.skillFamilies.Add(special1Family);
        }

        public static GameObject PrimProjectile, SecProjectile1, SecProjectile2, UtilProjectile, UtilFlameDot, UtilProjectile2, SecProjectile3;

        /// <summary>
        /// Must run after LemurianSurvivor, since the master's bodyPrefab is taken from
        /// myCharacter.
        /// </summary>
        internal static void CreateMaster()
        {
            // Clones the Commando monster master, including the AI components it carries, and
            // points it at this body. The Commando master itself is not changed.
            doppelganger = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoMonsterMaster.prefab").WaitForCompletion(), "LemurianMonsterMaster");
            doppelganger.GetComponent<CharacterMaster>().bodyPrefab = myCharacter;
            Loader.masterPrefabs.Add(doppelganger);
        }

        /// <summary>
        /// The PassiveSkill values are written in place through the SkillLocator's field, so they
        /// land on the body prefab. Setting enabled makes the passive show up with its name,
        /// description, icon and keyword.
        /// </summary>
        internal static void PassiveSetup()
        {
            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();
            skillLocator.passiveSkill.enabled = true;
            skillLocator.passiveSkill.skillNameToken = "PASSIVE_NAME";
            skillLocator.passiveSkill.skillDescriptionToken = "PASSIVE_DESCRIPTION";
            // The passive icon is copied from the Mage body's passive skill.
            skillLocator.passiveSkill.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Mage/MageBody.prefab").WaitForCompletion().GetComponentInChildren<SkillLocator>().passiveSkill.icon;
            skillLocator.passiveSkill.keywordToken = "PassiveKeyword";
        }

        /// <summary>
        /// Set only by TokenSetup. It stays false until TokenSetup has run, whatever plugins are
        /// installed.
        /// </summary>
        public static bool IsScrollableLobbyUILoaded { get; private set; }
        /// <summary>
        /// Builds the English survivor description once and registers it under the token that the
        /// SurvivorDef's descriptionToken uses. It is called first in LemurianSetup and needs
        /// switchKey to be bound already.
        /// </summary>
        internal static void TokenSetup()
        {
            // Each paragraph ends with two NewLine values, which puts a blank line between
            // paragraphs in the description.
            string desc = "The Lemurian is a hybrid that can be played as melee or ranged survivor." + Environment.NewLine + Environment.NewLine;

            // The switch key's value is concatenated as text at this moment. Rebinding the key
            // after setup does not change the description.
            desc = desc + "As a master of fire, the Lemurian is able to build up a <style=cIsUtility>Fire Buff</style> that increases the chance to ignite enemies on hit. Every stack increases the chance by 1%. It also increases the Lemurians movementspeed with each stack. A <style=cIsUtility>Fire Buff</style> stack is aquired by every enemy hit, that lasts for 15 seconds. Some abilities also gain a damage buff in different kind of ways." + Environment.NewLine + Environment.NewLine + 
                    "After clearing the first loop the Lemurian is able to transform once every loop gaining a new stronger form and it's own abilities. This form lasts for 30 seconds +1 second for every 5 character levels. You will get a Buff when you are ready to transform, which can then be done by pressing " + switchKey.Value + "." + Environment.NewLine + Environment.NewLine;
           
            // Checks BepInEx's Chainloader plugin table for one specific plugin GUID. The result
            // decides whether the long per-skill breakdown is added.
            IsScrollableLobbyUILoaded = Chainloader.PluginInfos.ContainsKey("com.KingEnderBrine.ScrollableLobbyUI");

            // Without that plugin, the description ends after the general and transform
            // paragraphs, with no per-skill text.
            if (IsScrollableLobbyUILoaded)
            {
                // All the numbers in this breakdown are literal text. Changing cooldowns or stock
                // in the setup methods above does not update them, so they have to be edited by
                // hand to stay in step.
                desc = desc + "<style=cIsUtility>Primary</style>" + Environment.NewLine;
                desc = desc + "<style=cIsHealth>Fireball:</style> (0,45s base duration)" + Environment.NewLine;
                desc = desc + "Shoot a fireball that deals <style=cIsDamage>175% damage</style>." + Environment.NewLine;
                desc = desc + "- Projectile speed scales with <style=cIsUtility>Fire Buff</style> stacks (base speed = 125, every stack increases it by 1, so 125 stacks double the speed)" + Environment.NewLine + Environment.NewLine;

                desc = desc + "<style=cIsHealth>Fire Roar:</style> (0.75s base duration)" + Environment.NewLine;
                desc = desc + "Fire 3 explosions in front of you, dealing <style=cIsDamage>150% damage</style> each. Gain Armor boost while using." + Environment.NewLine;
                desc = desc + "- Explosions are cast at 2m - 4m - 6m fixed distance with a 2.5m base blast radius, that increases with each explosion" + Environment.NewLine;
                desc = desc + "- Grants <style=cIsUtility>Fire Buff</style> stacks on second explosion, when hitting enemies." + Environment.NewLine;
                desc = desc + "- With good positioning you can hit one enemy up to three times" + Environment.NewLine + Environment.NewLine;

                desc = desc + "<style=cIsHealth>Laser:</style> (5 ticks/s)" + Environment.NewLine;
                desc = desc + "Fire a laser that deals <style=cIsDamage>75% damage</style> each tick." + Environment.NewLine;
                desc = desc + "- Scaled to not grant a <style=cIsUtility>Fire Buff</style> stack on every hit. (base every 0,5s / attack speed)" + Environment.NewLine;
                desc = desc + "- Has small aim support (configurable) and explodes on impact within a 3.5m radius." + Environment.NewLine + Environment.NewLine + Environment.NewLine;

                desc = desc + "<style=cIsUtility>Secondary</style>" + Environment.NewLine;
                desc = desc + "<style=cIsHealth>Fireballs:</style> (0,3s base duration - 5s cooldown)" + Environment.NewLine;
                desc = desc + "Shoot 5 Fire Balls that deal <style=cIsDamage>5x 300% damage</style>." + Environment.NewLine;
                desc = desc + "- Projectiles spread horizontally and have a 2.5m blast radius" + Environment.NewLine + Environment.NewLine;

                desc = desc + "<style=cIsHealth>Flameburst:</style> (0,5s base duration - 5s cooldown)" + Environment.NewLine;
                desc = desc + "Rapidly shoot 5 Fire Balls that deal <style=cIsDamage>5x 200% damage</style>." + Environment.NewLine;
                desc = desc + "- Projectiles have no spread and a 4m blast radius" + Environment.NewLine + Environment.NewLine;

                desc = desc + "<style=cIsHealth>Exploding Fire Ball:</style> (0,5s base duration - 3s cooldown)" + Environment.NewLine;
                desc = desc + "Fire a fire ball that explodes on hit, dealing <style=cIsDamage>500% damage</style> within a 10m radius." + Environment.NewLine;
                desc = desc + "- Projectile is affected by gravity" + Environment.NewLine + Environment.NewLine + Environment.NewLine;

                desc = desc + "<style=cIsUtility>Utility</style>" + Environment.NewLine;
                desc = desc + "<style=cIsHealth>Fiery Leap:</style> (... - 5s cooldown)" + Environment.NewLine;
                desc = desc + "Leap to the enemy and and burn the ground on impact. The impact deals <style=cIsDamage>500% damage</style> and pulls enemies into the burning zone and slows them down." + Environment.NewLine;
                desc = desc + "- Has a 12,5m impact blast radius" + Environment.NewLine;
                desc = desc + "- Every tick of the flame does 50% damage for 15 Ticks in 3s" + Environment.NewLine + Environment.NewLine;

                desc = desc + "<style=cIsHealth>Detonate:</style> (... - 7,5s cooldown)" + Environment.NewLine;
                desc = desc + "Cast an explosion that deals <style=cIsDamage>1250% damage</style> in a 1m - 10m radius." + Environment.NewLine;
                desc = desc + "- 75m maximum distance" + Environment.NewLine;
                desc = desc + "- Radius begins with 1m and grows to 10m in 2s. Attackspeed reduces this duration" + Environment.NewLine + Environment.NewLine + Environment.NewLine;

                desc = desc + "<style=cIsUtility>Special</style>" + Environment.NewLine;
                desc = desc + "<style=cIsHealth>Flamebreath:</style> (2,5s base duration - 7.5s cooldown)" + Environment.NewLine;
                desc = desc + "Fire a flamebreath that deals <style=cIsDamage>50% damage</style> per tick for 2,5 seconds up to 25m." + Environment.NewLine;
                desc = desc + "- You get slowed down while firing, but also gain an armor boost and more charactermass to better withstand enemy attacks" + Environment.NewLine;
                desc = desc + "- Every <style=cIsUtility>Fire Buff</style> stack increases the tick count. Every tick increases the ignite percentage by 1%." + Environment.NewLine + Environment.NewLine;

                desc = desc + "<style=cIsHealth>Explosion:</style> (2s base charge duration - 8s cooldown)" + Environment.NewLine;
                desc = desc + "Explode and deal <style=cIsDamage>2500% damage</style> in a 20m radius. " + Environment.NewLine;
                desc = desc + "- Damage and radius increase (1% damage and 0.1m radius) for every <style=cIsUtility>Fire Buff</style> stack." + Environment.NewLine;
                desc = desc + "- You get slowed down while charging up, but also gain an armor boost and more charactermass to better withstand enemy attacks." + Environment.NewLine;
            }

            // Registers the finished string under the token that the SurvivorDef's
            // descriptionToken points to. It is called once, with whichever version of desc was
            // built.
            LanguageAPI.Add("Lemurian_Description", desc);

        }


    }
}
