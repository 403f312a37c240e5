// The stand-in's asset catalogue: answers every key that Addressables or LegacyResourcesAPI is
// asked for, building the object by the kind the key names (no per-key data): a `...Body` is a
// character body with the parts a body has, a `...Master` a master, any other prefab a blank
// object that has whatever part or child is asked of it, a `.mat` a material, a sprite a blank
// sprite, a `.asset` a blank definition of the asked type. The same key gives the same object.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using KinematicCharacterController;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace StandIn
{
    public static class Assets
    {
        static readonly Dictionary<(Type, string), object> cache = new Dictionary<(Type, string), object>();

        public static T Load<T>(string key) where T : class => (T)Load(typeof(T), key);

        /// <summary>
        /// Loads finish at once and hand back the object itself, whereas Addressables'
        /// LoadAssetAsync returns a handle that completes later.
        /// </summary>
        public static object Load(Type type, string key)
        {
            if (string.IsNullOrEmpty(key)) return null;
            if (cache.TryGetValue((type, key), out var hit)) return hit;
            var name = System.IO.Path.GetFileNameWithoutExtension(key.Replace('\\', '/').Split('/').Last());
            object asset;
            if (type == typeof(GameObject) || type == typeof(UnityEngine.Object))
            {
                if (name.EndsWith("Body", StringComparison.OrdinalIgnoreCase)) asset = Body(name);
                else if (name.IndexOf("Master", StringComparison.OrdinalIgnoreCase) >= 0) asset = Master(name);
                else asset = Placeholder(name);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type)) asset = Definition(type, name);
            else if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                var o = (UnityEngine.Object)Activator.CreateInstance(type);
                o.name = name;
                asset = o;
            }
            else throw new ArgumentException($"no stand-in asset of type {type.Name} for {key}");
            cache[(type, key)] = asset;
            return asset;
        }

        public static GameObject Placeholder(string name) => new GameObject(name) { lazyChildren = true, lazyParts = true };

        // The part a stand-in needs on an object: the one there, or a new one.
        public static T Part<T>(GameObject go) where T : Component, new() => World.Get<T>(go) ?? go.AddComponent<T>();

        static ScriptableObject Definition(Type type, string name)
        {
            var def = (ScriptableObject)Activator.CreateInstance(type);
            def.name = name;
            if (def is BuffDef buff) buff.iconSprite = new Sprite { name = name + "Icon" };
            if (def is SkinDef skin) skin.skinDefParams = (SkinDefParams)Definition(typeof(SkinDefParams), name + "_params");
            if (def is SkinDefParams p) p.meshReplacements = new SkinDef.MeshReplacement[2];
            return def;
        }

        static GameObject Master(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<CharacterMaster>();
            return go;
        }

        static GameObject Body(string name)
        {
            string baseName = name.Substring(0, name.Length - 4);
            var go = new GameObject(name) { lazyChildren = true };
            go.AddComponent<TeamComponent>();
            var body = go.AddComponent<CharacterBody>();
            body.baseNameToken = baseName.ToUpperInvariant() + "_BODY_NAME";
            go.AddComponent<HealthComponent>();
            go.AddComponent<InputBankTest>();
            go.AddComponent<CapsuleCollider>();
            go.AddComponent<KinematicCharacterMotor>();
            go.AddComponent<CharacterMotor>();
            go.AddComponent<CharacterDirection>();
            go.AddComponent<Rigidbody>();
            go.AddComponent<SetStateOnHurt>();
            go.AddComponent<DeathRewards>();
            go.AddComponent<CameraTargetParams>().cameraParams = ScriptableObject.CreateInstance<CharacterCameraParams>();
            body.preferredPodPrefab = Placeholder(baseName + "Pod");
            body._defaultCrosshairPrefab = Placeholder("StandardCrosshair");

            var aim = new GameObject("AimOrigin");
            aim.transform.SetParent(go.transform, false);
            aim.transform.localPosition = new Vector3(0, 1.5f, 0);
            body.aimOriginTransform = aim.transform;

            var modelBase = new GameObject("ModelBase") { lazyChildren = true };
            modelBase.transform.SetParent(go.transform, false);
            var model = new GameObject("mdl" + baseName) { lazyChildren = true };
            model.transform.SetParent(modelBase.transform, false);
            var locator = go.AddComponent<ModelLocator>();
            locator.modelBaseTransform = modelBase.transform;
            locator.modelTransform = model.transform;
            var mesh = new GameObject(baseName + "Mesh");
            mesh.transform.SetParent(model.transform, false);
            var renderer = mesh.AddComponent<SkinnedMeshRenderer>();
            renderer.sharedMaterial = new Material { name = "mat" + baseName };
            var characterModel = model.AddComponent<CharacterModel>();
            characterModel.body = body;
            var info = new CharacterModel.RendererInfo { renderer = renderer, defaultMaterial = renderer.sharedMaterial };
            characterModel.baseRendererInfos = new[] { info };
            characterModel.itemDisplayRuleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            characterModel.itemDisplayRuleSet.name = "idrs" + baseName;
            characterModel.itemDisplayRuleSet.placeholder = true;
            model.AddComponent<Animator>();
            model.AddComponent<ChildLocator>();
            model.AddComponent<AimAnimator>();
            var skin = ScriptableObject.CreateInstance<SkinDef>();
            skin.name = "skin" + name + "Default";
            skin.nameToken = "DEFAULT_SKIN";
            skin.rootObject = model;
            skin.skinDefParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skin.skinDefParams.rendererInfos = new[] { info };
            skin.skinDefParams.meshReplacements = new[] { new SkinDef.MeshReplacement { renderer = renderer } };
            model.AddComponent<ModelSkinController>().skins = new[] { skin };
            var hurtBoxObject = new GameObject("HurtBox");
            hurtBoxObject.transform.SetParent(model.transform, false);
            var hurtBox = hurtBoxObject.AddComponent<HurtBox>();
            hurtBox.healthComponent = go.GetComponent<HealthComponent>();
            var group = model.AddComponent<HurtBoxGroup>();
            group.mainHurtBox = hurtBox;

            var bodyMachine = go.AddComponent<EntityStateMachine>();
            bodyMachine.customName = "Body";
            bodyMachine.mainStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));
            var weaponMachine = go.AddComponent<EntityStateMachine>();
            weaponMachine.customName = "Weapon";
            weaponMachine.mainStateType = new SerializableEntityStateType(typeof(Idle));
            weaponMachine.initialStateType = weaponMachine.mainStateType;

            var skills = go.AddComponent<SkillLocator>();
            skills.primary = Skill(go, baseName, "Primary");
            skills.secondary = Skill(go, baseName, "Secondary");
            skills.utility = Skill(go, baseName, "Utility");
            skills.special = Skill(go, baseName, "Special");
            return go;
        }

        // A skill slot whose family holds two variants, as the game's survivors' slots do.
        static GenericSkill Skill(GameObject go, string baseName, string slot)
        {
            var skill = go.AddComponent<GenericSkill>();
            skill.skillName = baseName + slot;
            var family = ScriptableObject.CreateInstance<SkillFamily>();
            family.name = baseName + slot + "Family";
            family.variants = Enumerable.Range(1, 2).Select(i =>
            {
                var def = ScriptableObject.CreateInstance<SkillDef>();
                def.name = def.skillName = $"{baseName}{slot}{i}";
                def.skillNameToken = $"{baseName.ToUpperInvariant()}_{slot.ToUpperInvariant()}{i}_NAME";
                def.icon = new Sprite { name = $"tex{baseName}{slot}{i}Icon" };
                def.activationStateMachineName = "Weapon";
                def.activationState = new SerializableEntityStateType(typeof(Idle));
                return new SkillFamily.Variant { skillDef = def, viewableNode = new ViewablesCatalog.Node(def.skillNameToken, false, null) };
            }).ToArray();
            R2API.Utils.Reflection.SetFieldValue(skill, "_skillFamily", family);
            return skill;
        }

        // A melee hit box group on a catalogue model: one box in front of the body.
        internal static HitBoxGroup HitBoxGroupFor(Transform model, string groupName)
        {
            if (!model.gameObject.lazyChildren) return null;
            var holder = new GameObject(groupName);
            holder.transform.SetParent(model, false);
            var box = new GameObject(groupName + "Box");
            box.transform.SetParent(holder.transform, false);
            box.transform.localPosition = new Vector3(0, 1, 1.5f);
            box.transform.localScale = new Vector3(3, 3, 3);
            var group = holder.AddComponent<HitBoxGroup>();
            group.groupName = groupName;
            group.hitBoxes = new[] { box.AddComponent<HitBox>() };
            return group;
        }
    }
}
