// Stand-in for the game's content types: skills and skill families, entity state machines,
// survivors, skins, item display rules, language, content packs, catalogues, the application's
// load event, crosshair overrides and the legacy resource loader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public string skillName, skillNameToken, skillDescriptionToken;
        public string[] keywordTokens = new string[0];
        public Sprite icon;
        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public InterruptPriority interruptPriority = InterruptPriority.Any;
        public float baseRechargeInterval = 1f;
        public int baseMaxStock = 1, rechargeStock = 1, requiredStock = 1, stockToConsume = 1;
        public bool beginSkillCooldownOnSkillEnd, fullRestockOnAssign = true, isCombatSkill = true, mustKeyPress,
            cancelSprintingOnActivation = true, canceledFromSprinting;
    }

    public class SkillFamily : ScriptableObject
    {
        public struct Variant
        {
            public SkillDef skillDef;
            public ViewablesCatalog.Node viewableNode;
        }
        public Variant[] variants = new Variant[0];
    }
}

namespace RoR2
{
    public static class ViewablesCatalog
    {
        public class Node
        {
            public readonly string name;
            public readonly bool isFolder;
            public Node parent;
            public Node(string name, bool isFolder, Node parent = null) { this.name = name; this.isFolder = isFolder; this.parent = parent; }
        }
    }

    public class EntityStateMachine : MonoBehaviour, StandIn.ITicking
    {
        public string customName;
        public SerializableEntityStateType initialStateType;
        public SerializableEntityStateType mainStateType;
        public EntityState state { get; private set; }
        EntityState nextState;
        public bool destroying => !gameObject || destroyed;

        public void SetNextState(EntityState newNextState)
        {
            nextState = newNextState;
        }
        public void SetNextStateToMain() => SetNextState(EntityStateCatalog.InstantiateState(mainStateType));
        public bool CanInterruptState(InterruptPriority interruptPriority)
            => state == null || (nextState ?? state).GetMinimumInterruptPriority() <= interruptPriority;

        internal void ApplyNextState()
        {
            if (nextState == null) return;
            var s = nextState;
            nextState = null;
            SetState(s);
        }

        public void SetState(EntityState newState)
        {
            var old = state;
            old?.OnExit();
            newState.outer = this;
            state = newState;
            StandIn.World.Log($"state {gameObject.name} {customName}: {old?.GetType().Name ?? "-"} -> {newState.GetType().Name}");
            newState.OnEnter();
        }

        internal void Begin()
        {
            var type = initialStateType.stateType ?? mainStateType.stateType;
            if (state == null && type != null) SetState(EntityStateCatalog.InstantiateState(new SerializableEntityStateType(type)));
        }

        void StandIn.ITicking.Tick(float dt)
        {
            ApplyNextState();
            if (state == null || !gameObject) return;
            state.fixedAge += dt;
            state.age += dt;
            state.FixedUpdate();
            if (state != null && !destroying) state.Update();
            ApplyNextState();
        }
    }

    public static class EntityStateCatalog
    {
        public static EntityState InstantiateState(SerializableEntityStateType type)
            => type.stateType == null ? new Idle() : (EntityState)Activator.CreateInstance(type.stateType);
    }

    public class SurvivorDef : ScriptableObject
    {
        public string cachedName;
        public GameObject bodyPrefab, displayPrefab;
        public string descriptionToken, outroFlavorToken, mainEndingEscapeFailureFlavorToken;
        public Color primaryColor;
        public float desiredSortPosition;
        public bool hidden;
    }

    public class SkinDefParams : ScriptableObject
    {
        public CharacterModel.RendererInfo[] rendererInfos = new CharacterModel.RendererInfo[0];
        public SkinDef.MeshReplacement[] meshReplacements = new SkinDef.MeshReplacement[0];
    }

    public class SkinDef : ScriptableObject
    {
        public struct MeshReplacement { public Renderer renderer; }
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDefParams skinDefParams;
        public AssetReferenceT<SkinDefParams> skinDefParamsAddress;

        // Puts the skin's materials on the renderers of the model it is applied to; the renderers
        // are found by name under that model, as the skin was made on another copy of it.
        public void Apply(GameObject modelObject)
        {
            // Only the renderer infos are applied here: the mesh replacements in skinDefParams are
            // never used, unlike the game's Apply, which also swaps the meshes they name.
            var infos = skinDefParams ? skinDefParams.rendererInfos : new CharacterModel.RendererInfo[0];
            var model = modelObject.GetComponent<CharacterModel>();
            var applied = new List<CharacterModel.RendererInfo>();
            foreach (var info in infos)
            {
                var r = info.renderer ? Find(modelObject, info.renderer) : null;
                if (r) r.sharedMaterial = info.defaultMaterial;
                var copy = info; copy.renderer = r;
                applied.Add(copy);
            }
            if (model && applied.Count > 0) model.baseRendererInfos = applied.ToArray();
            StandIn.World.Log($"skin {modelObject.name} {nameToken} ({string.Join(", ", infos.Select(i => i.defaultMaterial ? i.defaultMaterial.name : "-"))})");
        }

        static Renderer Find(GameObject root, Renderer like)
            => root.GetComponentsInChildren<Renderer>().FirstOrDefault(r => r == like)
               ?? root.GetComponentsInChildren<Renderer>().FirstOrDefault(r => r.gameObject.name == like.gameObject.name);
    }

    public enum ItemDisplayRuleType { ParentedPrefab, LimbMask }
    [Flags] public enum LimbFlags { None = 0 }
    public struct ItemDisplayRule
    {
        public ItemDisplayRuleType ruleType;
        public GameObject followerPrefab;
        public AssetReferenceGameObject followerPrefabAddress;
        public string childName;
        public Vector3 localPos, localAngles, localScale;
        public LimbFlags limbMask;
    }
    public class DisplayRuleGroup
    {
        public ItemDisplayRule[] rules;
        public static DisplayRuleGroup empty => new DisplayRuleGroup();
    }
    public class ItemDisplayRuleSet : ScriptableObject
    {
        public struct KeyAssetRuleGroup
        {
            public UnityEngine.Object keyAsset;
            public DisplayRuleGroup displayRuleGroup;
        }
        public KeyAssetRuleGroup[] keyAssetRuleGroups = new KeyAssetRuleGroup[0];
        // Set on the rule sets of catalogue bodies, whose display rules are not known here: a
        // group asked for is made as one blank display on the head.
        internal bool placeholder;

        public DisplayRuleGroup FindDisplayRuleGroup(UnityEngine.Object keyAsset)
        {
            foreach (var g in keyAssetRuleGroups)
                if (g.keyAsset == keyAsset && g.displayRuleGroup != null) return g.displayRuleGroup;
            if (!placeholder || !keyAsset) return DisplayRuleGroup.empty;
            var display = StandIn.Assets.Placeholder("Display" + keyAsset.name);
            var group = new DisplayRuleGroup
            {
                rules = new[] { new ItemDisplayRule { ruleType = ItemDisplayRuleType.ParentedPrefab, followerPrefab = display, childName = "Head", localScale = Vector3.one } }
            };
            keyAssetRuleGroups = keyAssetRuleGroups.Append(new KeyAssetRuleGroup { keyAsset = keyAsset, displayRuleGroup = group }).ToArray();
            return group;
        }
        /// <summary>
        /// The body is empty here, whereas the game builds its lookup tables from the key asset
        /// groups in this call; FindDisplayRuleGroup in this stub searches the array directly, so
        /// skipping this call changes nothing here.
        /// </summary>
        public void GenerateRuntimeValues() { }
    }

    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        public static string GetString(string token) => token != null && strings.TryGetValue(token, out var s) ? s : token;
    }

    public class RoR2Application : MonoBehaviour
    {
        public static event Action onLoad;
        internal static void RaiseOnLoad() => onLoad?.Invoke();
    }

    public static class LegacyResourcesAPI
    {
        public static T Load<T>(string path) where T : UnityEngine.Object => StandIn.Assets.Load<T>(path);
    }

    public class SceneInfo : MonoBehaviour
    {
        public static SceneInfo instance;
        public Navigation.NodeGraph groundNodes { get; internal set; } = ScriptableObject.CreateInstance<Navigation.NodeGraph>();
    }
}

namespace RoR2.Navigation
{
    // The stage is a flat ground plane, so every point on it is a node.
    public class NodeGraph : ScriptableObject
    {
        public struct NodeIndex { internal Vector3 position; internal bool valid; }
        /// <summary>
        /// Hull class and maxDistance are ignored, and the index is always valid, unlike the game,
        /// which gives an invalid index when no node for that hull lies within maxDistance; so a
        /// caller's "no node found" branch never runs here.
        /// </summary>
        public NodeIndex FindClosestNode(Vector3 position, HullClassification hullClassification, float maxDistance = float.PositiveInfinity)
            => new NodeIndex { position = new Vector3(position.x, 0f, position.z), valid = true };
        public bool GetNodePosition(NodeIndex nodeIndex, out Vector3 position)
        {
            position = nodeIndex.position;
            return nodeIndex.valid;
        }
    }
}

namespace RoR2.UI
{
    public static class CrosshairUtils
    {
        public enum OverridePriority { Skill, PrioritySkill }
        // A request holds its crosshair on the body until it is disposed.
        public class OverrideRequest : IDisposable
        {
            internal CharacterBody body;
            internal GameObject crosshairPrefab;
            public void Dispose()
            {
                if (body == null) return;
                StandIn.World.Log($"crosshair {body.name} {crosshairPrefab?.name} released");
                body = null;
            }
        }
        /// <summary>
        /// The priority is ignored and every request is only logged and returned, unlike the game,
        /// where the highest-priority request decides which crosshair the body shows.
        /// </summary>
        public static OverrideRequest RequestOverrideForBody(CharacterBody body, GameObject crosshairPrefab, OverridePriority priority)
        {
            StandIn.World.Log($"crosshair {body.name} {crosshairPrefab?.name} requested");
            return new OverrideRequest { body = body, crosshairPrefab = crosshairPrefab };
        }
    }
}

namespace RoR2.ContentManagement
{
    public interface IContentPackProvider
    {
        string identifier { get; }
        IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
        IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
        IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
    }
    public class LoadStaticContentAsyncArgs { public void ReportProgress(float p) { } }
    public class GetContentPackAsyncArgs { public ContentPack output = new ContentPack(); }
    public class FinalizeAsyncArgs { public void ReportProgress(float p) { } }

    public class NamedAssetCollection<T> : IEnumerable<T>
    {
        readonly List<T> items = new List<T>();
        public void Add(T[] newItems) => items.AddRange(newItems);
        public int Count => items.Count;
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
        internal void CopyFrom(NamedAssetCollection<T> src) { items.Clear(); items.AddRange(src.items); }
    }

    public class ContentPack
    {
        public string identifier;
        public NamedAssetCollection<BuffDef> buffDefs = new NamedAssetCollection<BuffDef>();
        public NamedAssetCollection<Type> entityStateTypes = new NamedAssetCollection<Type>();
        public NamedAssetCollection<Skills.SkillDef> skillDefs = new NamedAssetCollection<Skills.SkillDef>();
        public NamedAssetCollection<Skills.SkillFamily> skillFamilies = new NamedAssetCollection<Skills.SkillFamily>();
        public NamedAssetCollection<SurvivorDef> survivorDefs = new NamedAssetCollection<SurvivorDef>();
        public NamedAssetCollection<GameObject> bodyPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> masterPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> projectilePrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<EffectDef> effectDefs = new NamedAssetCollection<EffectDef>();

        public static void Copy(ContentPack src, ContentPack dest)
        {
            dest.identifier = src.identifier;
            dest.buffDefs.CopyFrom(src.buffDefs); dest.entityStateTypes.CopyFrom(src.entityStateTypes);
            dest.skillDefs.CopyFrom(src.skillDefs); dest.skillFamilies.CopyFrom(src.skillFamilies);
            dest.survivorDefs.CopyFrom(src.survivorDefs); dest.bodyPrefabs.CopyFrom(src.bodyPrefabs);
            dest.masterPrefabs.CopyFrom(src.masterPrefabs); dest.projectilePrefabs.CopyFrom(src.projectilePrefabs);
            dest.effectDefs.CopyFrom(src.effectDefs);
        }
    }

    public static class ContentManager
    {
        public delegate void AddContentPackProviderDelegate(IContentPackProvider contentPackProvider);
        public delegate void CollectContentPackProvidersDelegate(AddContentPackProviderDelegate addContentPackProvider);
        public static event CollectContentPackProvidersDelegate collectContentPackProviders;
        public static readonly List<ContentPack> loadedPacks = new List<ContentPack>();

        // The game's load: collect the providers, then run each one's three steps to the end.
        public static void LoadContent()
        {
            var providers = new List<IContentPackProvider>();
            collectContentPackProviders?.Invoke(providers.Add);
            // Each provider here runs all three of its steps before the next provider starts its
            // first step, unlike the game, which runs each step for all providers together across
            // frames and begins a step only after every provider has finished the one before. So
            // code that relies on another provider having finished its static load can act
            // differently here, depending on the order in which providers were added.
            foreach (var p in providers)
            {
                Run(p.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()));
                var args = new GetContentPackAsyncArgs();
                Run(p.GenerateContentPackAsync(args));
                Run(p.FinalizeAsync(new FinalizeAsyncArgs()));
                args.output.identifier = p.identifier;
                loadedPacks.Add(args.output);
                foreach (var e in args.output.effectDefs) EffectCatalog.Register(e);
            }
        }
        static void Run(IEnumerator e) { while (e.MoveNext()) { } }
    }
}
