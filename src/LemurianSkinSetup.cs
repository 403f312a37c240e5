/*
 * Builds ten selectable skins for the Lemurian character model and installs them on its
 * ModelSkinController. Every skin follows one recipe: clone the game's default Lemurian SkinDef
 * and its SkinDefParams, point the copy at the model root and its single "LemurianMesh" renderer,
 * and swap in a material taken from another character. Each skin then gets an icon and a language
 * token registered under the same string as its name. All skins share the one Renderer found at
 * the start, and the order of the final list sets each skin's index in the controller.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using R2API;
using RoR2.Skills;
using RoR2.UI;
using KinematicCharacterController;
using RoR2.CharacterAI;
using System.Linq;
using On;
using RoR2;
using UnityEngine;
using R2API.AddressReferencedAssets;
using RoR2BepInExPack;
using GameAssetPathsBetter = RoR2BepInExPack.GameAssetPathsBetter;
using ThreeEyedGames;
using UnityEngine.AddressableAssets;
using Lemurian;

namespace Lemurian
{
    public static class LemurianSkinSetup
    {
        /// <summary>
        /// Needs Lemurian.myCharacter to be assigned before it runs. Each call builds fresh copies
        /// and overwrites the controller's whole skin array, so calling it twice leaves only the
        /// second set in use.
        /// </summary>
        public static void BuildTheFuckingSkins()
        {
            // This may find the CharacterModel on the character root or on any child. If none
            // exists, model is null and the lookup below throws.
            CharacterModel model = Lemurian.myCharacter.GetComponentInChildren<CharacterModel>();
            // WaitForCompletion blocks until the addressable load finishes, so both base assets
            // are ready before any of them is cloned below.
            SkinDef baseSkin = Addressables.LoadAssetAsync<SkinDef>(GameAssetPathsBetter.RoR2_Base_Lemurian.skinLemurianBodyDefault_asset).WaitForCompletion();
            SkinDefParams baseSkinParams = Addressables.LoadAssetAsync<SkinDefParams>(GameAssetPathsBetter.RoR2_Base_Lemurian.skinLemurianBodyDefault_params_asset).WaitForCompletion();
            // Transform.Find with a plain name looks only at direct children of the model's
            // transform. If no child is named exactly "LemurianMesh", Find returns null and
            // GetComponent throws.
            Renderer rend = model.transform.Find("LemurianMesh").GetComponent<Renderer>();
            Debug.Log("rendname:  " + rend.name);
            var rendererinfo = new CharacterModel.RendererInfo[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(GameAssetPathsBetter.RoR2_Base_Lemurian.matLemurian_mat).WaitForCompletion(),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            // This call returns model itself, since GetComponentInChildren checks the object it
            // is called on first. Setting baseRendererInfos gives the model a renderer and
            // material before any skin is applied, and the skins below reuse the same renderer.
            model.GetComponentInChildren<CharacterModel>().baseRendererInfos = rendererinfo;
            // LanguageAPI maps the token to the display text. The token must equal the nameToken
            // set on the skin further down, or the skin shows its raw token.
            LanguageAPI.Add("Lemurian_Default_SKIN", "Lemurian");

            // Instantiate clones the loaded SkinDef, so edits to defaultSkin do not touch the
            // shared game asset that the other skins also clone.
            SkinDef defaultSkin = GameObject.Instantiate(baseSkin);
            // The params are cloned separately because the skin's renderer infos and mesh
            // replacements are edited below, and those live on the params object.
            defaultSkin.skinDefParams = GameObject.Instantiate(baseSkinParams);
            defaultSkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            // rootObject is the model object, the same object whose ModelSkinController receives
            // the skins at the end.
            defaultSkin.rootObject = model.gameObject;
            // Unlike the other skins, this one reuses the base array instead of building a new
            // one, so a later change to an element of that array affects both.
            defaultSkin.skinDefParams.rendererInfos = rendererinfo;
            // R2API's Skins.CreateSkinIcon builds the selection icon from four colors; this skin
            // uses white alternating with dark purple.
            defaultSkin.icon = Skins.CreateSkinIcon(new Color(1, 1, 1), new Color(0.4f, 0, 0.4f), new Color(1, 1, 1), new Color(0.4f, 0, 0.4f));
            // Redirects the first mesh replacement to the model's own renderer. This assumes the
            // cloned params have at least one mesh replacement; an empty array would throw
            // IndexOutOfRangeException here and at the matching line of every other skin.
            defaultSkin.skinDefParams.meshReplacements[0].renderer = rend;
            defaultSkin.name = "Lemurian_Default_SKIN";
            defaultSkin.nameToken = "Lemurian_Default_SKIN";

            // Same clone-and-retarget steps as the default skin, but with a new renderer info
            // array whose only change is the material.
            SkinDef bruiserSkin = GameObject.Instantiate(baseSkin);
            bruiserSkin.skinDefParams = GameObject.Instantiate(baseSkinParams);
            bruiserSkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            bruiserSkin.rootObject = model.gameObject;
            bruiserSkin.skinDefParams.rendererInfos = new[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(GameAssetPathsBetter.RoR2_Base_Lemurian.matLemurianBruiser_mat).WaitForCompletion(),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };

            bruiserSkin.skinDefParams.meshReplacements[0].renderer = rend;
            // The icon is borrowed rather than generated. Loads the Commando body prefab, finds a
            // ModelSkinController anywhere under it, and takes the icon of its first skin. A
            // missing controller or an empty skins array would throw.
            bruiserSkin.icon = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion().GetComponentInChildren<ModelSkinController>().skins[0].icon;
            LanguageAPI.Add("Lemurian_Bruiser_SKIN", "Elder Lemurian");
            bruiserSkin.name = "Lemurian_Bruiser_SKIN";
            bruiserSkin.nameToken = "Lemurian_Bruiser_SKIN";

            // Uses the Imp character's material on the Lemurian mesh.
            SkinDef impSkin = GameObject.Instantiate(baseSkin);
            impSkin.skinDefParams = GameObject.Instantiate(baseSkinParams);
            impSkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            impSkin.rootObject = model.gameObject;
            impSkin.skinDefParams.rendererInfos = new[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(GameAssetPathsBetter.RoR2_Base_Imp.matImp_mat).WaitForCompletion(),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            impSkin.skinDefParams.meshReplacements[0].renderer = rend;
            // 0.5019608 is 128/255, so this icon alternates a dark red (51/255) with a mid red.
            impSkin.icon = Skins.CreateSkinIcon(new Color(0.2f, 0, 0), new Color(0.5019608f, 0, 0), new Color(0.2f, 0, 0), new Color(0.5019608f, 0, 0));
            LanguageAPI.Add("Lemurian_Imp_SKIN", "Imp");
            impSkin.name = "Lemurian_Imp_SKIN";
            impSkin.nameToken = "Lemurian_Imp_SKIN";

            // Uses the Newt material from the Shopkeeper assets. Its token and display name are
            // "Lunar", not the variable name.
            SkinDef newtSkin = GameObject.Instantiate(baseSkin);
            newtSkin.skinDefParams = GameObject.Instantiate(baseSkinParams);
            newtSkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            newtSkin.rootObject = model.gameObject;
            newtSkin.skinDefParams.rendererInfos = new[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(GameAssetPathsBetter.RoR2_Base_Shopkeeper.matNewt_mat).WaitForCompletion(),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            newtSkin.skinDefParams.meshReplacements[0].renderer = rend;
            newtSkin.icon = Skins.CreateSkinIcon(new Color(0.6f, 0.4f, 1), new Color(0.8f, 0.7019608f, 1), new Color(0.6f, 0.4f, 1), new Color(0.8f, 0.7019608f, 1));
            // Display text and token both say "Lunar", matching the name and nameToken set next.
            LanguageAPI.Add("Lemurian_Lunar_SKIN", "Lunar");
            newtSkin.name = "Lemurian_Lunar_SKIN";
            newtSkin.nameToken = "Lemurian_Lunar_SKIN";

            // Uses a green RoboBallBuddy material on the whole mesh.
            SkinDef glowFaceSkin = GameObject.Instantiate(baseSkin);
            glowFaceSkin.skinDefParams = GameObject.Instantiate(baseSkinParams);
            glowFaceSkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            glowFaceSkin.rootObject = model.gameObject;
            glowFaceSkin.skinDefParams.rendererInfos = new[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(GameAssetPathsBetter.RoR2_Base_RoboBallBuddy.RoboBallFriendGreen_mat).WaitForCompletion(),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            glowFaceSkin.skinDefParams.meshReplacements[0].renderer = rend;
            glowFaceSkin.icon = Skins.CreateSkinIcon(new Color(0.07843137f, 0.16078432f, 0.32156864f), new Color(0.8f, 0.8f, 0), new Color(0.07843137f, 0.16078432f, 0.32156864f), new Color(0.8f, 0.8f, 0));
            LanguageAPI.Add("Lemurian_GlowFace_SKIN", "Glowy Boy");
            glowFaceSkin.name = "Lemurian_GlowFace_SKIN";
            glowFaceSkin.nameToken = "Lemurian_GlowFace_SKIN";

            // Uses a VoidSurvivor material as this skin's only material.
            SkinDef corruptedSkin = GameObject.Instantiate(baseSkin);
            corruptedSkin.skinDefParams = GameObject.Instantiate(baseSkinParams);
            corruptedSkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            corruptedSkin.rootObject = model.gameObject;
            corruptedSkin.skinDefParams.rendererInfos = new[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(GameAssetPathsBetter.RoR2_DLC1_VoidSurvivor.matVoidSurvivorBlasterSphereAreaIndicatorCorrupted_mat).WaitForCompletion(),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            corruptedSkin.skinDefParams.meshReplacements[0].renderer = rend;
            corruptedSkin.icon = Skins.CreateSkinIcon(new Color(0.8f, 0.16078432f, 0), new Color(1, 0.6f, 0), new Color(0.8f, 0.16078432f, 0), new Color(1, 0.6f, 0));
            LanguageAPI.Add("Lemurian_Corrupted_SKIN", "Corrupted");
            corruptedSkin.name = "Lemurian_Corrupted_SKIN";
            corruptedSkin.nameToken = "Lemurian_Corrupted_SKIN";

            // Uses the Titan's gold material.
            SkinDef aureliSkin = GameObject.Instantiate(baseSkin);
            aureliSkin.skinDefParams = GameObject.Instantiate(baseSkinParams);
            aureliSkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            aureliSkin.rootObject = model.gameObject;
            aureliSkin.skinDefParams.rendererInfos = new[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(GameAssetPathsBetter.RoR2_Base_Titan.matTitanGold_mat).WaitForCompletion(),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            aureliSkin.skinDefParams.meshReplacements[0].renderer = rend;
            // Some colors here are written as byte values over 255. For example, 37f / 255f is
            // about 0.145 and 251f / 255f is about 0.984.
            aureliSkin.icon = Skins.CreateSkinIcon(new Color(1f, 0.7882353f, 0.1254902f), new Color(0.87058824f, 0.45882353f, 0), new Color(37f / 255f, 12f / 255f, 0), new Color(251f / 255f, 246f / 255f, 237f / 255f));
            LanguageAPI.Add("Lemurian_Aurelionite_SKIN", "Aurelionite");
            aureliSkin.name = "Lemurian_Aurelionite_SKIN";
            aureliSkin.nameToken = "Lemurian_Aurelionite_SKIN";

            // Uses the Seeker's material from the DLC2 assets.
            SkinDef engineerSkin = GameObject.Instantiate(baseSkin);
            engineerSkin.skinDefParams = GameObject.Instantiate(baseSkinParams);
            engineerSkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            engineerSkin.rootObject = model.gameObject;
            engineerSkin.skinDefParams.rendererInfos = new[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(GameAssetPathsBetter.RoR2_DLC2_Seeker.matSeeker_mat).WaitForCompletion(),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            engineerSkin.skinDefParams.meshReplacements[0].renderer = rend;
            engineerSkin.icon = Skins.CreateSkinIcon(new Color(0.83137256f, 0.65882355f, 0.39215687f), new Color(0.26666668f, 0.5411765f, 0.6431373f), new Color(0.4f, 0.3882353f, 0.53333336f), new Color(0.15294118f, 0.1764706f, 0.32156864f));
            // The token says "Engine", which differs from the variable name; name and nameToken
            // below use the same token.
            LanguageAPI.Add("Lemurian_Engine_SKIN", "Engine");
            engineerSkin.name = "Lemurian_Engine_SKIN";
            engineerSkin.nameToken = "Lemurian_Engine_SKIN";

            // Uses the False Son material from the DLC2 assets.
            SkinDef falseSkin = GameObject.Instantiate(baseSkin);
            falseSkin.skinDefParams = GameObject.Instantiate(baseSkinParams);
            falseSkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            falseSkin.rootObject = model.gameObject;
            falseSkin.skinDefParams.rendererInfos = new[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(GameAssetPathsBetter.RoR2_DLC2_FalseSon.matFalseSon_mat).WaitForCompletion(),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            falseSkin.skinDefParams.meshReplacements[0].renderer = rend;
            falseSkin.icon = Skins.CreateSkinIcon(new Color(0.56078434f, 0.20784314f, 0.22352941f), new Color(0.84313726f, 0.8901961f, 0.9411765f), new Color(0.33333334f, 0.28235295f, 0.34117648f), new Color(0.50980395f, 0.64705884f, 0.62352943f));
            LanguageAPI.Add("Lemurian_False_SKIN", "Mysterious");
            falseSkin.name = "Lemurian_False_SKIN";
            falseSkin.nameToken = "Lemurian_False_SKIN";

            // Uses the Scorchling material from the DLC2 assets.
            SkinDef scorchSkin = GameObject.Instantiate(baseSkin);
            scorchSkin.skinDefParams = GameObject.Instantiate(baseSkinParams);
            scorchSkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");
            scorchSkin.rootObject = model.gameObject;
            scorchSkin.skinDefParams.rendererInfos = new[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = rend,
                    defaultMaterial = Addressables.LoadAssetAsync<Material>(GameAssetPathsBetter.RoR2_DLC2_Scorchling.matScorchling_mat).WaitForCompletion(),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            scorchSkin.skinDefParams.meshReplacements[0].renderer = rend;
            scorchSkin.icon = Skins.CreateSkinIcon(new Color(0.99607843f, 0.827451f, 0.41960785f), new Color(1f, 0.4f, 0.003921569f), new Color(0.8039216f, 0f, 0.03529412f), new Color(0.6313726f, 0.19215687f, 0));
            LanguageAPI.Add("Lemurian_Scorch_SKIN", "Scorching");
            scorchSkin.name = "Lemurian_Scorch_SKIN";
            scorchSkin.nameToken = "Lemurian_Scorch_SKIN";

            // The list order becomes the skin index order, so defaultSkin sits at index 0 and
            // scorchSkin at index 9. Inserting or reordering entries shifts the index of every
            // later skin.
            List<SkinDef> list = new List<SkinDef>
            {
                defaultSkin,
                bruiserSkin,
                impSkin,
                newtSkin,
                glowFaceSkin,
                corruptedSkin,
                aureliSkin,
                engineerSkin,
                falseSkin,
                scorchSkin
            };
            // GetComponent checks only the model object itself, not its children, so the
            // ModelSkinController must sit on the same object as the CharacterModel found above.
            // Otherwise this throws. Assigning a new array replaces any skins the controller had
            // before.
            model.gameObject.GetComponent<ModelSkinController>().skins = list.ToArray();
        }
    }

}
