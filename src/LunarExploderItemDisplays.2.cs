/*
 * Builds the item display rules for the LunarExploder character. InitializeItemDisplays first
 * fills a lowercase-name lookup of display prefabs taken from the Commando body's rules, then
 * creates an empty rule set and attaches it to the character's model. SetItemDisplays must run
 * after that, because it writes into that rule set and calls LoadDisplay, which reads the lookup.
 * The elite affix displays are copied from the stock LunarExploderBody, while two equipment
 * displays are built here and parented to the MuzzleCore child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using RoR2.CharacterSpeech;
using UnityEngine;

namespace Lemurian
{
    public static class LunarExploderItemDisplays
    {
        /// <summary>
        /// Shared by both setup methods: it is created in InitializeItemDisplays and filled in
        /// SetItemDisplays.
        /// </summary>
        internal static ItemDisplayRuleSet itemDisplayRuleSet;
        internal static List<ItemDisplayRuleSet.KeyAssetRuleGroup> itemDisplayRules;


        internal static void InitializeItemDisplays()
        {
            PopulateDisplays();

            CharacterModel characterModel = LunarExploder.myCharacter.GetComponentInChildren<CharacterModel>();

            itemDisplayRuleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            itemDisplayRuleSet.name = "idrsLunarExploder";

            // The model now points at an empty set, which gains rules only when SetItemDisplays
            // fills it.
            characterModel.itemDisplayRuleSet = itemDisplayRuleSet;
        }

        internal static void SetItemDisplays()
        {
            // The list is rebuilt from scratch on each call, so a second call replaces the rules
            // instead of adding to them.
            itemDisplayRules = new List<ItemDisplayRuleSet.KeyAssetRuleGroup>();

            // Each affix entry reuses the stock LunarExploderBody's display group for that
            // equipment, so the elite visuals match the stock monster.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixRed,
                displayRuleGroup = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LunarExploderBody").GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixRed)
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixBlue,
                displayRuleGroup = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LunarExploderBody").GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixBlue)
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixWhite,
                displayRuleGroup = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LunarExploderBody").GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixWhite)
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixPoison,
                displayRuleGroup = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LunarExploderBody").GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixPoison)
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixHaunted,
                displayRuleGroup = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LunarExploderBody").GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixHaunted)
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.Jetpack,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new ItemDisplayRule[]
                    {
                        new ItemDisplayRule
                        {
                            // A zero localScale makes the attached prefab render at no visible
                            // size, while it stays parented to MuzzleCore.
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayBugWings"),
                            childName = "MuzzleCore",
                            localPos = new Vector3(0F, -1F, -0.5F),
                            localAngles = new Vector3(205F, 0F, 0F),
                            localScale = new Vector3(0f, 0f, 0f),
                            limbMask = LimbFlags.None,
                        }
                    }
                }
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.GoldGat,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new ItemDisplayRule[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayGoldGat"),
                            childName = "MuzzleCore",
                            localPos = new Vector3(0F, 0F, 0F),
                            localAngles = new Vector3(0f, -90f, 0f),
                            localScale = new Vector3(0f, 0f, 0f),
                            limbMask = LimbFlags.None,
                        }
                    }
                }
            });

            // The array must be assigned before GenerateRuntimeValues, which builds its runtime
            // lookup from it. ToArray takes a copy, so later changes to the list are not picked
            // up.
            itemDisplayRuleSet.keyAssetRuleGroups = itemDisplayRules.ToArray();
            itemDisplayRuleSet.GenerateRuntimeValues();
        }

        internal static void PopulateDisplays()
        {
            // Commando's rule set is read only as a source of display prefabs; its positions and
            // angles are not used.
            ItemDisplayRuleSet commandoRuleSet = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().itemDisplayRuleSet;

            foreach (ItemDisplayRuleSet.KeyAssetRuleGroup keyAssetRuleGroup in commandoRuleSet.keyAssetRuleGroups)
            {
                ItemDisplayRule[] itemDisplayRules = keyAssetRuleGroup.displayRuleGroup.rules;
                for (int i = 0; i < itemDisplayRules.Length; i++)
                {
                    GameObject itemDisplayPrefab = itemDisplayRules[i].followerPrefab;
                    if (itemDisplayPrefab)
                    {
                        string name = itemDisplayPrefab.name;
                        name = name?.ToLower();
                        // Keys are lowercased and the first prefab seen under a name is kept, so
                        // later duplicates are ignored.
                        if (!itemDisplayPrefabs.ContainsKey(name))
                        {
                            itemDisplayPrefabs[name] = itemDisplayPrefab;
                        }
                    }
                }
            }
        }

        internal static GameObject LoadDisplay(string name)
        {
            string nameLower = name.ToLower();
            // The second check is Unity's object truth test. A destroyed prefab therefore returns
            // null, just as an unknown name does.
            if (itemDisplayPrefabs.ContainsKey(nameLower) && itemDisplayPrefabs[nameLower])
            {
                return itemDisplayPrefabs[nameLower];
            }
            return null;
        }

        //prefab dictionary
        private static Dictionary<string, GameObject> itemDisplayPrefabs = new Dictionary<string, GameObject>();
    }
}
