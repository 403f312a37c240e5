/*
 * Builds a hidden playable survivor from the Lemurian Bruiser body loaded through Addressables.
 * The clone is shrunk and given a copied default skin whose only renderer uses a Void Survivor
 * material; it also gets camera settings and stats from the Lemurian configuration.
 * ElderLemurianSetup runs the body step first, because the skill step reads myCharacter. The skill
 * step swaps the inherited skills for four named single-variant families and appends the states,
 * skill definitions and families to Loader's lists. ElderLemurianSecondary fires a timed burst
 * whose size grows with attack speed, each shot aimed from the mouth toward the point under the
 * crosshair.
 */
using R2API;
using RoR2;
using RoR2.Projectile;
using RoR2BepInExPack;
using GameAssetPathsBetter = RoR2BepInExPack.GameAssetPathsBetter;
using RoR2.Skills;
using EntityStates;
using static RoR2.BaseWarCryOnHitAuraIndicatorController;
using Unity;
using UnityEngine.AddressableAssets;
using UnityEngine;
using UnityEngine.Networking;
using HG;
using KinematicCharacterController;
using R2API.Utils;
using EntityStates.Commando.CommandoWeapon;
using EntityStates.LemurianMonster;
using System;
using EntityStates.Commando;
using RoR2.ConVar;
using static RoR2.SurvivorIconController;
using RoR2.ContentManagement;
using UnityEngine.Rendering;
using RoR2.Navigation;
using static UnityEngine.GraphicsBuffer;

namespace Lemurian
{
    public static class ElderLemurian
    {
        /// <summary>
        /// Holds the cloned body prefab that both setup methods edit; ElderLemurianPrefab is later
        /// set to the same object.
        /// </summary>
        public static GameObject myCharacter;
        public static GameObject ElderLemurianPrefab;
        public static GameObject characterDisplay;

        /// <summary>
        /// FireBullet spawns this prefab for each shot of the secondary burst.
        /// </summary>
        public static GameObject ElderSecProjectile;
        public static GameObject ElderUtilProjectile;


        /// <summary>
        /// Calling this again clones another prefab, overwrites these static fields, and appends
        /// duplicate entries to Loader's lists.
        /// </summary>
        internal static void ElderLemurianSetup()
        {
            ElderLemurianSurvivor();
            ElderSkillSetup();
        }

        internal static void ElderLemurianSurvivor()
        {
            LanguageAPI.Add("ElderLemurian_Survivor", "ElderLemurian");
            LanguageAPI.Add("ElderPrimary_NAME", "Triple Fire");
            LanguageAPI.Add("ElderPrimary_DESCRIPTION", "Shoot 3 Fire Balls");
            LanguageAPI.Add("ElderSecondary_NAME", "Rapid Fire");
            LanguageAPI.Add("ElderSecondary_DESCRIPTION", "Shoot green Fire Balls");
            LanguageAPI.Add("ElderUtil_NAME", "Sun");
            LanguageAPI.Add("ElderUtil_DESCRIPTION", "Attract enemies and burn them in heat.");
            LanguageAPI.Add("ElderSpecial_NAME", "Flaming Hell");
            LanguageAPI.Add("ElderSpecial_DESCRIPTION", "Kill...");

            // WaitForCompletion blocks until the Addressables load finishes, so the source prefab
            // is ready to clone on this same line.
            myCharacter = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LemurianBruiser/LemurianBruiserBody.prefab").WaitForCompletion(), "elder_zalriza_survivor");
            myCharacter.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
            // Hit stun is disabled so damage cannot force a stun state, and the turn rate is set
            // to 500.
            myCharacter.GetComponent<CharacterDirection>().turnSpeed = 500f;




            // The model base is halved in scale and moved along its local axes by (0, 2.5, 0) plus
            // the root's forward vector; the aim origin then moves 1.75 down and 0.75 forward.
            myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.localScale = Vector3.one * 0.5f;
            myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.Translate(new Vector3(0f, 2.5f, 0f) + myCharacter.transform.forward);
            myCharacter.GetComponent<CharacterBody>().aimOriginTransform.Translate(new Vector3(0f, -1.75f, .75f));
            // Each motor keeps half its radius and half its height with no vertical offset; radius
            // 1 and height 4 become 0.5 and 2.
            foreach (KinematicCharacterMotor motor in myCharacter.GetComponentsInChildren<KinematicCharacterMotor>())
            {
                motor.SetCapsuleDimensions(motor.Capsule.radius * 0.5f, motor.Capsule.height * 0.5f, 0f);
            }

            // The default bruiser skin and its params are duplicated with Instantiate, and the
            // edits that follow are made on those duplicates.
            CharacterModel charModel = myCharacter.GetComponentInChildren<CharacterModel>();
            var baseSkin = Addressables.LoadAssetAsync<SkinDef>(GameAssetPathsBetter.RoR2_Base_LemurianBruiser.skinLemurianBruiserBodyDefault_asset).WaitForCompletion();
            SkinDef elderSkin = UnityEngine.Object.Instantiate(baseSkin);
            SkinDefParams baseSkinParams = Addressables.LoadAssetAsync<SkinDefParams>(GameAssetPathsBetter.RoR2_Base_LemurianBruiser.skinLemurianBruiserBodyDefault_params_asset).WaitForCompletion();
            elderSkin.skinDefParams = UnityEngine.Object.Instantiate(baseSkinParams);
            elderSkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            // The copied skin is rooted at this clone's model object.
            elderSkin.rootObject = charModel.gameObject;

            // The model needs a direct child named LemurianBruiserMesh that has a Renderer; if it
            // lacks one, this line throws.
            Renderer bodyMesh = charModel.transform.Find("LemurianBruiserMesh").GetComponent<Renderer>();
            Debug.Log("rendname:  " + bodyMesh.name);
            // A single renderer entry with shadows on and overlays allowed. This one array
            // instance is given to the skin params and to the model's baseRendererInfos, so both
            // refer to the same entry.
            CharacterModel.RendererInfo[] rendInfo = new CharacterModel.RendererInfo[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = bodyMesh,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(GameAssetPathsBetter.RoR2_DLC1_VoidSurvivor.matVoidSurvivorBlasterSphereAreaIndicatorCorrupted_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };


            elderSkin.skinDefParams.rendererInfos = rendInfo;
            // The skin icon is built from four colors, alternating white and a dark purple.
            elderSkin.icon = Skins.CreateSkinIcon(new Color(1f, 1f, 1f), new Color(0.4f, 0f, 0.4f), new Color(1f, 1f, 1f), new Color(0.4f, 0f, 0.4f));
            // The first mesh replacement is pointed at this clone's body renderer.
            elderSkin.skinDefParams.meshReplacements[0].renderer = bodyMesh;


            // The copied skin takes slot 0 of the skin controller, replacing the inherited default
            // skin.
            charModel.gameObject.GetComponent<ModelSkinController>().skins[0] = elderSkin;
            // GetComponentInChildren checks the object itself first, so this returns charModel.
            charModel.GetComponentInChildren<CharacterModel>().baseRendererInfos = rendInfo;

            

            // The display is cloned after the skin and renderer edits, so it carries them; setting
            // localScale to 0.4 replaces the 0.5 it inherits.
            characterDisplay = PrefabAPI.InstantiateClone(myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "ElderZalrizaDisplay");
            characterDisplay.transform.localScale = Vector3.one * 0.4f;
            characterDisplay.AddComponent<NetworkIdentity>();

            // ===== Character setup ====
            KinematicCharacterMotor kcm = myCharacter.GetComponent<KinematicCharacterMotor>();
            // The flag is set on the root motor only, not on motors lower in the hierarchy.
            kcm.playerCharacter = true;


            // A new camera asset: pitch is clamped to ±80 degrees, and the ideal camera sits 3.5
            // up and 16 behind the pivot.
            CharacterCameraParams charCam = ScriptableObject.CreateInstance<CharacterCameraParams>();
            charCam.name = "ElderCam";
            charCam.data.minPitch = -80f;
            charCam.data.maxPitch = 80f;
            charCam.data.wallCushion = 0.1f;
            charCam.data.pivotVerticalOffset = 0f;
            charCam.data.idealLocalCameraPos = new Vector3(0f, 3.5f, -16f);
            myCharacter.GetComponent<CameraTargetParams>().cameraParams = charCam;


            CharacterBody characterBody = myCharacter.GetComponent<CharacterBody>();
            characterBody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            // Bloom starts at zero and uses Commando's curve and decay time;
            // ElderLemurianSecondary adds bloom on every shot.
            characterBody.SetSpreadBloom(0f, false);
            characterBody.spreadBloomCurve = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion().GetComponent<CharacterBody>().spreadBloomCurve;
            characterBody.spreadBloomDecayTime = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion().GetComponent<CharacterBody>().spreadBloomDecayTime;

            characterBody.name = "ElderLemurian_Survivor";
            characterBody.baseNameToken = "ElderLemurian_Survivor";
            characterBody.subtitleNameToken = "ElderZalriza";

            // Stats are read once from the configuration and stored on the prefab. Health and
            // armor are doubled and jump power is multiplied by 1.25, so a configured base armor
            // of 20 gives 40.
            characterBody.baseMaxHealth = Lemurian.baseHealth.Value * 2f;
            characterBody.levelMaxHealth = Lemurian.healthGrowth.Value;
            characterBody.baseRegen = Lemurian.baseRegen.Value;
            characterBody.levelRegen = Lemurian.regenGrowth.Value;
            characterBody.baseDamage = Lemurian.baseDamage.Value;
            characterBody.levelDamage = Lemurian.damageGrowth.Value;
            characterBody.baseArmor = Lemurian.baseArmor.Value * 2f;
            characterBody.baseJumpPower = Lemurian.baseJumpPower.Value * 1.25f;
            // Move speed is a fixed 8, while per-level speed and the sprint multiplier come from
            // the Loader body.
            characterBody.baseMoveSpeed = 8f;
            characterBody.preferredPodPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Croco/CrocoBody.prefab").WaitForCompletion().GetComponent<CharacterBody>().preferredPodPrefab;
            characterBody.levelMoveSpeed = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Loader/LoaderBody.prefab").WaitForCompletion().GetComponent<CharacterBody>().levelMoveSpeed;
            characterBody.sprintingSpeedMultiplier = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Loader/LoaderBody.prefab").WaitForCompletion().GetComponent<CharacterBody>().sprintingSpeedMultiplier;
            characterBody.GetComponent<CharacterMotor>().mass = 500f;


            // The first EntityStateMachine on the root object gets ElderLemurianMain as its main
            // state.
            EntityStateMachine stateMachine = myCharacter.GetComponent<CharacterBody>().GetComponent<EntityStateMachine>();
            stateMachine.mainStateType = new EntityStates.SerializableEntityStateType(typeof(ElderLemurianMain));
            // Horns.ApplyElderHorns is attached to the prefab, so every spawned body carries it.
            myCharacter.AddComponent<Horns.ApplyElderHorns>();

            ElderLemurianPrefab = myCharacter;

            // The survivor is flagged hidden and uses the body and display prefabs built above;
            // its description token is the literal "none".
            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.cachedName = "ElderLemurian_Survivor";
            survivorDef.descriptionToken = "none";
            survivorDef.primaryColor = Color.black;
            survivorDef.bodyPrefab = ElderLemurianPrefab;
            survivorDef.displayPrefab = characterDisplay;
            survivorDef.outroFlavorToken = "LEMURIAN_ENDING";
            survivorDef.desiredSortPosition = 15f;
            survivorDef.hidden = true;

            // Only the main state is queued here; the skill states are queued at the end of
            // ElderSkillSetup.
            Loader.entityStates.Add(typeof(ElderLemurianMain));

            Loader.survivorDefs.Add(survivorDef);
            Loader.bodyPrefabs.Add(myCharacter);
        }

        /// <summary>
        /// Replaces the four skill slots with new GenericSkill components, each holding a named
        /// SkillFamily with one SkillDef that runs on the Weapon machine, then queues every new
        /// object in Loader's lists.
        /// </summary>
        internal static void ElderSkillSetup()
        {
            // DestroyImmediate removes the inherited components right away; a deferred Destroy
            // would leave them attached while the new ones are added.
            GenericSkill[] currentGenSkills = myCharacter.GetComponentsInChildren<GenericSkill>();

            for (int i = 0; i < currentGenSkills.Length; i++)
            {
                UnityEngine.Object.DestroyImmediate(currentGenSkills[i]);
            }

            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();

            // The primary needs no stock and has no recharge, so it is always ready; a held button
            // restarts it, and sprinting cancels it.
            SkillDef elderZalrizaPrimaryDef = ScriptableObject.CreateInstance<SkillDef>();
            elderZalrizaPrimaryDef.activationState = new SerializableEntityStateType(typeof(ElderLemurianPrimary));
            elderZalrizaPrimaryDef.activationStateMachineName = "Weapon";
            elderZalrizaPrimaryDef.baseMaxStock = 0;
            elderZalrizaPrimaryDef.baseRechargeInterval = 0f;
            elderZalrizaPrimaryDef.beginSkillCooldownOnSkillEnd = true;
            elderZalrizaPrimaryDef.canceledFromSprinting = true;
            elderZalrizaPrimaryDef.fullRestockOnAssign = true;
            // Any means the primary starts only when the current Weapon state accepts Any-priority
            // interrupts.
            elderZalrizaPrimaryDef.interruptPriority = InterruptPriority.Any;
            elderZalrizaPrimaryDef.isCombatSkill = true;
            elderZalrizaPrimaryDef.mustKeyPress = false;
            elderZalrizaPrimaryDef.rechargeStock = 1;
            elderZalrizaPrimaryDef.requiredStock = 0;
            elderZalrizaPrimaryDef.cancelSprintingOnActivation = true;
            elderZalrizaPrimaryDef.stockToConsume = 1;
            elderZalrizaPrimaryDef.icon = Addressables.LoadAssetAsync<Sprite>("RoR2/Base/EclipseRun/texDifficultyEclipse1Icon.png").WaitForCompletion();
            elderZalrizaPrimaryDef.skillDescriptionToken = "ElderPrimary_DESCRIPTION";
            elderZalrizaPrimaryDef.skillName = "ElderPrimary_NAME";
            elderZalrizaPrimaryDef.skillNameToken = "ElderPrimary_NAME";
            elderZalrizaPrimaryDef.name = "ElderLemPrimary";

            // The GenericSkill's skillName is set separately from the SkillDef's skillName.
            skillLocator.primary = myCharacter.AddComponent<GenericSkill>();
            skillLocator.primary.skillName = "ElderZalrizaPrimary";

            SkillFamily elderZalrizaPrimaryFamily = ScriptableObject.CreateInstance<SkillFamily>();
            elderZalrizaPrimaryFamily.name = "ElderZalrizaPrimaryFamily";
            elderZalrizaPrimaryFamily.variants = new SkillFamily.Variant[1];
            // The family field is written by reflection. The variant then goes through the
            // skillFamily getter into the one-slot array allocated above.
            Reflection.SetFieldValue<SkillFamily>(skillLocator.primary, "_skillFamily", elderZalrizaPrimaryFamily);
            skillLocator.primary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = elderZalrizaPrimaryDef,
                viewableNode = new ViewablesCatalog.Node(elderZalrizaPrimaryDef.skillNameToken, false, null)
            };

            // One charge with a 5-second recharge that starts at activation; PrioritySkill lets it
            // interrupt ElderLemurianPrimary.
            SkillDef elderZalrizaSecondaryDef = ScriptableObject.CreateInstance<SkillDef>();
            elderZalrizaSecondaryDef.activationState = new SerializableEntityStateType(typeof(ElderLemurianSecondary));
            elderZalrizaSecondaryDef.activationStateMachineName = "Weapon";
            elderZalrizaSecondaryDef.baseMaxStock = 1;
            elderZalrizaSecondaryDef.baseRechargeInterval = 5f;
            elderZalrizaSecondaryDef.beginSkillCooldownOnSkillEnd = false;
            elderZalrizaSecondaryDef.canceledFromSprinting = false;
            elderZalrizaSecondaryDef.fullRestockOnAssign = true;
            elderZalrizaSecondaryDef.interruptPriority = InterruptPriority.PrioritySkill;
            elderZalrizaSecondaryDef.isCombatSkill = true;
            elderZalrizaSecondaryDef.mustKeyPress = true;
            elderZalrizaSecondaryDef.rechargeStock = 1;
            elderZalrizaSecondaryDef.requiredStock = 1;
            elderZalrizaSecondaryDef.cancelSprintingOnActivation = true;
            elderZalrizaSecondaryDef.stockToConsume = 1;
            elderZalrizaSecondaryDef.icon = Addressables.LoadAssetAsync<Sprite>("RoR2/Base/EclipseRun/texDifficultyEclipse2Icon.png").WaitForCompletion();
            elderZalrizaSecondaryDef.skillDescriptionToken = "ElderSecondary_DESCRIPTION";
            elderZalrizaSecondaryDef.skillName = "ElderSecondary_NAME";
            elderZalrizaSecondaryDef.skillNameToken = "ElderSecondary_NAME";
            elderZalrizaSecondaryDef.name = "ElderLemSecondary";

            skillLocator.secondary = myCharacter.AddComponent<GenericSkill>();
            skillLocator.secondary.skillName = "ElderZalrizaSecondary";

            SkillFamily elderZalrizaSecondaryFamily = ScriptableObject.CreateInstance<SkillFamily>();
            elderZalrizaSecondaryFamily.name = "ElderZalrizaSecondaryFamily";
            elderZalrizaSecondaryFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.secondary, "_skillFamily", elderZalrizaSecondaryFamily);
            // This second assignment is the value the secondary slot keeps, replacing
            // "ElderZalrizaSecondary".
            skillLocator.secondary.skillName = "ZalrizaSecondary";
            skillLocator.secondary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = elderZalrizaSecondaryDef,
                viewableNode = new ViewablesCatalog.Node(elderZalrizaSecondaryDef.skillNameToken, false, null)
            };


            // The utility recharges over 7.5 seconds and is the only skill with isCombatSkill set
            // to false.
            SkillDef elderZalrizaUtilityDef = ScriptableObject.CreateInstance<SkillDef>();
            elderZalrizaUtilityDef.activationState = new SerializableEntityStateType(typeof(ElderLemurianUtility));
            elderZalrizaUtilityDef.activationStateMachineName = "Weapon";
            elderZalrizaUtilityDef.baseMaxStock = 1;
            elderZalrizaUtilityDef.baseRechargeInterval = 7.5f;
            elderZalrizaUtilityDef.beginSkillCooldownOnSkillEnd = false;
            elderZalrizaUtilityDef.canceledFromSprinting = false;
            elderZalrizaUtilityDef.fullRestockOnAssign = true;
            elderZalrizaUtilityDef.interruptPriority = InterruptPriority.PrioritySkill;
            elderZalrizaUtilityDef.isCombatSkill = false;
            elderZalrizaUtilityDef.mustKeyPress = true;
            elderZalrizaUtilityDef.rechargeStock = 1;
            elderZalrizaUtilityDef.requiredStock = 1;
            elderZalrizaUtilityDef.cancelSprintingOnActivation = true;
            elderZalrizaUtilityDef.stockToConsume = 1;
            elderZalrizaUtilityDef.icon = Addressables.LoadAssetAsync<Sprite>("RoR2/Base/EclipseRun/texDifficultyEclipse3Icon.png").WaitForCompletion();
            elderZalrizaUtilityDef.skillDescriptionToken = "ElderUtil_DESCRIPTION";
            elderZalrizaUtilityDef.skillName = "ElderUtil_NAME";
            elderZalrizaUtilityDef.skillNameToken = "ElderUtil_NAME";
            elderZalrizaUtilityDef.name = "ElderLemUtility";

            skillLocator.utility = myCharacter.AddComponent<GenericSkill>();
            skillLocator.utility.skillName = "ElderZalrizaUtility";

            SkillFamily elderZalrizaUtilityFamily = ScriptableObject.CreateInstance<SkillFamily>();
            elderZalrizaUtilityFamily.name = "ElderZalrizaUtilityFamily";
            elderZalrizaUtilityFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.utility, "_skillFamily", elderZalrizaUtilityFamily);
            skillLocator.utility.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = elderZalrizaUtilityDef,
                viewableNode = new ViewablesCatalog.Node(elderZalrizaUtilityDef.skillNameToken, false, null)
            };


            // The cooldown starts when the skill ends, so the 10 seconds count from the exit of
            // ElderLemurianSpecial.
            SkillDef elderZalrizaSpecialDef = ScriptableObject.CreateInstance<SkillDef>();
            elderZalrizaSpecialDef.activationState = new SerializableEntityStateType(typeof(ElderLemurianSpecial));
            elderZalrizaSpecialDef.activationStateMachineName = "Weapon";
            elderZalrizaSpecialDef.baseMaxStock = 1;
            elderZalrizaSpecialDef.baseRechargeInterval = 10f;
            elderZalrizaSpecialDef.beginSkillCooldownOnSkillEnd = true;
            elderZalrizaSpecialDef.canceledFromSprinting = false;
            elderZalrizaSpecialDef.fullRestockOnAssign = true;
            elderZalrizaSpecialDef.interruptPriority = InterruptPriority.PrioritySkill;
            elderZalrizaSpecialDef.isCombatSkill = true;
            elderZalrizaSpecialDef.mustKeyPress = true;
            elderZalrizaSpecialDef.cancelSprintingOnActivation = true;
            elderZalrizaSpecialDef.rechargeStock = 1;
            elderZalrizaSpecialDef.requiredStock = 1;
            elderZalrizaSpecialDef.stockToConsume = 1;
            elderZalrizaSpecialDef.icon = Addressables.LoadAssetAsync<Sprite>("RoR2/Base/EclipseRun/texDifficultyEclipse4Icon.png").WaitForCompletion();
            elderZalrizaSpecialDef.skillDescriptionToken = "ElderSpecial_DESCRIPTION";
            elderZalrizaSpecialDef.skillName = "ElderSpecial_NAME";
            elderZalrizaSpecialDef.skillNameToken = "ElderSpecial_NAME";
            elderZalrizaSpecialDef.name = "ElderLemSpecial";

            skillLocator.special = myCharacter.AddComponent<GenericSkill>();
            skillLocator.special.skillName = "ElderZalrizaSpecial";

            SkillFamily elderZalrizaSpecialFamily = ScriptableObject.CreateInstance<SkillFamily>();
            elderZalrizaSpecialFamily.name = "ElderZalrizaSpecialFamily";
            elderZalrizaSpecialFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.special, "_skillFamily", elderZalrizaSpecialFamily);
            skillLocator.special.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = elderZalrizaSpecialDef,
                viewableNode = new ViewablesCatalog.Node(elderZalrizaSpecialDef.skillNameToken, false, null)
            };

            // The skill state types are queued for Loader.
            Loader.entityStates.Add(typeof(ElderLemurianPrimary));
            Loader.entityStates.Add(typeof(ElderLemurianSecondary));
            Loader.entityStates.Add(typeof(ElderLemurianUtility));
            Loader.entityStates.Add(typeof(ElderLemurianSpecial));

            // The SkillDefs and families are appended in primary, secondary, utility, special
            // order.
            Loader.skillDefs.Add(elderZalrizaPrimaryDef);
            Loader.skillDefs.Add(elderZalrizaSecondaryDef);
            Loader.skillDefs.Add(elderZalrizaUtilityDef);
            Loader.skillDefs.Add(elderZalrizaSpecialDef);

            Loader.skillFamilies.Add(elderZalrizaPrimaryFamily);
            Loader.skillFamilies.Add(elderZalrizaSecondaryFamily);
            Loader.skillFamilies.Add(elderZalrizaUtilityFamily);
            Loader.skillFamilies.Add(elderZalrizaSpecialFamily);
        }


    }

    /// <summary>
    /// The state fires bulletCount shots spaced durationBetweenShots apart, then returns the Weapon
    /// machine to its main state.
    /// </summary>
    public class ElderLemurianSecondary : BaseState
    {
        /// <summary>
        /// The burst size is this base plus the whole part of attack speed.
        /// </summary>
        public static int baseBulletCount = 5;
        public static float damageCoefficient;
        public static float force;
        public static GameObject effectPrefab;
        public static GameObject hitEffectPrefab;
        public static float bulletRadius;

        private int totalBulletsFired;
        private int bulletCount;
        public float stopwatchBetweenShots;
        private Animator modelAnimator;
        private float duration;
        private float durationBetweenShots;




        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = 0.66f;
            this.modelAnimator = base.GetModelAnimator();
            // SetAimTimer keeps the body facing its aim for 0.66 s; this duration does not scale
            // with attack speed.
            base.characterBody.SetAimTimer(this.duration);
            // The cast truncates attack speed, so 1.0 and 1.9 both give 6 shots and 2.0 gives 7.
            // The burst spans about 0.5 s; 6 shots land 0.0833 s apart.
            this.bulletCount = ElderLemurianSecondary.baseBulletCount + (int)this.attackSpeedStat;
            this.durationBetweenShots = 0.5f / bulletCount;


        }


        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The remainder carries over after each shot. Only one shot fires per tick, so an
            // interval shorter than the fixed step stretches the burst past 0.5 s.
            this.stopwatchBetweenShots += Time.fixedDeltaTime;
            if (this.stopwatchBetweenShots >= this.durationBetweenShots && this.totalBulletsFired < this.bulletCount)
            {
                this.stopwatchBetweenShots -= this.durationBetweenShots;
                // Each shot's gesture lasts duration / bulletCount seconds, 0.11 s with 6 shots.
                base.PlayAnimation("Gesture, Additive", "FireMegaFireball", "FireMegaFireball.playbackRate", this.duration / this.bulletCount);
                Util.PlaySound(DodgeState.dodgeSoundString, base.gameObject);

                string muzzleName = "MuzzleMouth";
                // The flash needs a model animator and a loaded FireBarrage effect prefab.
                if (modelAnimator && FireBarrage.effectPrefab)
                {
                    EffectManager.SimpleMuzzleFlash(FireFireball.effectPrefab, base.gameObject, muzzleName, true);
                }
                base.AddRecoil(-0.3f, -0.3f, -0.1f, 0.1f);

                if (base.isAuthority)
                {
                    // Only the authority fires; other instances still play the gesture, sound and
                    // recoil, and still count shots.
                    this.FireBullet();
                }
                base.characterBody.AddSpreadBloom(FireBarrage.spreadBloomValue);


                this.totalBulletsFired++;
            }
            // The state is left only when the count equals bulletCount exactly, and only by the
            // authority.
            if (this.totalBulletsFired == this.bulletCount && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
        }
        /// <summary>
        /// Casts up to 1000 units along the aim ray against world and precise entity layers,
        /// ignoring triggers. On a hit, the shot leaves the mouth aimed at the hit point; on a
        /// miss, it flies parallel to the aim ray.
        /// </summary>
        public void FireBullet()
        {
            Ray aimRay = base.GetAimRay();
            // This sound scales with attack speed and runs once per shot, only on the authority,
            // because FireBullet is called only there.
            Util.PlayAttackSpeedSound(EntityStates.LemurianMonster.FireFireball.attackString, base.gameObject, this.attackSpeedStat);
            RaycastHit rayCastHitInfo;
            if (Util.CharacterRaycast(base.gameObject, aimRay, out rayCastHitInfo, 1000f, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Ignore))
            {
                // The direction runs from the mouth muzzle to the hit point, so the shot heads to
                // where the crosshair ray landed even though the mouth is offset from the aim
                // origin.
                var direction = rayCastHitInfo.point - base.GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position;
                // Both branches use 2.5 times the damage stat, force 10, a crit roll and a speed
                // override of 100; only the rotation differs.
                ProjectileManager.instance.FireProjectile(ElderLemurian.ElderSecProjectile, base.GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position, Util.QuaternionSafeLookRotation(direction), base.gameObject, this.damageStat * 2.5f, 10f, Util.CheckRoll(this.critStat, base.characterBody.master), DamageColorIndex.Default, null, 100);

            }
            else
            {
                ProjectileManager.instance.FireProjectile(ElderLemurian.ElderSecProjectile, base.GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position, Util.QuaternionSafeLookRotation(aimRay.direction), base.gameObject, this.damageStat * 2.5f, 10f, Util.CheckRoll(this.critStat, base.characterBody.master), DamageColorIndex.Default, null, 100);
            }

        }
        public override void OnExit()
        {
            base.OnExit();
        }

        /// <summary>
        /// Death as the minimum means no skill activation can interrupt the burst; only a
        /// Death-priority interrupt ends it early.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }
    }
}
