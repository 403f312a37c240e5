/*
 * Creates two skins for the Imp body prefab held in Imp.myCharacter, a default one and a Lunar
 * one, and installs them on a ModelSkinController added to its model. Each skin copies the
 * renderer infos and replaces the first renderer's default material with a clone taken from a
 * stock prefab. The stock prefabs are ImpBody for the default skin and LunarGolemBody for the
 * Lunar one. RegisterSkins needs Imp.myCharacter to be set and its model to have at least one
 * renderer info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using RoR2;
using R2API;
using UnityEngine;
using static R2API.LoadoutAPI;
using UnityEngine.Rendering;
using Path = System.IO.Path;
using R2API.Utils;

namespace Lemurian
{
    public static class ImpSkins
    {
        /// <summary>
        /// Returns one entry per element of allObjects, in order, with shouldActivate true when
        /// that object appears in activatedObjects. For all = {A, B, C} and activated = {B}, the
        /// result is A off, B on, C off. Activated objects not found in allObjects are ignored.
        /// </summary>
        private static SkinDef.GameObjectActivation[] getActivations(GameObject[] allObjects, params GameObject[] activatedObjects)
        {
            List<SkinDef.GameObjectActivation> result = new List<SkinDef.GameObjectActivation>();
            for (int i = 0; i < allObjects.Length; i++)
            {
                bool flag = activatedObjects.Contains(allObjects[i]);
                result.Add(new SkinDef.GameObjectActivation()
                {
                    gameObject = allObjects[i],
                    shouldActivate = flag
                });
            }
            return result.ToArray();
        }

        public static void RegisterSkins()
        {
            GameObject myCharacter = Imp.myCharacter;

            // The model is reached through the ModelLocator found in the prefab's children.
            GameObject gameObject = myCharacter.GetComponentInChildren<ModelLocator>().modelTransform.gameObject;
            var characterModel = gameObject.GetComponent<CharacterModel>();
            // A new controller is added on each call, so calling RegisterSkins twice leaves two
            // controllers on the model.
            ModelSkinController modelSkinController = gameObject.AddComponent<ModelSkinController>();
            ChildLocator childLocator = gameObject.GetComponent<ChildLocator>();

            SkinnedMeshRenderer mainRenderer = characterModel.GetFieldValue<SkinnedMeshRenderer>("mainSkinnedMeshRenderer");

            // Registers the display text for the token that is then used as both Name and
            // NameToken.
            LanguageAPI.Add("Imp_DEFAULT_SKIN", "Imp");

            SkinDefInfo defaultSkinInfo = default(SkinDefInfo);
            defaultSkinInfo.BaseSkins = Array.Empty<SkinDef>();
			defaultSkinInfo.MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0];
			defaultSkinInfo.ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0];
            // The icon is built from four colors: dark and light red here, purple shades for the
            // Lunar skin.
            defaultSkinInfo.Icon = CreateSkinIcon(new Color(0.2f, 0f, 00f), new Color(0.5019608f, 0f, 0f), new Color(0.2f, 0f, 00f), new Color(0.5019608f, 0f, 0f));
			defaultSkinInfo.MeshReplacements = new SkinDef.MeshReplacement[0];
			defaultSkinInfo.Name = "Imp_DEFAULT_SKIN";
			defaultSkinInfo.NameToken = "Imp_DEFAULT_SKIN";
            defaultSkinInfo.RendererInfos = characterModel.baseRendererInfos;
            defaultSkinInfo.RootObject = gameObject;


            CharacterModel.RendererInfo[] baseRenderers = defaultSkinInfo.RendererInfos;
            // Works on a new array, so the skin holds its own array rather than the model's
            // baseRendererInfos array.
            CharacterModel.RendererInfo[] array = new CharacterModel.RendererInfo[baseRenderers.Length];
            baseRenderers.CopyTo(array, 0);
            Material headMat = array[0].defaultMaterial;

            // Index 0 is replaced only when it already has a material; an empty renderer array
            // would throw on the read above.
            if ((bool)headMat)
            {
                // Instantiate clones the stock Imp material, so the skin uses its own copy rather
                // than the prefab's asset.
                headMat = UnityEngine.Object.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/ImpBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);
                array[0].defaultMaterial = headMat;
            }

            defaultSkinInfo.RendererInfos = array;

            SkinDef defaultSkin = CreateNewSkinDef(defaultSkinInfo);

            LanguageAPI.Add("Imp_Lunar_SKIN", "Lunar");

            SkinDefInfo lunarSkinInfo = default(SkinDefInfo);
            lunarSkinInfo.BaseSkins = Array.Empty<SkinDef>();
			lunarSkinInfo.MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0];
			lunarSkinInfo.ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0];
            lunarSkinInfo.Icon = CreateSkinIcon(new Color(0.6f, 0.4f, 1f), new Color(0.8f, 0.7019608f, 1f), new Color(0.6f, 0.4f, 1f), new Color(0.8f, 0.7019608f, 1f));
			lunarSkinInfo.MeshReplacements = new SkinDef.MeshReplacement[0];

            lunarSkinInfo.Name = "Imp_Lunar_SKIN";
            lunarSkinInfo.NameToken = "Imp_Lunar_SKIN";
            // Overwritten further down by the modified copy.
            lunarSkinInfo.RendererInfos = characterModel.baseRendererInfos;
            lunarSkinInfo.RootObject = gameObject;


            // Starts from the default skin's already-modified array and then replaces index 0
            // again, this time with a clone of the LunarGolemBody material.
            baseRenderers = defaultSkinInfo.RendererInfos;
            array = new CharacterModel.RendererInfo[baseRenderers.Length];
            baseRenderers.CopyTo(array, 0);
            headMat = array[0].defaultMaterial;

            if ((bool)headMat)
            {
                headMat = UnityEngine.Object.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LunarGolemBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);
                array[0].defaultMaterial = headMat;
            }

            lunarSkinInfo.RendererInfos = array;

            SkinDef lunarSkin = CreateNewSkinDef(lunarSkinInfo);


            // Array order sets the skin indices: the default skin is 0 and Lunar is 1.
            var list = new List<SkinDef>{defaultSkin, lunarSkin};

            modelSkinController.skins = list.ToArray();

		}


    }
}
