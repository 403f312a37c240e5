/*
 * Builds a hidden playable survivor by cloning the Lemurian Bruiser body prefab, shrinking its
 * model and collision capsule, restyling it, and giving it stats taken from the Lemurian
 * configuration. It then replaces the inherited skills with four single-variant skill families
 * that launch custom states on the Weapon machine. ElderLemurianSetup must run the body step
 * before the skill step, because ElderSkillSetup reads myCharacter, which only
 * ElderLemurianSurvivor assigns. The primary state charges and then fires a three-shot fan. The
 * secondary state fires a burst whose size grows with attack speed. The main body state adds buffs
 * on entry and switches to a Switch state after a level-scaled time.
 */
using KinematicCharacterController;
using Lemurian;
using Lemurian.Artifact;
using R2API;
using R2API.Networking;
using R2API.Networking.Interfaces;
using R2API.Utils;
using RoR2;
using RoR2.Hologram;
using RoR2.Orbs;
using RoR2.Projectile;
using RoR2.Skills;
using System;
using UnityEngine;
using UnityEngine.Networking;


namespace Lemurian
{
    public static class ElderLemurian
    {
        /// <summary>
        /// A second call clones another prefab, overwrites the static fields below, and appends
        /// duplicate entries to Loader's lists.
        /// </summary>
        internal static void ElderLemurianSetup()
        {
            ElderLemurianSurvivor();
            ElderSkillSetup();
        }

        /// <summary>
        /// Holds the cloned body prefab; after ElderLemurianSurvivor finishes, ElderLemurianPrefab
        /// refers to this same object, and ElderSkillSetup keeps editing it through this field.
        /// </summary>
        public static GameObject myCharacter;
        public static GameObject ElderLemurianPrefab;
        public static GameObject characterDisplay;

        /// <summary>
        /// ElderLemurianSecondary fires this prefab once for each shot of its burst.
        /// </summary>
        public static GameObject ElderSecProjectile;
        public static GameObject ElderUtilProjectile;

        /// <summary>
        /// Every edit in this method lands on the clone made below, not on the game's bruiser
        /// prefab, so the ordinary monster keeps its own size, stats and camera.
        /// </summary>
        internal static void ElderLemurianSurvivor()
        {
            // The token strings registered here must match, character for character, the tokens
            // assigned to the body, survivor and skill definitions further down.
            LanguageAPI.Add("ElderLemurian_Survivor", "ElderLemurian");
            LanguageAPI.Add("ElderPrimary_NAME", "Triple Fire");
            LanguageAPI.Add("ElderPrimary_DESCRIPTION", "Shoot 3 Fire Balls");
            LanguageAPI.Add("ElderSecondary_NAME", "Rapid Fire");
            LanguageAPI.Add("ElderSecondary_DESCRIPTION", "Shoot green Fire Balls");
            LanguageAPI.Add("ElderUtil_NAME", "Sun");
            LanguageAPI.Add("ElderUtil_DESCRIPTION", "Attract enemies and burn them in heat.");
            LanguageAPI.Add("ElderSpecial_NAME", "Flaming Hell");
            LanguageAPI.Add("ElderSpecial_DESCRIPTION", "Kill...");

            // Clones the bruiser body under a new name; from here on, myCharacter is the object
            // that both setup methods edit.
            myCharacter = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LemurianBruiserBody"), "elder_lemurian_survivor");

            // With hit stun off, SetStateOnHurt cannot force this body into a stun when it takes
            // damage.
            myCharacter.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
            myCharacter.GetComponent<CharacterDirection>().turnSpeed = 250;

            // The model base is scaled to half size and then moved along its own local axes by (0,
            // 2.5, 0) plus the root's forward vector.
            myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.localScale = Vector3.one * 0.5f;
            myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.Translate(new Vector3(0, 2.5f, 0) + myCharacter.transform.forward);
            // The aim origin moves 1.75 down and 0.75 forward along its own axes; GetAimRay in the
            // skill states starts from this transform.
            myCharacter.GetComponent<CharacterBody>().aimOriginTransform.Translate(new Vector3(0, -1.75f, 0.75f));
            // Every kinematic motor in the hierarchy keeps half its radius and half its height
            // with a zero vertical offset; a capsule of radius 1 and height 4 becomes radius 0.5
            // and height 2.
            foreach (KinematicCharacterMotor i in myCharacter.GetComponentsInChildren<KinematicCharacterMotor>())
            {
                i.SetCapsuleDimensions(i.Capsule.radius * 0.5f, i.Capsule.height * 0.5f, 0);
            }

            // The display is cloned from the model base after it was scaled to 0.5, so the next
            // line replaces that scale with 0.4 rather than multiplying it.
            characterDisplay = PrefabAPI.InstantiateClone(myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "ElderLemurianDisplay", true, "C:Lemurian.cs", "RegisterLemurian", 153);
            characterDisplay.transform.localScale = Vector3.one * 0.4f;
            characterDisplay.AddComponent<NetworkIdentity>();

            // A fresh camera parameter asset is created. Only the listed fields are set: pitch is
            // clamped to ±80 degrees and the ideal camera sits 3.5 up and 16 behind the pivot.
            CharacterCameraParams commandoCameraParams = UnityEngine.ScriptableObject.CreateInstance<CharacterCameraParams>();
            commandoCameraParams.name = "ElderCam";
            commandoCameraParams.data.minPitch = -80f;
            commandoCameraParams.data.maxPitch = 80f;
            commandoCameraParams.data.wallCushion = 0.1f;
            commandoCameraParams.data.pivotVerticalOffset = 0f;
            commandoCameraParams.data.idealLocalCameraPos = new Vector3(0f, 3.5f, -16f);
            myCharacter.GetComponent<CameraTargetParams>().cameraParams = commandoCameraParams;

            // The first renderer's default material becomes a copy of the Arch Wisp body's first
            // default material. baseRendererInfos is an array of structs, so assigning through the
            // indexer edits the stored element and not a temporary copy.
            myCharacter.GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/ArchWispBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);
            var charBody = myCharacter.GetComponent<CharacterBody>();
            // Body Flags
            charBody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;

            // Commando-specific code
            charBody.SetSpreadBloom(0f, false);
            // Spread bloom is reset to zero and then takes Commando's curve and decay time;
            // ElderLemurianSecondary adds bloom on every shot, and that bloom fades according to
            // these two values.
            charBody.spreadBloomCurve = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<CharacterBody>().spreadBloomCurve;
            charBody.spreadBloomDecayTime = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<CharacterBody>().spreadBloomDecayTime;

            // Basic Stats
            charBody.name = "ElderLemurian_Survivor";
            charBody.baseNameToken = "ElderLemurian_Survivor";
            charBody.subtitleNameToken = "ElderLemurian";

            // Configured values are read once here and stored as numbers on the prefab, so later
            // configuration changes do not reach it. Health and armor are doubled and jump power
            // is multiplied by 1.25; a configured base health of 100 gives 200.
            charBody.baseMaxHealth = Lemurian.baseHealth.Value * 2;
            charBody.levelMaxHealth = Lemurian.healthGrowth.Value;
            charBody.baseRegen = Lemurian.baseRegen.Value;
            charBody.levelRegen = Lemurian.regenGrowth.Value;

            charBody.baseDamage = Lemurian.baseDamage.Value;
            charBody.levelDamage = Lemurian.damageGrowth.Value;

            charBody.baseArmor = Lemurian.baseArmor.Value * 2;

            charBody.baseJumpPower = Lemurian.baseJumpPower.Value * 1.25f;

            // Move speed is a fixed 10 and does not come from the configuration.
            charBody.baseMoveSpeed = 10;
            // Crosshair
            charBody._defaultCrosshairPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().defaultCrosshairPrefab;

            // Spawning Pod Prefab
            charBody.preferredPodPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;

            // Per-level move speed and the sprint multiplier are copied from the Loader body; each
            // line loads that prefab again.
            charBody.levelMoveSpeed = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;
            charBody.sprintingSpeedMultiplier = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().sprintingSpeedMultiplier;

            // Mass
            charBody.GetComponent<CharacterMotor>().mass = 500;

            // GetComponent takes the first EntityStateMachine on the root object, whichever
            // machine that is, and makes ElderLemurianMain its main state.
            EntityStateMachine bodyStateMachine = myCharacter.GetComponent<CharacterBody>().GetComponent<EntityStateMachine>();
            bodyStateMachine.mainStateType = new EntityStates.SerializableEntityStateType(typeof(ElderLemurianMain));

            // ApplyHorns is attached to the prefab, so every spawned instance of this body carries
            // it.
            myCharacter.AddComponent<ApplyHorns>();

            ElderLemurianPrefab = myCharacter;

            // The survivor uses the body and display prefabs built above and is flagged hidden;
            // its description token is the literal "none".
            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.cachedName = "ElderLemurian_Survivor";
            survivorDef.descriptionToken = "none";
            survivorDef.primaryColor = Color.black;
            survivorDef.bodyPrefab = ElderLemurianPrefab;
            survivorDef.displayPrefab = characterDisplay;
            survivorDef.outroFlavorToken = "LEMURIAN_ENDING";
            survivorDef.desiredSortPosition = 15;
            survivorDef.hidden = true;

            // Only the main state is queued here; the four skill states are queued at the end of
            // ElderSkillSetup.
            Loader.entityStates.Add(typeof(ElderLemurianMain));
            Loader.survivorDefs.Add(survivorDef);
            Loader.bodyPrefabs.Add(myCharacter);
        }

        /// <summary>
        /// Rebuilds the primary, secondary, utility and special slots from scratch, each with a new
        /// GenericSkill, a new SkillFamily holding one variant, and a new SkillDef that runs on the
        /// Weapon machine.
        /// </summary>
        internal static void ElderSkillSetup()
        {
            // DestroyImmediate is used because Destroy only takes effect at the end of the frame,
            // which would leave the inherited GenericSkill components attached while the new ones
            // are added below.
            GenericSkill[] existingSkills = myCharacter.GetComponentsInChildren<GenericSkill>();
            for (int i = 0; i < existingSkills.Length; i++)
            {
                UnityEngine.Object.DestroyImmediate(existingSkills[i]);
            }

            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();

            // The primary needs no stock and has no recharge, so it is always ready. mustKeyPress
            // false lets a held button start it again whenever the Weapon machine is back in its
            // main state. Sprinting cancels it.
            SkillDef primary = ScriptableObject.CreateInstance<SkillDef>();
            primary.activationState = new EntityStates.SerializableEntityStateType(typeof(ElderLemurianPrimary));
            primary.activationStateMachineName = "Weapon";
            primary.baseMaxStock = 0;
            primary.baseRechargeInterval = 0f;
            primary.beginSkillCooldownOnSkillEnd = true;
            primary.canceledFromSprinting = true;
            primary.fullRestockOnAssign = true;
            // With Any, the primary only starts when the Weapon machine's current state reports
            // Any as its minimum interrupt priority.
            primary.interruptPriority = EntityStates.InterruptPriority.Any;
            primary.isCombatSkill = true;
            primary.mustKeyPress = false;
            primary.rechargeStock = 1;
            primary.requiredStock = 0;
            primary.cancelSprintingOnActivation = true;
            primary.stockToConsume = 1;
            primary.icon = LegacyResourcesAPI.Load<Sprite>("Textures/difficultyicons/texDifficultyEclipse1Icon");
            primary.skillDescriptionToken = "ElderPrimary_DESCRIPTION";
            primary.skillName = "ElderPrimary_NAME";
            primary.skillNameToken = "ElderPrimary_NAME";

            // The new component's skill family field is written by reflection. The variant is then
            // stored through the skillFamily getter into the one-slot array allocated just before,
            // so index 0 is the only valid slot.
            skillLocator.primary = myCharacter.AddComponent<GenericSkill>();
            RoR2.Skills.SkillFamily newFamily = ScriptableObject.CreateInstance<RoR2.Skills.SkillFamily>();
            newFamily.variants = new RoR2.Skills.SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.primary, "_skillFamily", newFamily);

            // The viewable node uses the skill name token as its name and has no parent.
            skillLocator.primary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = primary,
                viewableNode = new ViewablesCatalog.Node(primary.skillNameToken, false, null)
            };

            // The secondary holds one charge, recharges over 5 seconds starting at activation, and
            // needs a fresh press each time. PrioritySkill lets it cut into ElderLemurianPrimary,
            // whose minimum is PrioritySkill.
            SkillDef secondary = ScriptableObject.CreateInstance<SkillDef>();
            secondary.activationState = new EntityStates.SerializableEntityStateType(typeof(ElderLemurianSecondary));
            secondary.activationStateMachineName = "Weapon";
            secondary.baseMaxStock = 1;
            secondary.baseRechargeInterval = 5f;
            secondary.beginSkillCooldownOnSkillEnd = false;
            secondary.canceledFromSprinting = false;
            secondary.fullRestockOnAssign = true;
            secondary.interruptPriority = EntityStates.InterruptPriority.PrioritySkill;
            secondary.isCombatSkill = true;
            secondary.mustKeyPress = true;
            secondary.rechargeStock = 1;
            secondary.requiredStock = 1;
            secondary.cancelSprintingOnActivation = true;
            secondary.stockToConsume = 1;
            secondary.icon = LegacyResourcesAPI.Load<Sprite>("Textures/difficultyicons/texDifficultyEclipse2Icon");
            secondary.skillDescriptionToken = "ElderSecondary_DESCRIPTION";
            secondary.skillName = "ElderSecondary_NAME";
            secondary.skillNameToken = "ElderSecondary_NAME";

            skillLocator.secondary = myCharacter.AddComponent<GenericSkill>();
            RoR2.Skills.SkillFamily newFamily2 = ScriptableObject.CreateInstance<RoR2.Skills.SkillFamily>();
            newFamily2.variants = new RoR2.Skills.SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.secondary, "_skillFamily", newFamily2);

            skillLocator.secondary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = secondary,
                viewableNode = new ViewablesCatalog.Node(secondary.skillNameToken, false, null)
            };


            // The utility uses the same stock rules with a 7-second recharge. isCombatSkill is
            // false for this skill only.
            SkillDef utility = ScriptableObject.CreateInstance<SkillDef>();
            utility.activationState = new EntityStates.SerializableEntityStateType(typeof(ElderLemurianUtility));
            utility.activationStateMachineName = "Weapon";
            utility.baseMaxStock = 1;
            utility.baseRechargeInterval = 7f;
            utility.beginSkillCooldownOnSkillEnd = false;
            utility.canceledFromSprinting = false;
            utility.fullRestockOnAssign = true;
            utility.interruptPriority = EntityStates.InterruptPriority.PrioritySkill;
            utility.isCombatSkill = false;
            utility.mustKeyPress = true;
            utility.rechargeStock = 1;
            utility.requiredStock = 1;
            utility.cancelSprintingOnActivation = true;
            utility.stockToConsume = 1;
            utility.icon = LegacyResourcesAPI.Load<Sprite>("Textures/difficultyicons/texDifficultyEclipse3Icon");
            utility.skillDescriptionToken = "ElderUtil_DESCRIPTION";
            utility.skillName = "ElderUtil_NAME";
            utility.skillNameToken = "ElderUtil_NAME";

            skillLocator.utility = myCharacter.AddComponent<GenericSkill>();
            RoR2.Skills.SkillFamily newFamily3 = ScriptableObject.CreateInstance<RoR2.Skills.SkillFamily>();
            newFamily3.variants = new RoR2.Skills.SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.utility, "_skillFamily", newFamily3);

            skillLocator.utility.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = utility,
                viewableNode = new ViewablesCatalog.Node(utility.skillNameToken, false, null)
            };


            // Because the cooldown begins when the skill ends, the 10-second recharge counts from
            // the exit of ElderLemurianSpecial, not from the key press.
            SkillDef special = ScriptableObject.CreateInstance<SkillDef>();
            special.activationState = new EntityStates.SerializableEntityStateType(typeof(ElderLemurianSpecial));
            special.activationStateMachineName = "Weapon";
            special.baseMaxStock = 1;
            special.baseRechargeInterval = 10f;
            special.beginSkillCooldownOnSkillEnd = true;
            special.canceledFromSprinting = false;
            special.fullRestockOnAssign = true;
            special.interruptPriority = EntityStates.InterruptPriority.PrioritySkill;
            special.isCombatSkill = true;
            special.mustKeyPress = true;
            special.rechargeStock = 1;
            special.requiredStock = 1;
            special.cancelSprintingOnActivation = true;
            special.stockToConsume = 1;
            special.icon = LegacyResourcesAPI.Load<Sprite>("Textures/difficultyicons/texDifficultyEclipse4Icon");
            special.skillDescriptionToken = "ElderSpecial_DESCRIPTION";
            special.skillName = "ElderSpecial_NAME";
            special.skillNameToken = "ElderSpecial_NAME";

            skillLocator.special = myCharacter.AddComponent<GenericSkill>();
            RoR2.Skills.SkillFamily newFamily4 = ScriptableObject.CreateInstance<RoR2.Skills.SkillFamily>();
            newFamily4.variants = new RoR2.Skills.SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.special, "_skillFamily", newFamily4);

            skillLocator.special.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = special,
                viewableNode = new ViewablesCatalog.Node(special.skillNameToken, false, null)
            };


            // The skill state types are queued after the SkillDefs that reference them; Loader's
            // lists receive them in this order.
            Loader.entityStates.Add(typeof(ElderLemurianPrimary));
            Loader.entityStates.Add(typeof(ElderLemurianSecondary));
            Loader.entityStates.Add(typeof(ElderLemurianUtility));
            Loader.entityStates.Add(typeof(ElderLemurianSpecial));
        }
    }

    /// <summary>
    /// The state fires bulletCount projectiles, durationBetweenShots apart, from the mouth muzzle,
    /// then returns the Weapon machine to its main state.
    /// </summary>
    public class ElderLemurianSecondary : EntityStates.BaseState
    {
        public static float damageCoefficient;
        public static float force;
        public static GameObject effectPrefab;
        public static GameObject hitEffectPrefab;
        public static float bulletRadius;

        private int totalBulletsFired;
        /// <summary>
        /// The burst size is this base plus the whole part of attack speed.
        /// </summary>
        public static int baseBulletCount = 5;
        private int bulletCount;
        /// <summary>
        /// Starts at zero and carries any time left over after each shot into the next interval.
        /// </summary>
        public float stopwatchBetweenShots;
        Animator modelAnimator;
        Transform modelTransform;

        private float duration;
        private float durationBetweenShots;


        public override void OnEnter()
        {
            base.OnEnter();
            // The fixed 0.66 is not scaled by attack speed; it only sets each shot's animation
            // length.
            duration = 0.66f;
            modelAnimator = GetModelAnimator();
            // The cast truncates, so only whole units of attack speed add shots: 1.0 and 1.9 both
            // give 6, and 2.0 gives 7. The burst always spans about 0.5 s; 6 shots sit 0.0833 s
            // apart, with the last at 0.5 s.
            bulletCount = baseBulletCount + (int)attackSpeedStat;
            durationBetweenShots = 0.5f / bulletCount;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // At most one shot fires per tick. If the interval is shorter than the fixed step,
            // shots fall behind, the leftover in the stopwatch grows, and the burst ends later
            // than 0.5 s.
            stopwatchBetweenShots += Time.fixedDeltaTime;
            if (stopwatchBetweenShots >= durationBetweenShots && totalBulletsFired < bulletCount)
            {
                stopwatchBetweenShots -= durationBetweenShots;
                // Each shot replays the fire gesture over duration / bulletCount seconds, for
                // example 0.11 s with 6 shots.
                base.PlayAnimation("Gesture, Additive", "FireMegaFireball", "FireMegaFireball.playbackRate", duration / bulletCount);
                Util.PlaySound(EntityStates.Commando.DodgeState.dodgeSoundString, base.gameObject);
                Ray aimRay = base.GetAimRay();
                string muzzleName = "MuzzleMouth";
                // The muzzle flash plays only when a model animator was found and FireBarrage's
                // effect prefab is loaded.
                if ((bool)modelAnimator && (bool)EntityStates.Commando.CommandoWeapon.FireBarrage.effectPrefab)
                {
                    EffectManager.SimpleMuzzleFlash(EntityStates.LemurianMonster.FireFireball.effectPrefab, base.gameObject, muzzleName, true);
                }
                base.AddRecoil(-0.3f, -0.3f, -0.1f, 0.1f);
                // Only the authority spawns the projectile: it appears at the mouth muzzle facing
                // along the aim ray, with 2.5 times damage, force 10, a crit roll and a speed
                // override of 100. Other instances still play sound, animation and recoil, and
                // still count shots.
                if (base.isAuthority)
                {
                    ProjectileManager.instance.FireProjectile(ElderLemurian.ElderSecProjectile, base.GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position,
                                                              Util.QuaternionSafeLookRotation(aimRay.direction), base.gameObject, this.damageStat * 2.5f,
                        10f, (Util.CheckRoll(this.critStat, base.characterBody.master)), DamageColorIndex.Default, null, 100f);
                }
                // This bloom decays on the Commando curve copied in ElderLemurianSurvivor.
                base.characterBody.AddSpreadBloom(EntityStates.Commando.CommandoWeapon.FireBarrage.spreadBloomValue);
                totalBulletsFired++;
            }

            // The exit needs the count to equal bulletCount exactly, and only the authority
            // changes state.
            if (totalBulletsFired == bulletCount)
            {
                if (base.isAuthority)
                {
                    this.outer.SetNextStateToMain();
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        /// <summary>
        /// A minimum of Stun means PrioritySkill activations from the other skills cannot cut the
        /// burst short; only an interrupt of Stun or higher can.
        /// </summary>
        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.Stun;
        }
    }

    /// <summary>
    /// The state charges a fireball at the mouth for duration seconds, then fires three projectiles
    /// in a horizontal fan, one per fixed tick, and returns to the main state.
    /// </summary>
    public class ElderLemurianPrimary : EntityStates.BaseState
    {
        public static GameObject muzzleflashEffectPrefab;
        public static float projectileSpeed;
        public static string attackString;
        /// <summary>
        /// projectileCount and totalYawSpread together decide the fan's angles in FixedUpdate.
        /// </summary>
        public static int projectileCount = 3;
        public static float totalYawSpread = 12.5f;

        private float duration;
        public static float baseDuration = 0.8f;
        public static float baseFireDuration = 0.25f;
        private float fireDuration;
        private int projectilesFired;

        public GameObject chargeInstance;

        public static float damageCoefficient = 2f;
        public static float force = 10;

        public override void OnEnter()
        {
            base.OnEnter();
            // Both timings shrink with attack speed: at 2.0 the charge lasts 0.4 s and
            // fireDuration is 0.125 s.
            this.duration = ElderLemurianPrimary.baseDuration / this.attackSpeedStat;
            this.fireDuration = ElderLemurianPrimary.baseFireDuration / this.attackSpeedStat;
            Transform modelTransform = base.GetModelTransform();
            Util.PlayAttackSpeedSound(EntityStates.LemurianBruiserMonster.ChargeMegaFireball.attackString, base.gameObject, this.attackSpeedStat);
            if (modelTransform)
            {
                ChildLocator childLocator = modelTransform.GetComponent<ChildLocator>();
                if (childLocator)
                {
                    Transform muzzleTransform = childLocator.FindChild("MuzzleMouth");
                    // The charge effect is created only when the mouth muzzle exists and the
                    // bruiser's charge effect prefab is loaded; otherwise chargeInstance stays
                    // null and OnExit skips it.
                    if (muzzleTransform && (bool)EntityStates.LemurianBruiserMonster.ChargeMegaFireball.chargeEffectPrefab)
                    {
                        this.chargeInstance = UnityEngine.Object.Instantiate<GameObject>(EntityStates.LemurianMonster.ChargeFireball.chargeVfxPrefab, muzzleTransform.position, muzzleTransform.rotation);
                        // Parenting makes the charge effect follow the mouth muzzle; OnExit
                        // removes it.
                        this.chargeInstance.transform.parent = muzzleTransform;
                        // When the effect has a ScaleParticleSystemDuration, its particles are
                        // stretched to match the charge duration.
                        ScaleParticleSystemDuration durationScaler = this.chargeInstance.GetComponent<ScaleParticleSystemDuration>();
                        if ((bool)durationScaler)
                        {
                            durationScaler.newDuration = this.duration;
                        }
                    }
                }
            }
            // The charge gesture crossfades in over 0.1 s and plays for the whole charge duration.
            base.PlayCrossfade("Gesture, Additive", "ChargeMegaFireball", "ChargeMegaFireball.playbackRate", this.duration, 0.1f);
        }

        public override void OnExit()
        {
            // OnExit runs on a normal finish and on an interrupt alike, so the charge effect is
            // removed in both cases.
            if (this.chargeInstance)
            {
                EntityStates.EntityState.Destroy(this.chargeInstance);
            }
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            string muzzleName = "MuzzleMouth";
            // shotsDue is the number of shots the elapsed time would allow. At attack speed 1 and
            // fixedAge 0.8, it is floor(0.8 / 0.25 × 3) = 9.
            int shotsDue = Mathf.FloorToInt(base.fixedAge / this.fireDuration * (float)ElderLemurianPrimary.projectileCount);
            // No shot fires before fixedAge reaches duration; after that one shot fires per tick
            // until all three are out. The shotsDue bound is already met by then, since
            // fireDuration is shorter than duration.
            if (this.projectilesFired <= shotsDue && this.projectilesFired < ElderLemurianPrimary.projectileCount && base.fixedAge >= this.duration)
            {
                if (EntityStates.LemurianBruiserMonster.FireMegaFireball.muzzleflashEffectPrefab)
                {
                    EffectManager.SimpleMuzzleFlash(EntityStates.LemurianBruiserMonster.FireMegaFireball.muzzleflashEffectPrefab, base.gameObject, muzzleName, false);
                }
                Transform modelTransform = base.GetModelTransform();
                Ray aimRay = base.GetAimRay();
                float projectilespeed = EntityStates.LemurianBruiserMonster.FireMegaFireball.projectileSpeed;
                // The offset for shot n is floor(n − 1) / 2 × 12.5 / 1.5. For shots 0, 1 and 2
                // this gives −4.17, 0 and +4.17 degrees, so the middle shot goes straight along
                // the aim ray.
                float yawOffset = ((float)Mathf.FloorToInt((float)this.projectilesFired - ((float)ElderLemurianPrimary.projectileCount - 1f) / 2f) / ((float)ElderLemurianPrimary.projectileCount - 1)) * totalYawSpread / 1.5f;
                // With zero spread, ApplySpread only adds yawOffset as extra yaw around the aim
                // direction.
                Vector3 forward = Util.ApplySpread(aimRay.direction, 0f, 0f, 1f, 1f, yawOffset, 0f);
                if (base.isAuthority)
                {
                    // The authority fires Lemurian.SecProjectile1 with twice the damage stat,
                    // force 10, a crit roll, and the speed taken from the bruiser's
                    // FireMegaFireball state.
                    ProjectileManager.instance.FireProjectile(Lemurian.SecProjectile1, base.GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position,
                        Util.QuaternionSafeLookRotation(forward), 
                        base.gameObject, this.damageStat * ElderLemurianPrimary.damageCoefficient,
                        ElderLemurianPrimary.force, 
                        (Util.CheckRoll(this.critStat, base.characterBody.master)),
                        DamageColorIndex.Default,
                        null, projectilespeed);
                }
                // The counter rises on every instance, so non-authority copies also stop after
                // three ticks.
                projectilesFired++;
            }
            // The fire gesture and sound play once, after the third shot, and only on the
            // authority, together with the switch back to the main state.
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                if(this.projectilesFired >= 3)
                {
                    base.PlayAnimation("Gesture, Additive", "FireMegaFireball", "FireMegaFireball.playbackRate", this.duration);
                    Util.PlaySound(EntityStates.LemurianBruiserMonster.FireMegaFireball.attackString, base.gameObject);
                    this.outer.SetNextStateToMain();
                }
            }
            
        }

        /// <summary>
        /// With PrioritySkill as the minimum, the secondary, utility and special can interrupt the
        /// charge or the fan, and OnExit still destroys the charge effect.
        /// </summary>
        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.PrioritySkill;
        }
    }

    /// <summary>
    /// The body's main state, based on GenericCharacterMain, which handles ordinary movement; it
    /// also counts time and leaves for Switch.
    /// </summary>
    public class ElderLemurianMain : EntityStates.GenericCharacterMain
    {
        /// <summary>
        /// This timer is per state instance and restarts at zero each time the main state is
        /// entered.
        /// </summary>
        private float stopWatch;
        public override void OnEnter()
        {
            base.OnEnter();
            // At level 10 the buff lasts 29 + 2 = 31 seconds, and FixedUpdate leaves the state at
            // 32 seconds, one second after the buff ends.
            base.characterBody.AddTimedBuff(Buffs.TransformBuff, 29 + base.characterBody.level/5);
            // This buff has no timer, and every entry into this state adds one more stack of it.
            base.characterBody.AddBuff(RoR2.RoR2Content.Buffs.AffixRed);
        }
        public override void Update()
        {
            base.Update();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            stopWatch += Time.fixedDeltaTime;

            // Only the authority checks the time and requests the next state.
            bool shouldExit = base.isAuthority && stopWatch >= 30 + base.characterBody.level / 5;

            if (shouldExit)
            {
                outer.SetNextState(new Switch());
            }
        }
        public override void OnExit()
        {
            base.OnExit();
        }
    }
}
