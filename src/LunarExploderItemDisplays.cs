/*
 * Gives the character held in LunarExploder.myCharacter its item displays. InitializeItemDisplays
 * first fills a cache of display prefabs from the Commando body's rule set, then creates an empty
 * rule set and assigns it to the character's model. SetItemDisplays later fills that same set, so
 * InitializeItemDisplays must run first or itemDisplayRuleSet is still null. Elite equipment
 * groups are copied from the game's LunarExploderBody prefab, while the Jetpack and GoldGat groups
 * are built here with prefabs fetched through LoadDisplay. The rules take effect only after the
 * array is assigned and GenerateRuntimeValues is called.
 */
using System.Collections.Generic;
using UnityEngine;
using R2API;
using RoR2.CharacterAI;
using RoR2;




using RoR2.Skills;
using RoR2.HudOverlay;
using RoR2BepInExPack.GameAssetPathsBetter;
using UnityEngine.AddressableAssets;



namespace Lemurian


{
    public static class LunarExploderItemDisplays
    {
        /// <summary>
        /// Created by InitializeItemDisplays and shared with the model, which holds the same
        /// reference.
        /// </summary>
        internal static ItemDisplayRuleSet itemDisplayRuleSet;
        /// <summary>
        /// Working list that SetItemDisplays rebuilds on each call and then copies into the rule
        /// set.
        /// </summary>
        internal static List<ItemDisplayRuleSet.KeyAssetRuleGroup> itemDisplayRules;
        /// <summary>
        /// Keys are lowercased prefab names, so lookups ignore case. PopulateDisplays fills it and
        /// LoadDisplay reads it.
        /// </summary>
        private static Dictionary<string, GameObject> itemDisplayPrefabs = new Dictionary<string, GameObject>();
        internal static void InitializeItemDisplays()
        {
            PopulateDisplays();

            // The first CharacterModel found under the character object receives the rule set.
            CharacterModel model = LunarExploder.myCharacter.GetComponentInChildren<CharacterModel>();

            itemDisplayRuleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();

            itemDisplayRuleSet.name = "idrsLunarExploder";

            // The set is empty at this point. Because the model keeps the reference, groups added
            // later by SetItemDisplays reach it without another assignment.
            model.itemDisplayRuleSet = itemDisplayRuleSet;
        }

        internal static void SetItemDisplays()
        {
            // A fresh list is made on each call, so calling twice does not duplicate groups.
            itemDisplayRules = new List<ItemDisplayRuleSet.KeyAssetRuleGroup>();

            #region LunarExploder Elites
            // Each elite entry loads the game's LunarExploderBody prefab through Addressables and
            // blocks with WaitForCompletion. It then takes the group that body already defines for
            // the same equipment, so the elite visuals match the game's own.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixRed,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarExploder/LunarExploderBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixRed)
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixBlue,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarExploder/LunarExploderBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixBlue)
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixWhite,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarExploder/LunarExploderBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixWhite)
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixPoison,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarExploder/LunarExploderBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixPoison)
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixHaunted,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarExploder/LunarExploderBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixHaunted)
            });
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixLunar,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarExploder/LunarExploderBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixLunar)
            });

            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = DLC1Content.Equipment.EliteVoidEquipment,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarExploder/LunarExploderBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(DLC1Content.Equipment.EliteVoidEquipment)
            });
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = DLC2Content.Equipment.EliteAurelioniteEquipment,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarExploder/LunarExploderBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(DLC2Content.Equipment.EliteAurelioniteEquipment)
            });
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = DLC2Content.Equipment.EliteBeadEquipment,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarExploder/LunarExploderBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(DLC2Content.Equipment.EliteBeadEquipment)
            });
            // This elite equipment is loaded by address twice, once as the key and again for the
            // lookup, and both loads name the same asset.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = Addressables.LoadAssetAsync<EquipmentDef>("RoR2/DLC1/EliteEarth/EliteEarthEquipment.asset").WaitForCompletion(),
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarExploder/LunarExploderBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(Addressables.LoadAssetAsync<EquipmentDef>("RoR2/DLC1/EliteEarth/EliteEarthEquipment.asset").WaitForCompletion())
            });
            #endregion
            #region Interactables
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.Jetpack,

                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new ItemDisplayRule[]
                {
                                new ItemDisplayRule
                                {
                                    // With a scale of zero the wings are parented to MuzzleCore
                                    // but render at no size. followerPrefab is null if the
                                    // Commando cache had no prefab of this name;
                                    // followerPrefabAddress still names the asset.
                                    ruleType = ItemDisplayRuleType.ParentedPrefab,
                                    followerPrefab = LunarExploderItemDisplays.LoadDisplay("DisplayBugWings"),
                                    childName = "MuzzleCore",
                                    localPos = new Vector3(0f, -1f, -0.5f),
                                    localAngles = new Vector3(205, 0F, 0),
                                    localScale = new Vector3(0F, 0F, 0F),
                                    limbMask = LimbFlags.None,
                                    followerPrefabAddress = new AssetReferenceGameObject(RoR2_Base_Jetpack.DisplayBugWings_prefab),
                                }
                }
                }
            });
            #endregion
            #region Artifact Command
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.GoldGat,

                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new ItemDisplayRule[]
                {
                                new ItemDisplayRule
                                {
                                    // This follows the same pattern as the wings: parented to
                                    // MuzzleCore, turned -90 degrees about Y and scaled to zero.
                                    ruleType = ItemDisplayRuleType.ParentedPrefab,
                                    followerPrefab = LunarExploderItemDisplays.LoadDisplay("DisplayGoldGat"),
                                    childName = "MuzzleCore",
                                    localPos = new Vector3(0f, 0f, 0f),
                                    localAngles = new Vector3(0F, -90, 0),
                                    localScale = new Vector3(0F, 0F, 0F),
                                    limbMask = LimbFlags.None,
                                    followerPrefabAddress = new AssetReferenceGameObject(RoR2_Base_GoldGat.DisplayGoldGat_prefab),
                                }
                }
                }
            });
            #endregion

            // ToArray copies the list, so changes made to itemDisplayRules after this point do not
            // reach the set.
            itemDisplayRuleSet.keyAssetRuleGroups = itemDisplayRules.ToArray();

            // Builds the set's runtime lookups from the groups just assigned, so it must follow
            // that assignment.
            itemDisplayRuleSet.GenerateRuntimeValues();
        }
        internal static void PopulateDisplays()
        {
            // Commando's rule set serves only as a source of display prefabs; its placements are
            // not used here.
            var commandoRuleSet = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion().GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().itemDisplayRuleSet;

            foreach (ItemDisplayRuleSet.KeyAssetRuleGroup keyAssetRuleGroup in commandoRuleSet.keyAssetRuleGroups)
            {
                foreach (ItemDisplayRule rule in keyAssetRuleGroup.displayRuleGroup.rules)
                {
                    GameObject followerPrefab = rule.followerPrefab;

                    // Unity's bool check skips rules with no prefab as well as rules whose prefab
                    // has been destroyed.
                    if (followerPrefab)
                    {
                        string followerPrefabName = followerPrefab.name?.ToLower();

                        // When several rules share a prefab name, the first one found is kept.
                        if (!itemDisplayPrefabs.ContainsKey(followerPrefabName))
                        {
                            itemDisplayPrefabs[followerPrefabName] = followerPrefab;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lowercases the name to match the cache keys, so "DisplayBugWings" finds
        /// "displaybugwings". Returns null when the name is absent or its prefab has been
        /// destroyed.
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
    }

}
