/*
 * Builds the selectable skins for the body held in Imp.myCharacter. It loads the base game's
 * default Imp skin and its parameters synchronously through Addressables and points the model's
 * single base renderer at the ImpMesh child. It then makes nine skins by cloning that skin and
 * swapping only the material, icon, name and language token. The finished skins are written, in a
 * fixed order, into the model's ModelSkinController. The method must run after Imp.myCharacter
 * holds a body whose model has a CharacterModel, an ImpMesh child and a ModelSkinController.
 */
using BepInEx.Configuration;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;
using R2API;
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2BepInExPack.GameAssetPathsBetter;
using RoR2.ExpansionManagement;
using UnityEngine.Rendering;
using RoR2.CharacterAI;

namespace Lemurian
{
    /// <summary>
    /// Static holder for the skin construction step. It keeps no state between calls, so every call
    /// rebuilds and replaces all skins.
    /// </summary>
    public static class ImpSkinSetup
    {
        /// <summary>
        /// Runs the whole build in order. Renderer setup comes first because every skin reuses the
        /// renderer found there, then the nine skin clones, then registration on the controller.
        /// Calling it twice makes fresh clones, calls LanguageAPI.Add again and replaces the
        /// previous skins array.
        /// </summary>
        public static void BuildTheFuckingSkins()
        {
            // GetComponentInChildren also checks the object itself, so the CharacterModel may sit
            // on myCharacter or on any child. A null result here would make every later use of
            // Model throw.
            CharacterModel Model = Imp.myCharacter.GetComponentInChildren<CharacterModel>();
            // WaitForCompletion blocks until each asset is loaded, so the method finishes in one
            // call with no callbacks. These two loaded assets are only used as templates for
            // Instantiate and are never edited directly.
            SkinDef impbodyskinDef = Addressables.LoadAssetAsync<SkinDef>(RoR2_Base_Imp.skinImpBodyDefault_asset).WaitForCompletion();
            SkinDefParams impbodyskinparams = Addressables.LoadAssetAsync<SkinDefParams>(RoR2_Base_Imp.skinImpBodyDefault_params_asset).WaitForCompletion();

            // Transform.Find with a plain name searches only direct children. A mesh named ImpMesh
            // deeper in the hierarchy is not found, and GetComponent is then called on null.
            var rend = Model.transform.Find("ImpMesh").GetComponent<Renderer>();
            // Logs the renderer's name, which shows in the log whether the lookup above succeeded.
            Debug.Log("rendname:  " + rend.name);
            // Holds one entry only, so the model is treated as having a single renderer. Every
            // skin below also lists just this renderer.
            CharacterModel.RendererInfo[] rendererinfo = new CharacterModel.RendererInfo[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(RoR2_Base_Imp.matImp_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            // GetComponentInChildren checks the object itself first, so this resolves to Model.
            // The model's base renderer list becomes the array built above.
            Model.GetComponentInChildren<CharacterModel>().baseRendererInfos = rendererinfo;


            //skins
            LanguageAPI.Add("Imp_Default_SKIN", "Imp");
            // Each skin clones both the default SkinDef and its params, so edits here change only
            // the new objects and leave the loaded game assets as they were. The clone, root,
            // renderer, mesh and name steps repeat for all nine skins; only the material, icon and
            // names differ.
            SkinDef def = UnityEngine.Object.Instantiate<SkinDef>(impbodyskinDef);
            def.skinDefParams = UnityEngine.Object.Instantiate<SkinDefParams>(impbodyskinparams);
            def.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            // rootObject ties the skin to the same model object whose CharacterModel was edited
            // above.
            def.rootObject = Model.gameObject;
            // This is the same array object as the model's baseRendererInfos, not a copy, so a
            // later change to an entry in either one shows in both. The other skins each build
            // their own array.
            def.skinDefParams.rendererInfos = rendererinfo;
            // CreateSkinIcon takes four colors; here the first and third match, and so do the
            // second and fourth. For example, 0.5019608 is 128/255, so the second color is a red
            // of 128 on the byte scale.
            def.icon = Skins.CreateSkinIcon(new Color(0.2f, 0f, 0f), new Color(0.5019608f, 0f, 0f), new Color(0.2f, 0f, 0f), new Color(0.5019608f, 0f, 0f));
            // Index 0 must exist in the cloned params or this throws. It retargets the first mesh
            // replacement at the renderer found above.
            def.skinDefParams.meshReplacements[0].renderer = rend;
            def.name = "Imp_Default_SKIN";
            def.nameToken = "Imp_Default_SKIN";

            SkinDef def2 = UnityEngine.Object.Instantiate<SkinDef>(impbodyskinDef);
            def2.skinDefParams = UnityEngine.Object.Instantiate<SkinDefParams>(impbodyskinparams);
            def2.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            def2.rootObject = Model.gameObject;
            // A new array for this skin keeps its material separate from the array shared by the
            // default skin and the model.
            def2.skinDefParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(RoR2_Base_Lemurian.matLemurianBruiser_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            def2.skinDefParams.meshReplacements[0].renderer = rend;
            // Instead of generating an icon, this reuses the icon of skin 0 on the
            // ModelSkinController inside the loaded Commando body prefab. An empty skins array
            // there would throw.
            def2.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion().GetComponentInChildren<ModelSkinController>().skins[0].icon;
            // Each token is registered with LanguageAPI and then set as the skin's nameToken, so
            // the skin's shown name comes from this text.
            LanguageAPI.Add("Imp_Bruiser_SKIN", "Elder Lemurian");
            def2.name = "Imp_Bruiser_SKIN";
            def2.nameToken = "Imp_Bruiser_SKIN";

            SkinDef def3 = UnityEngine.Object.Instantiate<SkinDef>(impbodyskinDef);
            def3.skinDefParams = UnityEngine.Object.Instantiate<SkinDefParams>(impbodyskinparams);
            def3.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            def3.rootObject = Model.gameObject;
            def3.skinDefParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(RoR2_Base_Shopkeeper.matNewt_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            def3.skinDefParams.meshReplacements[0].renderer = rend;
            // Same pattern as the default skin's icon: two colors, each used twice in alternating
            // slots.
            def3.icon = Skins.CreateSkinIcon(new Color(0.6f, 0.4f, 1f), new Color(0.8f, 0.7019608f, 1f), new Color(0.6f, 0.4f, 1f), new Color(0.8f, 0.7019608f, 1f));
            LanguageAPI.Add("Imp_Lunar_SKIN", "Lunar");
            def3.name = "Imp_Lunar_SKIN";
            def3.nameToken = "Imp_Lunar_SKIN";

            SkinDef def4 = UnityEngine.Object.Instantiate<SkinDef>(impbodyskinDef);
            def4.skinDefParams = UnityEngine.Object.Instantiate<SkinDefParams>(impbodyskinparams);
            def4.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            def4.rootObject = Model.gameObject;
            def4.skinDefParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(RoR2_Base_RoboBallBuddy.RoboBallFriendGreen_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            def4.skinDefParams.meshReplacements[0].renderer = rend;
            // The icon colors alternate two values again. For example, 0.078431375 is 20/255,
            // 0.16078432 is 41/255 and 0.32156864 is 82/255.
            def4.icon = Skins.CreateSkinIcon(new Color(0.078431375f, 0.16078432f, 0.32156864f), new Color(0.8f, 0.8f, 0f), new Color(0.078431375f, 0.16078432f, 0.32156864f), new Color(0.8f, 0.8f, 0f));
            LanguageAPI.Add("Imp_GlowFace_SKIN", "Glowy Boy");
            def4.name = "Imp_GlowFace_SKIN";
            def4.nameToken = "Imp_GlowFace_SKIN";

            SkinDef def5 = UnityEngine.Object.Instantiate<SkinDef>(impbodyskinDef);
            def5.skinDefParams = UnityEngine.Object.Instantiate<SkinDefParams>(impbodyskinparams);
            def5.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            def5.rootObject = Model.gameObject;
            def5.skinDefParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(RoR2_DLC1_VoidSurvivor.matVoidSurvivorBlasterSphereAreaIndicatorCorrupted_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            // As with every clone, the first mesh replacement is retargeted at the shared
            // renderer, so this skin draws on the same ImpMesh object.
            def5.skinDefParams.meshReplacements[0].renderer = rend;
            def5.icon = Skins.CreateSkinIcon(new Color(0.8f, 0.16078432f, 0f), new Color(1f, 0.6f, 0f), new Color(0.8f, 0.16078432f, 0f), new Color(1f, 0.6f, 0f));
            LanguageAPI.Add("Imp_Corrupted_SKIN", "Corrupted");
            def5.name = "Imp_Corrupted_SKIN";
            def5.nameToken = "Imp_Corrupted_SKIN";

            SkinDef def6 = UnityEngine.Object.Instantiate<SkinDef>(impbodyskinDef);
            def6.skinDefParams = UnityEngine.Object.Instantiate<SkinDefParams>(impbodyskinparams);
            def6.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            def6.rootObject = Model.gameObject;
            def6.skinDefParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(RoR2_Base_Titan.matTitanGold_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            def6.skinDefParams.meshReplacements[0].renderer = rend;
            // From this skin on, the icon uses four different colors instead of two alternating
            // ones.
            def6.icon = Skins.CreateSkinIcon(new Color(1f, 0.7882353f, 0.1254902f), new Color(0.87058824f, 0.45882353f, 0f), new Color(0.14509805f, 0.047058824f, 0f), new Color(0.9843137f, 0.9647059f, 0.92941177f));
            LanguageAPI.Add("Imp_Aurelionite_SKIN", "Aurelionite");
            def6.name = "Imp_Aurelionite_SKIN";
            def6.nameToken = "Imp_Aurelionite_SKIN";

            SkinDef def7 = UnityEngine.Object.Instantiate<SkinDef>(impbodyskinDef);
            def7.skinDefParams = UnityEngine.Object.Instantiate<SkinDefParams>(impbodyskinparams);
            def7.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            def7.rootObject = Model.gameObject;
            def7.skinDefParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(RoR2_DLC2_Seeker.matSeeker_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            def7.skinDefParams.meshReplacements[0].renderer = rend;
            def7.icon = Skins.CreateSkinIcon(new Color(0.83137256f, 0.65882355f, 0.39215687f), new Color(0.26666668f, 0.5411765f, 0.6431373f), new Color(0.4f, 0.3882353f, 0.53333336f), new Color(0.15294118f, 0.1764706f, 0.32156864f));
            LanguageAPI.Add("Imp_Engine_SKIN", "Engine");
            def7.name = "Imp_Engine_SKIN";
            def7.nameToken = "Imp_Engine_SKIN";

            SkinDef def8 = UnityEngine.Object.Instantiate<SkinDef>(impbodyskinDef);
            def8.skinDefParams = UnityEngine.Object.Instantiate<SkinDefParams>(impbodyskinparams);
            def8.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            def8.rootObject = Model.gameObject;
            def8.skinDefParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(RoR2_DLC2_FalseSon.matFalseSon_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            // The same renderer object is the target for all nine skins, so switching skins
            // changes only its material.
            def8.skinDefParams.meshReplacements[0].renderer = rend;
            def8.icon = Skins.CreateSkinIcon(new Color(0.56078434f, 0.20784314f, 0.22352941f), new Color(0.84313726f, 0.8901961f, 0.9411765f), new Color(0.33333334f, 0.28235295f, 0.34117648f), new Color(0.50980395f, 0.64705884f, 0.62352943f));
            LanguageAPI.Add("Imp_False_SKIN", "Mysterious");
            def8.name = "Imp_False_SKIN";
            def8.nameToken = "Imp_False_SKIN";

            SkinDef def9 = UnityEngine.Object.Instantiate<SkinDef>(impbodyskinDef);
            def9.skinDefParams = UnityEngine.Object.Instantiate<SkinDefParams>(impbodyskinparams);
            def9.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            def9.rootObject = Model.gameObject;
            def9.skinDefParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(RoR2_DLC2_Scorchling.matScorchling_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            def9.skinDefParams.meshReplacements[0].renderer = rend;
            def9.icon = Skins.CreateSkinIcon(new Color(0.99607843f, 0.827451f, 0.41960785f), new Color(1f, 0.4f, 0.003921569f), new Color(0.8039216f, 0f, 0.03529412f), new Color(0.6313726f, 0.19215687f, 0f));
            LanguageAPI.Add("Imp_Scorch_SKIN", "Scorching");
            def9.name = "Imp_Scorch_SKIN";
            def9.nameToken = "Imp_Scorch_SKIN";

            // The list order becomes the order of the skins array. def, the skin using the Imp
            // material, sits at index 0, and def9 is last at index 8.
            List<SkinDef> skinDefs = new List<SkinDef>()
            {
                def,
                def2,
                def3,
                def4,
                def5,
                def6,
                def7,
                def8,
                def9
            };
            // This replaces any skins the controller already had. GetComponent looks only on the
            // model object itself, so the controller must be on that object and not on a child.
            Model.gameObject.GetComponent<ModelSkinController>().skins = skinDefs.ToArray();

        }
    }
}
