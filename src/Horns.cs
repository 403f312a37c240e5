/*
 * Places copies of an elite equipment's display prefabs on a character model, each under the bone
 * its display rule names, using the rule's local position, angles and scale. ApplyLemurianHorns
 * picks the equipment from Loader settings when enabled, adds copies only while the horn toggle is
 * on, and destroys its copies when disabled. ApplyElderHorns always uses the AffixRed group, adds
 * copies once at Start and never removes them. Both get each prefab through LoadFollowerPrefab,
 * whose cache is shared by every component.
 */
using R2API;
using RoR2;
using UnityEngine;
using R2API.Utils;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using RoR2.ContentManagement;

namespace Lemurian
{
    public static class Horns
    {
        /// <summary>
        /// Keyed by the address runtime key as text. Only non-null loads are stored and nothing
        /// here removes entries, so each key is loaded once while its prefab lives.
        /// </summary>
        private static readonly Dictionary<string, GameObject> followerPrefabCache
    = new Dictionary<string, GameObject>();

        /// <summary>
        /// A rule's direct prefab reference wins; otherwise its address is loaded, or taken from
        /// the cache when an earlier load succeeded. Returns null when the rule has neither a
        /// reference nor a valid key, or when the load gives nothing.
        /// </summary>
        internal static GameObject LoadFollowerPrefab(ItemDisplayRule rule)
        {
            if (rule.followerPrefab != null)
                return rule.followerPrefab;

            var asset = rule.followerPrefabAddress;
            if (asset == null || !asset.RuntimeKeyIsValid())
                return null;

            string key = asset.RuntimeKey.ToString();

            if (followerPrefabCache.TryGetValue(key, out var cached))
            {
                // Unity's == treats a destroyed GameObject as null, so a cached prefab that has
                // since been destroyed falls through and is loaded again.
                if (cached != null)
                    return cached;
            }

            var handle = Addressables.LoadAssetAsync<GameObject>(asset.RuntimeKey);
            // WaitForCompletion blocks until the load ends, so the first call for a key can stall
            // the frame; failed loads are not cached and are tried again on every call.
            GameObject prefab = handle.WaitForCompletion();

            if (prefab != null)
                followerPrefabCache[key] = prefab;

            return prefab;
        }

        /// <summary>
        /// The name is lowercased before every lookup, so entries are found only under lowercase
        /// keys, and "Horn" and "horn" reach the same one. A missing key and an entry holding a
        /// destroyed object both give null.
        /// </summary>
        internal static GameObject LoadDisplay(string name)
        {

            if (itemDisplayPrefabs.ContainsKey(name.ToLower()))
            {
                if (itemDisplayPrefabs[name.ToLower()])
                    return itemDisplayPrefabs[name.ToLower()];
            }
            return null;
        }

        static Dictionary<string, GameObject> itemDisplayPrefabs = new Dictionary<string, GameObject>
    {
        };

        public class ApplyLemurianHorns : MonoBehaviour
        {
            private CharacterModel model;
            private ChildLocator childLocator;
            private DisplayRuleGroup hornGroup;
            /// <summary>
            /// Every copy Apply makes, kept so OnDisable destroys exactly those and no other
            /// children.
            /// </summary>
            private readonly List<GameObject> hornInstances = new List<GameObject>();

            /// <summary>
            /// Both components are searched for on this object and its children; if either is
            /// absent it returns before choosing a group, and a later AddHorns call also returns at
            /// once.
            /// </summary>
            public void OnEnable()
            {
                model = GetComponentInChildren<CharacterModel>();
                childLocator = GetComponentInChildren<ChildLocator>();

                if (model == null || childLocator == null)
                    return;

                // If the setting matches no branch, hornGroup keeps its default value with null
                // rules, and AddHorns returns at its rules check.
                if (Loader.Hornchoser.Value == Loader.HornChoser.Fire)
                {
                    // Each branch fetches the model's display rule group for one elite equipment;
                    // the Fire setting, for example, takes the AffixRed group.
                    hornGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixRed);
                }
                else if (Loader.Hornchoser.Value == Loader.HornChoser.Ice)
                {
                    hornGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixWhite);
                }
                else if (Loader.Hornchoser.Value == Loader.HornChoser.Thunder)
                {
                    hornGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixBlue);
                }
                else if (Loader.Hornchoser.Value == Loader.HornChoser.Haunted)
                {
                    hornGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixHaunted);
                }
                else if (Loader.Hornchoser.Value == Loader.HornChoser.Poison)
                {
                    hornGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixPoison);
                }
                else if (Loader.Hornchoser.Value == Loader.HornChoser.Gold)
                {
                    hornGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(DLC2Content.Equipment.EliteAurelioniteEquipment);
                }
                else if (Loader.Hornchoser.Value == Loader.HornChoser.Lunar)
                {
                    hornGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixLunar);
                }
                else if (Loader.Hornchoser.Value == Loader.HornChoser.Void)
                {
                    hornGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(DLC1Content.Equipment.EliteVoidEquipment);
                }
                else if (Loader.Hornchoser.Value == Loader.HornChoser.Antler)
                {
                    // This one equipment is loaded by address and waited on every time the
                    // component is enabled with this setting.
                    hornGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(Addressables.LoadAssetAsync<EquipmentDef>("RoR2/DLC1/EliteEarth/EliteEarthEquipment.asset").WaitForCompletion());
                }
                else if (Loader.Hornchoser.Value == Loader.HornChoser.Bead)
                {
                    hornGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(DLC2Content.Equipment.EliteBeadEquipment);
                }

                // The group is still looked up when the toggle is off; only the copying is
                // skipped.
                if (Loader.EliteHorns.Value)
                {
                    AddHorns();
                }
            }

            // The horns go with the component, so enabling it again does not add a second set.
            public void OnDisable()
            {
                foreach (GameObject instance in hornInstances)
                {
                    Destroy(instance);
                }
                hornInstances.Clear();
            }


            /// <summary>
            /// Places one copy per rule in the chosen group. A rule is skipped when its childName
            /// is not a bone of this model or its prefab cannot be loaded, so a group can give
            /// fewer copies than it has rules.
            /// </summary>
            public void AddHorns()
            {
                if (model == null || childLocator == null)
                    return;

                if (hornGroup.rules == null)
                    return;

                foreach (ItemDisplayRule rule in hornGroup.rules)
                {
                    Transform parent = childLocator.FindChild(rule.childName);
                    if (parent == null)
                    {
                        continue;
                    }

                    GameObject prefab = LoadFollowerPrefab(rule);
                    if (prefab == null)
                    {
                        continue;
                    }

                    // Rule angles are Euler degrees turned into a rotation; (0, 90, 0), for
                    // example, becomes a quarter turn about the bone's up axis.
                    Apply(
                        model,
                        prefab,
                        parent,
                        rule.localPos,
                        Quaternion.Euler(rule.localAngles),
                        rule.localScale
                    );
                }
            }

            /// <summary>
            /// Parents the copy to the bone first and then overwrites its local position, rotation
            /// and scale, so the rule's values are measured from the bone rather than from the
            /// world.
            /// </summary>
            public void Apply(
            CharacterModel characterModel,
            GameObject prefab,
            Transform parent,
            Vector3 localPosition,
            Quaternion localRotation,
            Vector3 localScale)
            {
                if (prefab == null || parent == null)
                    return;

                GameObject instance = Object.Instantiate(prefab, parent);
                hornInstances.Add(instance);
                
                instance.transform.localPosition = localPosition;
                instance.transform.localRotation = localRotation;
                instance.transform.localScale = localScale;

                // A LimbMatcher on the copy is given this model's ChildLocator; the Unity bool
                // test skips this when either one is absent or destroyed.
                var lm = instance.GetComponent<LimbMatcher>();
                if (lm && childLocator)
                {
                    lm.SetChildLocator(childLocator);
                }
            }
        }
    

    /// <summary>
    /// Ignores the Loader settings and keeps no list of its copies, and it has no OnDisable, so
    /// nothing in this class destroys the copies it adds.
    /// </summary>
    public class ApplyElderHorns : MonoBehaviour
    {
        private CharacterModel model;
        private ChildLocator childLocator;

        /// <summary>
        /// Start runs once per component, so copies are added only once even if the component is
        /// disabled and enabled again.
        /// </summary>
        public void Start()
        {
            model = GetComponentInChildren<CharacterModel>();
            childLocator = GetComponentInChildren<ChildLocator>();

            AddHorns();
        }

        public void AddHorns()
        {
            // The rule set is checked here because the group lookup below reads it.
            if (model == null || childLocator == null || model.itemDisplayRuleSet == null)
                return;

            var hornGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixRed);

            if (hornGroup.rules == null)
                return;

            foreach (ItemDisplayRule rule in hornGroup.rules)
            {
                var parent = childLocator.FindChild(rule.childName);
                if (parent == null)
                {
                    continue;
                }

                var prefab = LoadFollowerPrefab(rule);
                if (prefab == null)
                {
                    continue;
                }

                Apply(
                    model,
                    prefab,
                    parent,
                    rule.localPos,
                    Quaternion.Euler(rule.localAngles),
                    rule.localScale
                );
            }
        }

            /// <summary>
            /// Same steps as ApplyLemurianHorns.Apply, but it hands any LimbMatcher this component's
            /// childLocator.
            /// </summary>
            public void Apply(
CharacterModel characterModel,
GameObject prefab,
Transform parent,
Vector3 localPosition,
Quaternion localRotation,
Vector3 localScale)
            {
                if (prefab == null || parent == null)
                    return;
                GameObject instance = UnityEngine.Object.Instantiate(prefab, parent);

                instance.transform.localPosition = localPosition;
                instance.transform.localRotation = localRotation;
                instance.transform.localScale = localScale;

                var lm = instance.GetComponent<LimbMatcher>();
                if (lm && childLocator)
                {
                    lm.SetChildLocator(childLocator);
                }
            }
        }
    }
    }
