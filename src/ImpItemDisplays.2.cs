/*
 * Builds the item display rule set for the Imp character. PopulateDisplays indexes every follower
 * prefab in the game's Commando display rules by lowercased name, and LoadDisplay looks prefabs up
 * in that index. InitializeItemDisplays fills the index, creates an empty rule set named idrsImp
 * and assigns it to the character's CharacterModel. SetItemDisplays then fills that same rule set,
 * so it must run after InitializeItemDisplays. The elite affix entries are copied from the game's
 * own ImpBody rule set, while the Jetpack and GoldGat entries are built here from looked-up
 * prefabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using R2API;
using UnityEngine;
using RoR2;
using static R2API.DamageAPI;
using static R2API.RecalculateStatsAPI;
using UnityEngine.AddressableAssets;
using RoR2.ContentManagement;

namespace Lemurian
{
    public static class ImpItemDisplays
    {

        // quick setup for basic item displays for Imp

        internal static List<ItemDisplayRuleSet.KeyAssetRuleGroup> itemDisplayRules;

        /// <summary>
        /// Created in InitializeItemDisplays and filled by SetItemDisplays, so it is null until
        /// InitializeItemDisplays has run.
        /// </summary>
        internal static ItemDisplayRuleSet itemDisplayRuleSet;

        internal static void InitializeItemDisplays()
        {
            PopulateDisplays();

            // Takes the first CharacterModel found anywhere under the Imp character object.
            var charModel = Imp.myCharacter.GetComponentInChildren<CharacterModel>();

            itemDisplayRuleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            itemDisplayRuleSet.name = "idrsImp";

            // The model holds a reference to this object, so groups that SetItemDisplays adds to
            // it later reach the model.
            charModel.itemDisplayRuleSet = itemDisplayRuleSet;
        }

        internal static void SetItemDisplays()
        {
            // Starts a fresh list on each call, so a second call replaces the set's groups rather
            // than appending to them.
            itemDisplayRules = new List<ItemDisplayRuleSet.KeyAssetRuleGroup>();
            // Each affix entry reloads the ImpBody prefab and copies the display group the game
            // defines for that equipment.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup()
            {
                keyAsset = RoR2Content.Equipment.AffixRed,
                displayRuleGroup = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/ImpBody").GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixRed)
            });
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup()
            {
                keyAsset = RoR2Content.Equipment.AffixBlue,
                displayRuleGroup = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/ImpBody").GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixBlue)
            });
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup()
            {
                keyAsset = RoR2Content.Equipment.AffixWhite,
                displayRuleGroup = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/ImpBody").GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixWhite)
            });
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup()
            {
                keyAsset = RoR2Content.Equipment.AffixPoison,
                displayRuleGroup = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/ImpBody").GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixPoison)
            });
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup()
            {
                keyAsset = RoR2Content.Equipment.AffixHaunted,
                displayRuleGroup = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/ImpBody").GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixHaunted)
            });
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup()
            {
                keyAsset = RoR2Content.Equipment.Jetpack,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new ItemDisplayRule[] {
                        new ItemDisplayRule
                        {
                            // ParentedPrefab attaches the follower prefab under the named child
                            // transform at the given position, angles and scale.
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayBugWings"),
                            childName = "Neck",
                            localPos = new Vector3(0f, -1f, -0.5f),
                            localAngles = new Vector3(205f, 0f, 0f),
                            localScale = new Vector3(0f, 0f, 0f),
                            limbMask = LimbFlags.None
                        }
                    }
                }
            });
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup()
            {
                keyAsset = RoR2Content.Equipment.GoldGat,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new ItemDisplayRule[] {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayGoldGat"),
                            childName = "Center",
                            localPos = new Vector3(0f,0,0f),
                            localAngles = new Vector3(0f, -90f, 0f),
                            localScale = new Vector3(0f, 0f, 0f),
                            limbMask = LimbFlags.None
                        }
                    }
                }
            });

            // The list is copied into the set's array, and GenerateRuntimeValues is then called so
            // the set's lookup data matches the new groups.
            itemDisplayRuleSet.keyAssetRuleGroups = itemDisplayRules.ToArray();
            itemDisplayRuleSet.GenerateRuntimeValues();
        }

        /// <summary>
        /// Keys are lowercased prefab names; PopulateDisplays fills this dictionary and LoadDisplay
        /// reads it.
        /// </summary>
        private static Dictionary<string, GameObject> itemDisplayPrefabs = new Dictionary<string, GameObject>();

        internal static void PopulateDisplays()
        {
            // Commando's rule set is used only as a catalogue of follower prefabs, not for its
            // placements.
            var itemDisplayRuleSet = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().itemDisplayRuleSet;

            foreach (var keyAssetRuleGroup in itemDisplayRuleSet.keyAssetRuleGroups)
            {
                var displayRuleGroup = keyAssetRuleGroup.displayRuleGroup;

                var rules = displayRuleGroup.rules;
                for (int j = 0; j < rules.Length; j++)
                {
                    var itemDisplayRule = rules[j];
                    var followerPrefab = itemDisplayRule.followerPrefab;
                    // Rules with no follower prefab are skipped.
                    if (followerPrefab)
                    {
                        var name = followerPrefab.name;
                        var key = name?.ToLower();
                        // The first prefab seen for a name wins, and later prefabs with the same
                        // lowercased name are ignored.
                        if (!itemDisplayPrefabs.ContainsKey(key))
                        {
                            itemDisplayPrefabs[key] = followerPrefab;
                        }
                    }
                }
            }
        }

        internal static GameObject LoadDisplay(string name)
        {
            // The lookup is case-insensitive through ToLower; a name that is not indexed, or whose
            // stored prefab tests false, gives null, which then becomes the rule's followerPrefab.
            if (itemDisplayPrefabs.ContainsKey(name.ToLower()))
            {
                if (itemDisplayPrefabs[name.ToLower()])
                    return itemDisplayPrefabs[name.ToLower()];
            }
            return null;
        }
    }
}
