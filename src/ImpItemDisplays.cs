/*
 * Gives the Imp character model its own item display rule set, so that equipment is drawn on the
 * body. InitializeItemDisplays runs first: it fills a name-to-prefab cache from the Commando
 * body's display rules and attaches an empty rule set to the Imp model. SetItemDisplays then fills
 * that rule set. Elite affix equipment reuses the rule groups from the base game's Imp body, while
 * two equipment entries get their own rules whose prefabs come from the cache through LoadDisplay.
 * SetItemDisplays needs InitializeItemDisplays to have run first, because it writes into the
 * shared itemDisplayRuleSet field.
 */
using System.Collections.Generic;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using GameAssetPathsBetter = RoR2BepInExPack.GameAssetPathsBetter;
using RiskOfOptions;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;
using System;
using System.Reflection.Emit;
using R2API;
using UnityEngine.Networking;

namespace Lemurian
{
    // Item Displays
    public static class ImpItemDisplays
    {
        #region InitializeItemDisplays
        /// <summary>
        /// Created by InitializeItemDisplays and filled by SetItemDisplays; it is null until
        /// InitializeItemDisplays has run.
        /// </summary>
        internal static ItemDisplayRuleSet itemDisplayRuleSet;
        /// <summary>
        /// Working list that SetItemDisplays rebuilds from scratch on each call before copying it
        /// into the rule set as an array.
        /// </summary>
        internal static List<ItemDisplayRuleSet.KeyAssetRuleGroup> itemDisplayRules;

        /// <summary>
        /// Fills the prefab cache before anything else, so later LoadDisplay calls can find
        /// Commando display prefabs. It then hands the model a new, empty rule set that
        /// SetItemDisplays fills afterwards.
        /// </summary>
        internal static void InitializeItemDisplays()
        {
            // Populate Item Displays
            PopulateDisplays();

            // Load Model
            CharacterModel itemDisplayModel = Imp.myCharacter.GetComponentInChildren<CharacterModel>();

            // Create RuleSet
            itemDisplayRuleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            // Gives the rule set the name "idrsImp".
            itemDisplayRuleSet.name = "idrs" + "Imp";

            // Set RuleSet
            itemDisplayModel.itemDisplayRuleSet = itemDisplayRuleSet;
        }  
        #endregion
    
        /// <summary>
        /// Each group pairs an equipment key asset with the display rules used when that equipment
        /// is held. Reads and writes the itemDisplayRuleSet field, so it must run after
        /// InitializeItemDisplays.
        /// </summary>
        internal static void SetItemDisplays()
        {
            // A new list is built on every call, so calling this again replaces the earlier
            // entries rather than adding to them.
            itemDisplayRules = new List<ItemDisplayRuleSet.KeyAssetRuleGroup>();

            // Add Item Displays
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixRed,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Imp/ImpBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixRed)
            });

            // Like the entry above, this copies the base Imp's existing rule group for the affix
            // instead of placing the display by hand.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixBlue,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Imp/ImpBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixBlue)
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixWhite,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Imp/ImpBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixWhite)
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixPoison,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Imp/ImpBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixPoison)
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixHaunted,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Imp/ImpBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixHaunted)
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixLunar,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Imp/ImpBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixLunar)
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = DLC1Content.Equipment.EliteVoidEquipment,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Imp/ImpBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(DLC1Content.Equipment.EliteVoidEquipment)
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = DLC2Content.Equipment.EliteAurelioniteEquipment,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Imp/ImpBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(DLC2Content.Equipment.EliteAurelioniteEquipment)
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = DLC2Content.Equipment.EliteBeadEquipment,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Imp/ImpBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(DLC2Content.Equipment.EliteBeadEquipment)
            });

            // This equipment has no static content field here, so it is loaded by address. The
            // same asset is loaded once for the key and again for the lookup on the base Imp's
            // rule set.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = Addressables.LoadAssetAsync<EquipmentDef>("RoR2/DLC1/EliteEarth/EliteEarthEquipment.asset").WaitForCompletion(),
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Imp/ImpBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(Addressables.LoadAssetAsync<EquipmentDef>("RoR2/DLC1/EliteEarth/EliteEarthEquipment.asset").WaitForCompletion())
            });

            // Hand-built rule: the bug wings prefab is parented to the model's "Neck" child.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.Jetpack,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            // With localScale at zero on every axis, the parented prefab is drawn
                            // at zero size. LoadDisplay returns null if "DisplayBugWings" was not
                            // cached, and followerPrefabAddress still holds the addressable
                            // reference to the same prefab.
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayBugWings"),
                            childName = "Neck",
                            localPos = new Vector3(0, -1, -0.5f),
                            localAngles = new Vector3(205, 0, 0),
                            localScale = new Vector3(0, 0, 0),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_Jetpack.DisplayBugWings_prefab)
                        }
                    }
                }
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.GoldGat,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            // Same pattern for the gold gat, parented to "Center" and turned -90
                            // degrees about Y, also at zero scale.
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayGoldGat"),
                            childName = "Center",
                            localPos = new Vector3(0, 0, 0),
                            localAngles = new Vector3(0, -90, 0),
                            localScale = new Vector3(0, 0, 0),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_GoldGat.DisplayGoldGat_prefab)
                        }
                    }
                }
            });

            // Apply Item Displays
            itemDisplayRuleSet.keyAssetRuleGroups = itemDisplayRules.ToArray();

            // Must come after the array assignment, because it derives the rule set's runtime
            // values from keyAssetRuleGroups.
            itemDisplayRuleSet.GenerateRuntimeValues();
        }

        /// <summary>
        /// Cache keyed by lowercase prefab name, so lookups ignore case.
        /// </summary>
        private static Dictionary<string, GameObject> itemDisplayPrefabs = new Dictionary<string, GameObject>();
        /// <summary>
        /// Loads the Commando body and walks every rule of every key asset group in its display
        /// rule set. Each follower prefab that is present gets cached under its lowercase name.
        /// </summary>
        internal static void PopulateDisplays()
        {
            // The rule set is reached through the body's ModelLocator, which points to the model
            // transform carrying the CharacterModel.
            ItemDisplayRuleSet itemDisplaySet = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion().GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().itemDisplayRuleSet;
            foreach (ItemDisplayRuleSet.KeyAssetRuleGroup ruleGroup in itemDisplaySet.keyAssetRuleGroups)
            {
                // One key asset can have several rules, for example one display per limb, and each
                // rule's prefab is considered.
                foreach (ItemDisplayRule rule in ruleGroup.displayRuleGroup.rules)
                {
                    GameObject followerPrefab = rule.followerPrefab;
                    // Unity's object truth test skips rules that have no prefab or whose prefab
                    // has been destroyed.
                    if (followerPrefab)
                    {
                        string prefabName = followerPrefab.name;
                        // The first prefab seen for a name wins. If two rules share a prefab name,
                        // later ones are ignored rather than overwriting the cached entry.
                        if (!itemDisplayPrefabs.ContainsKey(prefabName?.ToLower()))
                        {
                            itemDisplayPrefabs[prefabName?.ToLower()] = followerPrefab;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Case-insensitive lookup in the cache. For example, "DisplayGoldGat" is looked up as
        /// "displaygoldgat". It only finds entries after PopulateDisplays has run.
        /// </summary>
        internal static GameObject LoadDisplay(string name)
        {
            if (itemDisplayPrefabs.ContainsKey(name.ToLower()))
            {
                // Unity's object truth test also rejects a cached prefab that has since been
                // destroyed, and that case falls through to null.
                if (itemDisplayPrefabs[name.ToLower()]) return itemDisplayPrefabs[name.ToLower()];
            }

            // Reached when the name is not cached or the cached prefab is gone, so the rule ends
            // up with a null followerPrefab.
            return null;
        }
    }
}
