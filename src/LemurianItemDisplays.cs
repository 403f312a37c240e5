/*
 * Builds the item display rule set for the Lemurian character body, which decides which prefab
 * appears on which bone, and at what offset, rotation and scale, when that body holds a given item
 * or equipment. PopulateDisplays first copies every follower prefab used by the Commando body's
 * rule set into a dictionary keyed by lowercase name, and LoadDisplay later reads that dictionary.
 * InitializeItemDisplays runs that indexing, creates an empty named ItemDisplayRuleSet and
 * attaches it to the CharacterModel under Lemurian.myCharacter. SetItemDisplays then fills that
 * same shared set. Elite equipment groups are copied from the game's LemurianBody prefab, the rest
 * are hand-placed ParentedPrefab rules, and the list is finally written to the set and its runtime
 * values generated. SetItemDisplays must run after InitializeItemDisplays, since it writes into
 * the set that method creates.
 */
using R2API;
using RoR2;
using RoR2BepInExPack;
using GameAssetPathsBetter = RoR2BepInExPack.GameAssetPathsBetter;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Lemurian
{
    /// <summary>
    /// All state lives in the three static fields, so one rule set and one prefab dictionary exist
    /// for the whole process, and every call reads or replaces those same objects.
    /// </summary>
    public static class LemurianItemDisplays
    {
        /// <summary>
        /// Null until InitializeItemDisplays creates it. If SetItemDisplays runs before that, it
        /// builds the whole list but then throws NullReferenceException when it assigns
        /// keyAssetRuleGroups. The CharacterModel holds a reference to this same object, so groups
        /// written here later still reach that model.
        /// </summary>
        internal static ItemDisplayRuleSet itemDisplayRuleSet;
        /// <summary>
        /// Replaced by a new list at the start of every SetItemDisplays call, so groups never pile
        /// up across calls. It is only a working list: the set receives an array copy of it at the
        /// end.
        /// </summary>
        internal static List<ItemDisplayRuleSet.KeyAssetRuleGroup> itemDisplayRules;

        /// <summary>
        /// Must run before SetItemDisplays. The prefab dictionary is filled first, then the empty
        /// set is created and linked to the model, so the link already exists when rules are added.
        /// </summary>
        internal static void InitializeItemDisplays()
        {
            // Fills itemDisplayPrefabs. Skipping this would leave the dictionary empty, and every
            // LoadDisplay call in SetItemDisplays would return null, so every hand-placed rule
            // would carry a null followerPrefab.
            PopulateDisplays();
            // GetComponentInChildren searches the object and its active children and returns the
            // first match. If no active CharacterModel exists, characterModel is null and the
            // assignment below throws NullReferenceException.
            var characterModel = Lemurian.myCharacter.GetComponentInChildren<CharacterModel>();

            // Each call creates a fresh instance and overwrites the field. Groups written into an
            // earlier instance are not carried over to the new one.
            itemDisplayRuleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            // Gives the runtime-created asset a readable object name. Nothing in this class looks
            // the set up by that name.
            itemDisplayRuleSet.name = "idrsLemurian";

            // The set is still empty at this point. Because the model keeps a reference rather
            // than a snapshot of the groups, the array that SetItemDisplays assigns later on this
            // same object is what the model ends up using.
            characterModel.itemDisplayRuleSet = itemDisplayRuleSet;
        }

        /// <summary>
        /// Builds every key-asset group in a fixed order and writes them all to the set created by
        /// InitializeItemDisplays. The first ten entries are copied from the game's own Lemurian
        /// rule set, and the rest are hand-placed rules whose prefabs come from LoadDisplay. Each
        /// call starts from a new list, so calling it twice rebuilds rather than duplicates the
        /// groups.
        /// </summary>
        internal static void SetItemDisplays()
        {
            // Starting from a new list means the final array holds exactly the groups added below.
            // Nothing from a previous call is kept.
            itemDisplayRules = new List<ItemDisplayRuleSet.KeyAssetRuleGroup>();

            // No rules are placed for this key here. The group is taken whole from the rule set on
            // the CharacterModel inside the game's LemurianBody prefab, looked up with the same
            // equipment as the key. WaitForCompletion blocks the calling thread until the prefab
            // is loaded, so the lookup always runs on a loaded object.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixRed,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Lemurian/LemurianBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixRed)
            });

            // Same copy pattern, keyed by AffixBlue. keyAsset and the FindDisplayRuleGroup
            // argument must name the same equipment, or the copied placement would be shown for a
            // different key.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixBlue,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Lemurian/LemurianBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixBlue)
            });

            // Copied group for AffixWhite, using the same synchronous prefab load and lookup as
            // the entries above.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixWhite,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Lemurian/LemurianBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixWhite)
            });

            // Copied group for AffixPoison. Each copied entry repeats the full load chain rather
            // than sharing one loaded prefab.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixPoison,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Lemurian/LemurianBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixPoison)
            });

            // Copied group for AffixHaunted, following the same chain: load the prefab, take its
            // CharacterModel, read its rule set, then find the group.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixHaunted,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Lemurian/LemurianBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixHaunted)
            });

            // Copied group for AffixLunar, the last of the RoR2Content elite equipment copied
            // here.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.AffixLunar,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Lemurian/LemurianBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixLunar)
            });

            // Copied group for an equipment taken from DLC1Content instead of RoR2Content. The
            // lookup pattern is unchanged.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = DLC1Content.Equipment.EliteVoidEquipment,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Lemurian/LemurianBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(DLC1Content.Equipment.EliteVoidEquipment)
            });

            // Copied group keyed by an equipment from DLC2Content, read from the same LemurianBody
            // prefab rule set.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = DLC2Content.Equipment.EliteAurelioniteEquipment,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Lemurian/LemurianBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(DLC2Content.Equipment.EliteAurelioniteEquipment)
            });

            // Second DLC2Content equipment, copied the same way. It is the last entry that uses a
            // static content field as its key.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = DLC2Content.Equipment.EliteBeadEquipment,
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Lemurian/LemurianBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(DLC2Content.Equipment.EliteBeadEquipment)
            });

            // This key is loaded by its Addressables path instead of a content field. The same
            // path is loaded twice: once for keyAsset and once as the lookup key. Both loads use
            // one address, so the key and the lookup name the same EquipmentDef.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = Addressables.LoadAssetAsync<EquipmentDef>("RoR2/DLC1/EliteEarth/EliteEarthEquipment.asset").WaitForCompletion(),
                displayRuleGroup = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Lemurian/LemurianBody.prefab").WaitForCompletion().GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.FindDisplayRuleGroup(Addressables.LoadAssetAsync<EquipmentDef>("RoR2/DLC1/EliteEarth/EliteEarthEquipment.asset").WaitForCompletion())
            });

            // First hand-placed group. DisplayBugWings hangs on Hip, 4 units down and -0.5 on z in
            // that bone's space. A pitch of 205 degrees about x is the same turn as -155, and
            // scale 1 keeps the prefab's own size.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.Jetpack,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            // ParentedPrefab makes the follower a child of the named bone, so
                            // localPos, localAngles and localScale are read in that bone's space.
                            // followerPrefab comes from the Commando-derived dictionary, while
                            // followerPrefabAddress names the same prefab by its asset path. If
                            // LoadDisplay finds no entry, followerPrefab is null but the address
                            // is still set.
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayBugWings"),
                            childName = "Hip",
                            localPos = new Vector3( 0f, -4f, -0.5f ),
                            localAngles = new Vector3( 205f, 0f, 0f ),
                            localScale = new Vector3( 1f, 1f, 1f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_Jetpack.DisplayBugWings_prefab),
                        }
                    }
                }
            });

            // DisplayGoldGat on Hip, raised 3 units and turned -90 degrees about y. Scale 0.4
            // shrinks it to 40 percent on every axis.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.GoldGat,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            // LoadDisplay lowercases its argument, so "DisplayGoldGat" is looked
                            // up as "displaygoldgat". The casing written here does not have to
                            // match the prefab's own name.
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayGoldGat"),
                            childName = "Hip",
                            localPos = new Vector3( 0f, 3f, 0f ),
                            localAngles = new Vector3( 0f, -90f, 0f ),
                            localScale = new Vector3( 0.4f, 0.4f, 0.4f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_GoldGat.DisplayGoldGat_prefab),
                        }
                    }
                }
            });

            // DisplayGlasses on Head, at y 2.5 and z -1, pitched -135 degrees. Scale 2.5 makes a
            // prefab one unit wide render 2.5 units wide in Head space, before the bone's own
            // scale applies.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.CritGlasses,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayGlasses"),
                            childName = "Head",
                            localPos = new Vector3( 0f, 2.5f, -1f ),
                            localAngles = new Vector3( -135f, 0f, 0f ),
                            localScale = new Vector3( 2.5f, 2.5f, 2.5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_CritGlasses.DisplayGlasses_prefab),
                        }
                    }
                }
            });

            // Syringe cluster on Hip at x 1.75 and z 1.75. Equal x and z put it on the 45-degree
            // diagonal of the bone's x-z plane, about 2.47 units out, since the square root of
            // 1.75 squared plus 1.75 squared is about 2.47. The 45-degree yaw lines up with that
            // diagonal.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.Syringe,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplaySyringeCluster"),
                            childName = "Hip",
                            localPos = new Vector3( 1.75f, 1f, 1.75f ),
                            localAngles = new Vector3( 90f, 45f, 0f ),
                            localScale = new Vector3( 1.5f, 1.5f, 1.5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_Syringe.DisplaySyringeCluster_prefab),
                        }
                    }
                }
            });

            // DisplayBehemoth on Head, offset 1.5 on all three axes, yawed 25 degrees and shrunk
            // to 0.4.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.Behemoth,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayBehemoth"),
                            childName = "Head",
                            localPos = new Vector3( 1.5f, 1.5f, 1.5f ),
                            localAngles = new Vector3( 0f, 25f, 0f ),
                            localScale = new Vector3( 0.4f, 0.4f, 0.4f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_Behemoth.DisplayBehemoth_prefab),
                        }
                    }
                }
            });

            // Missile launcher on Chest, 4 up and 1.85 on z. A yaw of 180 turns it to face the
            // opposite way from its default forward direction.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.Missile,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayMissileLauncher"),
                            childName = "Chest",
                            localPos = new Vector3( 0f, 4f, 1.85f ),
                            localAngles = new Vector3( 0f, 180f, 0f ),
                            localScale = new Vector3( 0.7f, 0.7f, 0.7f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_Missile.DisplayMissileLauncher_prefab),
                        }
                    }
                }
            });

            // DisplayWilloWisp on Chest at (3.5, -2, 4). The scale is not uniform: y is 0.5 while
            // x and z are 0.55, so its height is about 91 percent of its width, because 0.5
            // divided by 0.55 is about 0.909.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.ExplodeOnDeath,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayWilloWisp"),
                            childName = "Chest",
                            localPos = new Vector3( 3.5f, -2f, 4f ),
                            localAngles = new Vector3( 35f, 0f, 0f ),
                            localScale = new Vector3( 0.55f, 0.5f, 0.55f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_ExplodeOnDeath.DisplayWilloWisp_prefab),
                        }
                    }
                }
            });

            // DisplayGravCube at (-3.5, -2, 4) on Chest. This is the ExplodeOnDeath position with
            // x negated, so the two sit on opposite sides of Chest's x axis at the same height and
            // depth.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.Blackhole,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            // Zero angles keep the prefab in the bone's own orientation, and 0.5
                            // halves it on every axis.
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayGravCube"),
                            childName = "Chest",
                            localPos = new Vector3( -3.5f, -2f, 4f ),
                            localAngles = new Vector3( 0f, 0f, 0f ),
                            localScale = new Vector3( 0.5f, 0.5f, 0.5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_Blackhole.DisplayGravCube_prefab),
                        }
                    }
                }
            });

            // DisplayDagger near Chest's origin (y 1), scaled 5 times. It is yawed -135 and rolled
            // 75 degrees, applied as Unity Euler angles on the child transform.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.Dagger,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayDagger"),
                            childName = "Chest",
                            localPos = new Vector3( 0f, 1f, 0f ),
                            localAngles = new Vector3( 0f, -135f, 75f ),
                            localScale = new Vector3( 5f, 5f, 5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_Dagger.DisplayDagger_prefab),
                        }
                    }
                }
            });

            // DisplayMushroom 3.75 out on Chest's x axis and 1.5 up, rolled -60 degrees about z,
            // at half size.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.Mushroom,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayMushroom"),
                            childName = "Chest",
                            localPos = new Vector3( 3.75f, 1.5f, 0f ),
                            localAngles = new Vector3( 0f, 0f, -60f ),
                            localScale = new Vector3( 0.5f, 0.5f, 0.5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_Mushroom.DisplayMushroom_prefab),
                        }
                    }
                }
            });

            // DisplayWolfPelt on Head, 2.6 up, pitched -90 about x and scaled 5 times.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.AttackSpeedOnCrit,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayWolfPelt"),
                            childName = "Head",
                            localPos = new Vector3( 0f, 2.6f, 0f ),
                            localAngles = new Vector3( -90f, 0f, 0f ),
                            localScale = new Vector3( 5f, 5f, 5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_AttackSpeedOnCrit.DisplayWolfPelt_prefab),
                        }
                    }
                }
            });

            // DisplayAegis on Chest at y 1 and z -2. A pitch of -100 combined with a yaw of 180
            // turns it to face the opposite way. It is scaled 1.5.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.BarrierOnOverHeal,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayAegis"),
                            childName = "Chest",
                            localPos = new Vector3( 0f, 1f, -2f ),
                            localAngles = new Vector3( -100f, 180f, 0f ),
                            localScale = new Vector3( 1.5f, 1.5f, 1.5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_BarrierOnOverHeal.DisplayAegis_prefab),
                        }
                    }
                }
            });

            // Ice ring on FootL at (0.2, -1, -1.5). The FireRing rule uses the same offsets on
            // FootR with x negated, so the two rings mirror each other across the feet. Both path
            // constants come from the same ElementalRings group.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.IceRing,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            // The 5 times scale applies in the foot bone's local space, so the
                            // visible size also depends on that bone's own transform scale.
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayIceRing"),
                            childName = "FootL",
                            localPos = new Vector3( 0.2f, -1f, -1.5f ),
                            localAngles = new Vector3( 0f, 0f, 0f ),
                            localScale = new Vector3( 5f, 5f, 5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_ElementalRings.DisplayIceRing_prefab),
                        }
                    }
                }
            });

            // Fire ring on FootR with x at -0.2, the mirror of the ice ring's 0.2. Angles and
            // scale match the ice ring exactly.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.FireRing,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayFireRing"),
                            childName = "FootR",
                            localPos = new Vector3( -0.2f, -1f, -1.5f ),
                            localAngles = new Vector3( 0f, 0f, 0f ),
                            localScale = new Vector3( 5f, 5f, 5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_ElementalRings.DisplayFireRing_prefab),
                        }
                    }
                }
            });

            // DisplayDeathMark on Chest at (-3, 1.5, -2.5), shrunk to 0.15. A roll of 180 about z
            // turns it upside down relative to the bone, and a pitch of -45 tilts it.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.DeathMark,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayDeathMark"),
                            childName = "Chest",
                            localPos = new Vector3( -3f, 1.5f, -2.5f ),
                            localAngles = new Vector3( -45f, 0f, 180f ),
                            localScale = new Vector3( 0.15f, 0.15f, 0.15f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_DeathMark.DisplayDeathMark_prefab),
                        }
                    }
                }
            });

            // DisplayBauble 4 out on Chest's x axis, -1 on y and -2.5 on z, with no rotation and a
            // scale of 3.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.SlowOnHit,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayBauble"),
                            childName = "Chest",
                            localPos = new Vector3( 4f, -1f, -2.5f ),
                            localAngles = new Vector3( 0f, 0f, 0f ),
                            localScale = new Vector3( 3f, 3f, 3f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_SlowOnHit.DisplayBauble_prefab),
                        }
                    }
                }
            });

            // DisplayRepulsionArmorPlate on Hip, 3 forward on z and 1.75 up. A pitch of 75 plus a
            // yaw of 180 tips it over and faces it the other way. It is scaled 2.75.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.ArmorPlate,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayRepulsionArmorPlate"),
                            childName = "Hip",
                            localPos = new Vector3( 0.2f, 1.75f, 3f ),
                            localAngles = new Vector3( 75f, 180f, 0f ),
                            localScale = new Vector3( 2.75f, 2.75f, 2.75f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_ArmorPlate.DisplayRepulsionArmorPlate_prefab),
                        }
                    }
                }
            });

            // DisplaySnail on FootR, 1 unit up, pitched -90 degrees and shrunk to 0.3.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.HealWhileSafe,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplaySnail"),
                            childName = "FootR",
                            localPos = new Vector3( 0f, 1f, 0f ),
                            localAngles = new Vector3( -90f, 0f, 0f ),
                            localScale = new Vector3( 0.3f, 0.3f, 0.3f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_HealWhileSafe.DisplaySnail_prefab),
                        }
                    }
                }
            });

            // DisplayWaxBird on Chest at x 2 and y -1.1, turned 180 degrees about y, at five times
            // size.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.JumpBoost,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayWaxBird"),
                            childName = "Chest",
                            localPos = new Vector3( 2f, -1.1f, 0f ),
                            localAngles = new Vector3( 0f, 180f, 0f ),
                            localScale = new Vector3( 5f, 5f, 5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_JumpBoost.DisplayWaxBird_prefab),
                        }
                    }
                }
            });

            // DisplayBear on Chest at x -2 and y 2.1. The z value is written -0f, which is equal
            // to 0 for a position. A pitch of -60 with a yaw of 180 faces it the opposite way.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.Bear,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayBear"),
                            childName = "Chest",
                            localPos = new Vector3( -2f, 2.1f, -0f ),
                            localAngles = new Vector3( -60f, 180f, 0f ),
                            localScale = new Vector3( 1f, 1f, 1f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_Bear.DisplayBear_prefab),
                        }
                    }
                }
            });

            // DisplayBuckler on Hip at x -2.4. The z offset of -0.075 is a small nudge. All three
            // angles are non-zero (25, -90, 25), and the scale is 0.7.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.SprintArmor,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayBuckler"),
                            childName = "Hip",
                            localPos = new Vector3( -2.4f, 1.5f, -0.075f ),
                            localAngles = new Vector3( 25f, -90f, 25f ),
                            localScale = new Vector3( 0.7f, 0.7f, 0.7f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_SprintArmor.DisplayBuckler_prefab),
                        }
                    }
                }
            });

            // DisplayGasoline 1.75 out on Hip's x axis. A yaw of 190 is 10 degrees past a half
            // turn. It is scaled 2.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.IgniteOnKill,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayGasoline"),
                            childName = "Hip",
                            localPos = new Vector3( 1.75f, 0f, 0f ),
                            localAngles = new Vector3( 0f, 190f, 0f ),
                            localScale = new Vector3( 2f, 2f, 2f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_IgniteOnKill.DisplayGasoline_prefab),
                        }
                    }
                }
            });

            // DisplayTeslaCoil on Chest at z 1.85, the same depth as the missile launcher but at y
            // 0 instead of 4, so the two stack along the bone's y axis. It is pitched 95 degrees
            // and scaled 2.5.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.ShockNearby,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayTeslaCoil"),
                            childName = "Chest",
                            localPos = new Vector3( 0f, 0f, 1.85f ),
                            localAngles = new Vector3( 95f, 0f, 0f ),
                            localScale = new Vector3( 2.5f, 2.5f, 2.5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_ShockNearby.DisplayTeslaCoil_prefab),
                        }
                    }
                }
            });

            // Two rules in one group place two antlers. x is 1 and -1, and yaw is 75 and -75, so
            // the pair is mirror-symmetric across Head's y-z plane. Each entry in rules is a
            // separate placement that uses the same prefab.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.IncreaseHealing,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayAntler"),
                            childName = "Head",
                            localPos = new Vector3( 1f, 0.5f, 0f ),
                            localAngles = new Vector3( 0f, 75f, 0f ),
                            localScale = new Vector3( 2f, 2f, 2f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_IncreaseHealing.DisplayAntler_prefab),
                        },
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayAntler"),
                            childName = "Head",
                            localPos = new Vector3( -1f, 0.5f, 0f ),
                            localAngles = new Vector3( 0f, -75f, 0f ),
                            localScale = new Vector3( 2f, 2f, 2f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_IncreaseHealing.DisplayAntler_prefab),
                        }
                    }
                }
            });

            // DisplayScythe on Chest at (-1, 1, 1.75), pitched -90 degrees. It shares y and z with
            // the ArmorReductionOnHit rule below, so the two sit side by side along x.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.HealOnCrit,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayScythe"),
                            childName = "Chest",
                            localPos = new Vector3( -1f, 1f, 1.75f ),
                            localAngles = new Vector3( -90f, 0f, 0f ),
                            localScale = new Vector3( 1f, 1f, 1f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_HealOnCrit.DisplayScythe_prefab),
                        }
                    }
                }
            });

            // DisplayWarhammer at (1.25, 1, 1.75) on Chest, next to the scythe. It adds a
            // 25-degree yaw to the same -90 pitch.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.ArmorReductionOnHit,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayWarhammer"),
                            childName = "Chest",
                            localPos = new Vector3( 1.25f, 1f, 1.75f ),
                            localAngles = new Vector3( -90f, 25f, 0f ),
                            localScale = new Vector3( 1f, 1f, 1f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_ArmorReductionOnHit.DisplayWarhammer_prefab),
                        }
                    }
                }
            });

            // DisplayMask on Head, 3 units up and pitched -90. Scale 6 is the largest uniform
            // scale in this file.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.GhostOnKill,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayMask"),
                            childName = "Head",
                            localPos = new Vector3( 0f, 3f, 0f ),
                            localAngles = new Vector3( -90f, 0f, 0f ),
                            localScale = new Vector3( 6f, 6f, 6f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_GhostOnKill.DisplayMask_prefab),
                        }
                    }
                }
            });

            // DisplayUkulele on Hip at (1.28, -0.5, 1.28), another position on the 45-degree
            // diagonal of the x-z plane. It uses a three-axis rotation of 160, -145 and 45 and a
            // scale of 3.5.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.ChainLightning,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayUkulele"),
                            childName = "Hip",
                            localPos = new Vector3( 1.28f, -0.5f, 1.28f ),
                            localAngles = new Vector3( 160f, -145f, 45f ),
                            localScale = new Vector3( 3.5f, 3.5f, 3.5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_ChainLightning.DisplayUkulele_prefab),
                        }
                    }
                }
            });

            // One feather per foot. The two rules differ only in childName (FootR and FootL), with
            // zero offset, a flip of 180 degrees about x, and a scale of 0.125, which is one
            // eighth of the prefab's size.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.Feather,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayFeather"),
                            childName = "FootR",
                            localPos = new Vector3( 0f, 0f, 0f ),
                            localAngles = new Vector3( 180f, 0f, 0f ),
                            localScale = new Vector3( 0.125f, 0.125f, 0.125f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_Feather.DisplayFeather_prefab),
                        },
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayFeather"),
                            childName = "FootL",
                            localPos = new Vector3( 0f, 0f, 0f ),
                            localAngles = new Vector3( 180f, 0f, 0f ),
                            localScale = new Vector3( 0.125f, 0.125f, 0.125f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_Feather.DisplayFeather_prefab),
                        }
                    }
                }
            });

            // Two tri-tips on Head at x -0.7 and 0.7, both 3 up and 0.25 on z. Angles and scale
            // are identical, so the only difference is the x offset.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.BleedOnHit,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayTriTip"),
                            childName = "Head",
                            localPos = new Vector3(  -0.7f, 3f, 0.25f ),
                            localAngles = new Vector3( 0f, 0f, 0f ),
                            localScale = new Vector3( 1.4f, 1.4f, 1.4f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_BleedOnHit.DisplayTriTip_prefab),
                        },
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayTriTip"),
                            childName = "Head",
                            localPos = new Vector3( 0.7f, 3f, 0.25f ),
                            localAngles = new Vector3( 0f, 0f, 0f ),
                            localScale = new Vector3( 1.4f, 1.4f, 1.4f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_BleedOnHit.DisplayTriTip_prefab),
                        }
                    }
                }
            });

            // A hoof on each foot, mirrored by the sign of x (-0.1 and 0.1) and of the yaw (8 and
            // -8), with the same 115-degree pitch. The scale is not uniform (0.55, 0.6, 0.45), so
            // the prefab is stretched on y and flattened on z.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.Hoof,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayHoof"),
                            childName = "FootR",
                            localPos = new Vector3( -0.1f, 0.3f, -0.5f ),
                            localAngles = new Vector3( 115f, 8f, 0f ),
                            localScale = new Vector3( 0.55f, 0.6f, 0.45f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_Hoof.DisplayHoof_prefab),
                        },
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayHoof"),
                            childName = "FootL",
                            localPos = new Vector3( 0.1f, 0.3f, -0.5f ),
                            localAngles = new Vector3( 115f, -8f, 0f ),
                            localScale = new Vector3( 0.55f, 0.6f, 0.45f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_Hoof.DisplayHoof_prefab),
                        }
                    }
                }
            });

            // DisplayFossil on Hip, 5 up and -2 on z, unrotated and at five times size.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.AutoCastEquipment,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayFossil"),
                            childName = "Hip",
                            localPos = new Vector3( 0f, 5f, -2f ),
                            localAngles = new Vector3( 0f, 0f, 0f ),
                            localScale = new Vector3( 5f, 5f, 5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_AutoCastEquipment.DisplayFossil_prefab),
                        }
                    }
                }
            });

            // DisplayGuillotine 3 units up on Chest, unrotated and doubled in size.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.ExecuteLowHealthElite,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayGuillotine"),
                            childName = "Chest",
                            localPos = new Vector3( 0f, 3f, 0f ),
                            localAngles = new Vector3( 0f, 0f, 0f ),
                            localScale = new Vector3( 2f, 2f, 2f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_ExecuteLowHealthElite.DisplayGuillotine_prefab),
                        }
                    }
                }
            });

            // DisplayDoubleMag on Chest at (1.5, 0, -2), turned 90 degrees about y and halved.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.SecondarySkillMagazine,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayDoubleMag"),
                            childName = "Chest",
                            localPos = new Vector3( 1.5f, 0f, -2f ),
                            localAngles = new Vector3( 0f, 90f, 0f ),
                            localScale = new Vector3( 0.5f, 0.5f, 0.5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_SecondarySkillMagazine.DisplayDoubleMag_prefab),
                        }
                    }
                }
            });

            // DisplayHook 2 units out on Hip's z axis, unrotated and at half size.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.BounceNearby,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayHook"),
                            childName = "Hip",
                            localPos = new Vector3( 0f, 0f, 2f ),
                            localAngles = new Vector3( 0f, 0f, 0f ),
                            localScale = new Vector3( 0.5f, 0.5f, 0.5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_BounceNearby.DisplayHook_prefab),
                        }
                    }
                }
            });

            // DisplayAfterburnerShoulderRing on Hip at (-1, 1.5, 0), pitched -70 and yawed -50, at
            // five times size.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.UtilitySkillMagazine,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayAfterburnerShoulderRing"),
                            childName = "Hip",
                            localPos = new Vector3( -1f, 1.5f, 0f ),
                            localAngles = new Vector3( -70f, -50f, 0f ),
                            localScale = new Vector3( 5f, 5f, 5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_UtilitySkillMagazine.DisplayAfterburnerShoulderRing_prefab),
                        }
                    }
                }
            });

            // DisplayBrooch on Chest at (-1.5, 0, -1.8). A pitch of 90 with a yaw of -160 orients
            // it, and it is scaled 5.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.BarrierOnKill,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayBrooch"),
                            childName = "Chest",
                            localPos = new Vector3( -1.5f, 0f, -1.8f ),
                            localAngles = new Vector3( 90f, -160f, 0f ),
                            localScale = new Vector3( 5f, 5f, 5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_BarrierOnKill.DisplayBrooch_prefab),
                        }
                    }
                }
            });

            // DisplaySeed 1.5 to the negative x side of Head, yawed 45 degrees and shrunk to 0.4.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.Seed,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplaySeed"),
                            childName = "Head",
                            localPos = new Vector3( -1.5f, 0f, 0f ),
                            localAngles = new Vector3( 0f, 45f, 0f ),
                            localScale = new Vector3( 0.4f, 0.4f, 0.4f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_Seed.DisplaySeed_prefab),
                        }
                    }
                }
            });

            // DisplayMissileRack on Chest at z 1.75, pitched 95, which is nearly the tesla coil's
            // placement (z 1.85, pitch 95), but at scale 5 instead of 2.5.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Equipment.CommandMissile,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayMissileRack"),
                            childName = "Chest",
                            localPos = new Vector3( 0f, 0f, 1.75f ),
                            localAngles = new Vector3( 95f, 0f, 0f ),
                            localScale = new Vector3( 5f, 5f, 5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_CommandMissile.DisplayMissileRack_prefab),
                        }
                    }
                }
            });

            // Two horns on Head. The second rule's x scale of -4 mirrors the prefab's geometry
            // along its local x axis, so one prefab serves both sides. Angles are written in the 0
            // to 360 range, so 352.5533 is the same turn as -7.4467 degrees. The two positions are
            // not exact mirror images of each other.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.NovaOnHeal,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            // The four-decimal values are used exactly as written, with no
                            // rounding or snapping applied.
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayDevilHorns"),
                            childName = "Head",
                            localPos = new Vector3( 0.7303f, 0.1756f, -0.5753f ),
                            localAngles = new Vector3( 352.5533f, 29.4658f, 18.7488f ),
                            localScale = new Vector3( 4f, 4f, 4f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_NovaOnHeal.DisplayDevilHorns_prefab),
                        },
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayDevilHorns"),
                            childName = "Head",
                            localPos = new Vector3( -0.66f, -0.76f, -0.58f ),
                            localAngles = new Vector3( 345.1051f, 351.4702f, 337.102f ),
                            localScale = new Vector3( -4f, 4f, 4f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_NovaOnHeal.DisplayDevilHorns_prefab),
                        }
                    }
                }
            });

            // DisplayJellyGuts on Hip. The x angle of 299.3817 equals -60.6183 degrees, and the
            // other two angles are also given as positive values over 270. The scale is 1.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.NovaOnLowHealth,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayJellyGuts"),
                            childName = "Hip",
                            localPos = new Vector3( -0.4529f, 1.7712f, -0.6715f ),
                            localAngles = new Vector3( 299.3817f, 283.2026f, 315.4579f ),
                            localScale = new Vector3( 1f, 1f, 1f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_NovaOnLowHealth.DisplayJellyGuts_prefab),
                        }
                    }
                }
            });

            // DisplaySteakCurved on Hip. Its x scale of 0.7229 is larger than its equal y and z of
            // 0.6707, so it is stretched about 8 percent along x, since 0.7229 divided by 0.6707
            // is about 1.078.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.FlatHealth,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplaySteakCurved"),
                            childName = "Hip",
                            localPos = new Vector3( 2.3058f, 0.56f, 0.4438f ),
                            localAngles = new Vector3( 34.1613f, 73.1456f, 93.2268f ),
                            localScale = new Vector3( 0.7229f, 0.6707f, 0.6707f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_FlatHealth.DisplaySteakCurved_prefab),
                        }
                    }
                }
            });

            // DisplaySquidTurret on Hip, about 2.38 up and 1.01 on z. The yaw of 190.2515 turns it
            // about 10.25 degrees past a half turn. It is at half size.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.Squid,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplaySquidTurret"),
                            childName = "Hip",
                            localPos = new Vector3( -0.0482f, 2.3759f, 1.0119f ),
                            localAngles = new Vector3( 7.1398f, 190.2515f, 358.1556f ),
                            localScale = new Vector3( 0.5f, 0.5f, 0.5f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_Squid.DisplaySquidTurret_prefab),
                        }
                    }
                }
            });

            // DisplayTome on Chest. Its z scale of 0.5835 is 0.8 of its equal x and y of 0.7291
            // (0.5835 divided by 0.7291 is about 0.8003), so it is flattened along z.
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = RoR2Content.Items.BonusGoldPackOnKill,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayTome"),
                            childName = "Chest",
                            localPos = new Vector3( 2.3699f, -1.4257f, -0.1126f ),
                            localAngles = new Vector3( 25.9797f, 87.6423f, 309.1855f ),
                            localScale = new Vector3( 0.7291f, 0.7291f, 0.5835f ),
                            limbMask = LimbFlags.None,
                            followerPrefabAddress = new AssetReferenceGameObject(GameAssetPathsBetter.RoR2_Base_BonusGoldPackOnKill.DisplayTome_prefab),
                        }
                    }
                }
            });

            // Replaces whatever groups the set held with an array copy of the list, in the order
            // added above. Changes made to the list after this line do not reach the set.
            itemDisplayRuleSet.keyAssetRuleGroups = itemDisplayRules.ToArray();
            // Generates the set's runtime values from the array just assigned, so it has to come
            // after that assignment. If groups are changed later, it needs to run again.
            itemDisplayRuleSet.GenerateRuntimeValues();
        }

        /// <summary>
        /// Maps each lowercase prefab name to a display prefab. The initializer creates it before
        /// first use, and no code here ever clears it, so entries added by earlier calls remain.
        /// </summary>
        private static Dictionary<string, GameObject> itemDisplayPrefabs = new Dictionary<string, GameObject>();
        /// <summary>
        /// Walks every rule in the Commando body's display rule set and records each live follower
        /// prefab under its lowercase name. Only prefabs that appear in that rule set become
        /// reachable through LoadDisplay. A name used nowhere there, for example, leaves
        /// LoadDisplay returning null for it.
        /// </summary>
        internal static void PopulateDisplays()
        {
            // This local shadows the static field of the same name, so the Lemurian set is not
            // touched here. The model is reached through ModelLocator.modelTransform rather than a
            // child search, and WaitForCompletion blocks until the Commando prefab has loaded.
            var itemDisplayRuleSet = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion().GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().itemDisplayRuleSet;
            // Reads the groups array once, so both loops below walk this single array.
            var keyAssetRuleGroups = itemDisplayRuleSet.keyAssetRuleGroups;

            // Outer loop over every key-asset group in the Commando set, in array order. The order
            // matters only in that an earlier group's prefab claims a name first.
            for (int i = 0; i < keyAssetRuleGroups.Length; i++)
            {
                // A group can hold several rules, such as one per side of the body, so every rule
                // is checked, not just the first.
                var rules = keyAssetRuleGroups[i].displayRuleGroup.rules;
                for (int j = 0; j < rules.Length; j++)
                {
                    var displayPrefab = rules[j].followerPrefab;
                    // Unity's overloaded bool conversion is false both for null and for a
                    // destroyed object, so neither kind is stored.
                    if (displayPrefab)
                    {
                        // Lowercasing makes the key case-insensitive, which matches the ToLower
                        // that LoadDisplay applies to the requested name.
                        var key = displayPrefab.name?.ToLower();
                        // The first prefab seen for a name wins, and later rules with the same
                        // name are skipped. A prefab used by several items is stored once, and
                        // repeat calls to PopulateDisplays do not overwrite existing entries.
                        if (!itemDisplayPrefabs.ContainsKey(key))
                        {
                            itemDisplayPrefabs[key] = displayPrefab;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Case-insensitive lookup into the prefab dictionary. For example, "DisplayBugWings" is
        /// looked up as "displaybugwings". It returns the stored prefab only if the key exists and
        /// the object is still alive, and otherwise returns null. A null name throws
        /// NullReferenceException at the ToLower call.
        /// </summary>
        internal static GameObject LoadDisplay(string name)
        {
            // ContainsKey is checked first so that the indexer below is never asked for a missing
            // key, which would throw KeyNotFoundException.
            if (itemDisplayPrefabs.ContainsKey(name.ToLower()))
            {
                // The Unity truth test rejects an entry whose prefab has been destroyed since
                // PopulateDisplays stored it. Such an entry falls through to return null.
                if (itemDisplayPrefabs[name.ToLower()]) return itemDisplayPrefabs[name.ToLower()];
            }

            // Reached for an unknown name or a destroyed prefab. The caller then stores null as
            // followerPrefab.
            return null;
        }
    }
}
