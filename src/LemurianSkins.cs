/*
 * Gives the character prefab's model a skin controller holding six skins. RegisterSkins first
 * derives a default renderer-info array in which slot 0 holds a cloned material from the stock
 * Lemurian body. Each later skin copies that array and swaps slot 0 for a clone of another body's
 * first material, so every skin differs from the default only in that one material. Every skin
 * pairs a display name registered through LanguageAPI with an icon, and the list order sets the
 * skin indices.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using R2API;
using RoR2.Skills;
using R2API.Utils;
using UnityEngine.AddressableAssets;

namespace Lemurian
{
    public static class LemurianSkins
    {
        /// <summary>
        /// Returns one activation entry per element of allObjects, in the same order, marking
        /// shouldActivate true only for objects also passed in activatedObjects. With no
        /// activatedObjects, every entry is false, and duplicates in allObjects give duplicate
        /// entries.
        /// </summary>
        private static SkinDef.GameObjectActivation[] getActivations(GameObject[] allObjects, params GameObject[] activatedObjects)
        {
            List<SkinDef.GameObjectActivation> list = new List<SkinDef.GameObjectActivation>();

            for (int i = 0; i < allObjects.Length; i++)
            {
                // A LINQ linear search, so the cost grows with allObjects.Length times
                // activatedObjects.Length.
                var activationState = activatedObjects.Contains(allObjects[i]);
                list.Add(new SkinDef.GameObjectActivation
                {
                    gameObject = allObjects[i],
                    shouldActivate = activationState
                });
            }

            return list.ToArray();
        }
        /// <summary>
        /// The prefab must already have a ModelLocator child with a model transform that carries a
        /// CharacterModel. Otherwise the lookups below throw before any skin is added.
        /// </summary>
        public static void RegisterSkins()
        {
            var LemurianPrefab = Lemurian.myCharacter;
            GameObject gameObject = LemurianPrefab.GetComponentInChildren<ModelLocator>().modelTransform.gameObject;
            CharacterModel component = gameObject.GetComponent<CharacterModel>();
            // The controller is added here rather than fetched, so its skins array is filled only
            // by the final line of this method.
            var Skins = gameObject.AddComponent<ModelSkinController>();
            var childLocator = gameObject.GetComponent<ChildLocator>();
            SkinnedMeshRenderer mainRenderer = Reflection.GetFieldValue<SkinnedMeshRenderer>(component, "mainSkinnedMeshRenderer");

            LanguageAPI.Add("Lemurian_DEFAULT_SKIN", "Lemurian");
            // Every skin has empty mesh, minion and ghost replacements, so skins change only
            // materials and icon. RendererInfos is set here and then replaced below by an edited
            // copy.
            LoadoutAPI.SkinDefInfo DEFAULT_SKINDEFINFO = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),

                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                Icon = LoadoutAPI.CreateSkinIcon(new Color(1f, 1f, 1f), new Color(0.4f, 0f, 0.4f), new Color(1f, 1f, 1f), new Color(0.4f, 0f, 0.4f)),

                MeshReplacements = new SkinDef.MeshReplacement[0],
                Name = "Lemurian_DEFAULT_SKIN",
                NameToken = "Lemurian_DEFAULT_SKIN",
                RendererInfos = component.baseRendererInfos,
                RootObject = gameObject
            };

            // CharacterModel.RendererInfo is a struct, so CopyTo into a new array gives editable
            // copies. Assigning array[0].defaultMaterial then leaves component.baseRendererInfos
            // untouched. An empty renderer array would throw at array[0].
            CharacterModel.RendererInfo[] renderInfo = DEFAULT_SKINDEFINFO.RendererInfos;
            CharacterModel.RendererInfo[] array = new CharacterModel.RendererInfo[renderInfo.Length];
            renderInfo.CopyTo(array, 0);
            Material material = array[0].defaultMaterial;
            // The Unity bool check fails for a null or destroyed material, and slot 0 then keeps
            // its existing material. Otherwise the first base material of the stock LemurianBody
            // is cloned with Instantiate, so later edits don't reach the shared asset.
            if (material) { material = GameObject.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LemurianBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial); array[0].defaultMaterial = material; }
            // From here on, DEFAULT_SKINDEFINFO.RendererInfos holds the cloned default material.
            // Every following skin copies this array, not component.baseRendererInfos.
            DEFAULT_SKINDEFINFO.RendererInfos = array;

            SkinDef DEFAULT_SKIN = LoadoutAPI.CreateNewSkinDef(DEFAULT_SKINDEFINFO);

            //BRUISER
            LanguageAPI.Add("Lemurian_Bruiser_SKIN", "Bruiser");

            // Instead of a generated color icon, the Bruiser skin reuses the icon of
            // CommandoBody's first skin.
            LoadoutAPI.SkinDefInfo BRUISER_SKINDEFINFO = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),

                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                Icon = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<ModelSkinController>().skins[0].icon,

                MeshReplacements = new SkinDef.MeshReplacement[0],
                Name = "Lemurian_Bruiser_SKIN",
                NameToken = "Lemurian_Bruiser_SKIN",
                RendererInfos = component.baseRendererInfos,
                RootObject = gameObject
            };

            // For example, with three renderer infos the Bruiser array is the default's three
            // entries, but slot 0 holds a clone of LemurianBruiserBody's first material. If the
            // default's slot 0 material were null, the Bruiser skin would keep that null slot.
            renderInfo = DEFAULT_SKINDEFINFO.RendererInfos;
            array = new CharacterModel.RendererInfo[renderInfo.Length];
            renderInfo.CopyTo(array, 0);
            material = array[0].defaultMaterial;
            if (material) { material = GameObject.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LemurianBruiserBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial); array[0].defaultMaterial = material; }
            BRUISER_SKINDEFINFO.RendererInfos = array;

            SkinDef BRUISER_SKIN = LoadoutAPI.CreateNewSkinDef(BRUISER_SKINDEFINFO);


            //IMP
            LanguageAPI.Add("Lemurian_Imp_SKIN", "Imp");

            LoadoutAPI.SkinDefInfo IMP_SKINDEFINFO = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),

                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                Icon = LoadoutAPI.CreateSkinIcon(new Color(0.2f, 0f, 0f), new Color(0.5019608f, 0f, 0f), new Color(0.2f, 0f, 0f), new Color(0.5019608f, 0f, 0f)),

                MeshReplacements = new SkinDef.MeshReplacement[0],
                Name = "Lemurian_Imp_SKIN",
                NameToken = "Lemurian_Imp_SKIN",
                RendererInfos = component.baseRendererInfos,
                RootObject = gameObject
            };

            // The Imp skin repeats the same copy and slot-0 swap, taking its material from
            // ImpBody.
            renderInfo = DEFAULT_SKINDEFINFO.RendererInfos;
            array = new CharacterModel.RendererInfo[renderInfo.Length];
            renderInfo.CopyTo(array, 0);
            material = array[0].defaultMaterial;
            if (material) { material = GameObject.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/ImpBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial); array[0].defaultMaterial = material; }
            IMP_SKINDEFINFO.RendererInfos = array;

            SkinDef IMP_SKIN = LoadoutAPI.CreateNewSkinDef(IMP_SKINDEFINFO);

            //LUNAR
            LanguageAPI.Add("Lemurian_Lunar_SKIN", "Lunar");

            LoadoutAPI.SkinDefInfo LUNAR_SKINDEFINFO = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),

                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                Icon = LoadoutAPI.CreateSkinIcon(new Color(0.6f, 0.4f, 1f), new Color(0.8f, 0.7019608f, 1f), new Color(0.6f, 0.4f, 1f), new Color(0.8f, 0.7019608f, 1f)),

                MeshReplacements = new SkinDef.MeshReplacement[0],
                Name = "Lemurian_Lunar_SKIN",
                NameToken = "Lemurian_Lunar_SKIN",
                RendererInfos = component.baseRendererInfos,
                RootObject = gameObject
            };

            // The Lunar skin takes its slot-0 material from ShopkeeperBody; the other slots stay
            // the default's.
            renderInfo = DEFAULT_SKINDEFINFO.RendererInfos;
            array = new CharacterModel.RendererInfo[renderInfo.Length];
            renderInfo.CopyTo(array, 0);
            material = array[0].defaultMaterial;
            if (material) { material = GameObject.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/ShopkeeperBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial); array[0].defaultMaterial = material; }
            LUNAR_SKINDEFINFO.RendererInfos = array;

            SkinDef LUNAR_SKIN = LoadoutAPI.CreateNewSkinDef(LUNAR_SKINDEFINFO);

            //SWAMP
            LanguageAPI.Add("Lemurian_Swamp_SKIN", "Swamp");

            LoadoutAPI.SkinDefInfo SWAMP_SKINDEFINFO = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),

                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                Icon = LoadoutAPI.CreateSkinIcon(new Color(0.078431375f, 0.16078432f, 0.32156864f), new Color(0.8f, 0.8f, 0f), new Color(0.078431375f, 0.16078432f, 0.32156864f), new Color(0.8f, 0.8f, 0f)),

                MeshReplacements = new SkinDef.MeshReplacement[0],
                Name = "Lemurian_Swamp_SKIN",
                NameToken = "Lemurian_Swamp_SKIN",
                RendererInfos = component.baseRendererInfos,
                RootObject = gameObject
            };

            // The Swamp skin takes its slot-0 material from RoboBallGreenBuddyBody.
            renderInfo = DEFAULT_SKINDEFINFO.RendererInfos;
            array = new CharacterModel.RendererInfo[renderInfo.Length];
            renderInfo.CopyTo(array, 0);
            material = array[0].defaultMaterial;
            if (material) { material = GameObject.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/RoboBallGreenBuddyBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial); array[0].defaultMaterial = material; }
            SWAMP_SKINDEFINFO.RendererInfos = array;

            SkinDef SWAMP_SKIN = LoadoutAPI.CreateNewSkinDef(SWAMP_SKINDEFINFO);


            //METALLIC
            LanguageAPI.Add("Lemurian_Metallic_SKIN", "Metallic");

            LoadoutAPI.SkinDefInfo METALLIC_SKINDEFINFO = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),

                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                Icon = LoadoutAPI.CreateSkinIcon(new Color(0.8f, 0.16078432f, 0f), new Color(1f, 0.6f, 0f), new Color(0.8f, 0.16078432f, 0f), new Color(1f, 0.6f, 0f)),

                MeshReplacements = new SkinDef.MeshReplacement[0],
                Name = "Lemurian_Metallic_SKIN",
                NameToken = "Lemurian_Metallic_SKIN",
                RendererInfos = component.baseRendererInfos,
                RootObject = gameObject
            };

            // The Metallic skin takes its slot-0 material from ToolBotBody, and each of these
            // loads happens once here at registration.
            renderInfo = DEFAULT_SKINDEFINFO.RendererInfos;
            array = new CharacterModel.RendererInfo[renderInfo.Length];
            renderInfo.CopyTo(array, 0);
            material = array[0].defaultMaterial;
            if (material) { material = GameObject.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/ToolBotBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial); array[0].defaultMaterial = material; }
            METALLIC_SKINDEFINFO.RendererInfos = array;

            SkinDef METALLIC_SKIN = LoadoutAPI.CreateNewSkinDef(METALLIC_SKINDEFINFO);


            // Each skin's position in this list becomes its index in the controller: 0 is the
            // default, then Bruiser 1, Imp 2, Lunar 3, Swamp 4 and Metallic 5. Reordering these
            // lines changes which skin a stored index selects.
            List<SkinDef> skins = new List<SkinDef>();

            skins.Add(DEFAULT_SKIN);
            skins.Add(BRUISER_SKIN);
            skins.Add(IMP_SKIN);
            skins.Add(LUNAR_SKIN);
            skins.Add(SWAMP_SKIN);
            skins.Add(METALLIC_SKIN);

            // The whole list is assigned at once, so any skins already on the controller are
            // replaced rather than extended.
            Skins.skins = skins.ToArray();
        }
    }
}
