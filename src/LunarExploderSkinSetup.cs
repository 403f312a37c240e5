/*
 * Builds ten selectable skins for the LunarExploder body model and installs them on its
 * ModelSkinController, replacing the skin array it held. It first loads the game's default skin
 * and its params, finds the core and body renderers, and writes a two-renderer material list to
 * the model. Each skin then follows one pattern: clone the default SkinDef and its params, bind
 * them to the model root, set core and body materials, point both mesh replacements at this
 * model's renderers, and register a display-name token. The list order at the end fixes each
 * skin's index in the controller.
 */
using R2API;
using RoR2;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering;
using static UnityEngine.Object;

namespace Lemurian
{
    public static class LunarExploderSkinSetup
    {
        /// <summary>
        /// Needs LunarExploder.myCharacter to hold a CharacterModel with child objects named
        /// LunarExploderCoreMesh and LunarExploderMesh and a ModelSkinController on the model's
        /// object; a missing piece ends in a null reference. Each WaitForCompletion blocks until
        /// its asset has loaded, so this call runs synchronously.
        /// </summary>
        public static void BuildTheFuckingSkins()
        {
            // GetComponentInChildren checks the character object itself before its children and
            // returns the first CharacterModel it finds.
            CharacterModel unskinnedmodel = LunarExploder.myCharacter.GetComponentInChildren<CharacterModel>();

            // Base for every skin below; it is only read, because each skin edits an Instantiate
            // copy rather than this loaded asset.
            var defaultSkin = Addressables.LoadAssetAsync<SkinDef>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_LunarExploder.skinLunarExploderBodyDefault_asset).WaitForCompletion();
            var defaultSkinParam = Addressables.LoadAssetAsync<SkinDefParams>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_LunarExploder.skinLunarExploderBodyDefault_params_asset).WaitForCompletion();
            // Transform.Find with a plain name searches direct children only, so both meshes must
            // sit directly under the model object.
            var core = unskinnedmodel.transform.Find("LunarExploderCoreMesh").GetComponent<Renderer>();
            var body = unskinnedmodel.transform.Find("LunarExploderMesh").GetComponent<Renderer>();
            // Logs the core renderer's object name, which shows in the log that the lookup
            // succeeded.
            UnityEngine.Debug.Log("rendname:  " + core.name);



            // Core first and body second; every skin below keeps this order. The same array object
            // goes to the model's baseRendererInfos and to the first skin's params.
            CharacterModel.RendererInfo[] defaultrenderinfos = new CharacterModel.RendererInfo[]
            {
                //chest
                new CharacterModel.RendererInfo
                {
                    renderer = core,
                    defaultMaterial =
                        Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_LunarExploder.matLunarExploderCore_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                },

                //lunar
                new CharacterModel.RendererInfo
            {
                    renderer = body,
                    defaultMaterial =
                        Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_LunarExploder.matLunarExploder_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                }














            };


            // GetComponentInChildren checks the model's own object first, so this writes to
            // unskinnedmodel itself.
            unskinnedmodel.GetComponentInChildren<CharacterModel>().baseRendererInfos = defaultrenderinfos;


            //end default skin
            //-----------------------------------------------



            //lunar
            LanguageAPI.Add("Lunar_Default_SKIN", "Lunar Exploder");
            // Instantiate copies the SkinDef, so edits below do not change the loaded default
            // asset.
            SkinDef lunarskin = Instantiate(defaultSkin);

            // The copied SkinDef still points at the original params object, so the params are
            // cloned separately before any field on them is changed.
            lunarskin.skinDefParams = Instantiate(defaultSkinParam);

            // Replaces the address reference carried over from the default skin with a new one
            // built here.
            lunarskin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");


            // Binds the skin to this mod's model object instead of the model the default skin was
            // made for.
            lunarskin.rootObject = unskinnedmodel.gameObject;

            // The first skin reuses the default array, so its core keeps the stock core material.
            lunarskin.skinDefParams.rendererInfos = defaultrenderinfos;

            // Icon generated from four colours, the first and third equal and the second and
            // fourth equal.
            lunarskin.icon = Skins.CreateSkinIcon(
                new UnityEngine.Color(0.6f, 0.4f, 1f),
                new UnityEngine.Color(0.5019608f, 0f, 0f),
                new UnityEngine.Color(0.6f, 0.4f, 1f),
                new UnityEngine.Color(0.5019608f, 0f, 0f));
            // Indexes 0 and 1 assume the cloned params hold at least two mesh replacements; with
            // fewer, this throws. Both entries are repointed at renderers found on this model.
            lunarskin.skinDefParams.meshReplacements[0].renderer = core;

            lunarskin.skinDefParams.meshReplacements[1].renderer = body;

            lunarskin.name = "Lunar_Default_SKIN";
            // The token must match the one just registered with LanguageAPI so the skin shows
            // "Lunar Exploder" as its name.
            lunarskin.nameToken = "Lunar_Default_SKIN";








            //bruiser
            var bruiserskincore =
                Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Lemurian.matLemurianBruiser_mat).WaitForCompletion();

            // Same stock exploder material as the default body; only the core changes, to the
            // Lemurian bruiser material.
            var bruiserskinbody =
                Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_LunarExploder.matLunarExploder_mat).WaitForCompletion();



            // Same clone, params clone, address reset and root binding as the first skin.
            SkinDef bruiserskin = Instantiate(defaultSkin);

            bruiserskin.skinDefParams = Instantiate(defaultSkinParam);

            bruiserskin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");

            bruiserskin.rootObject = unskinnedmodel.gameObject;

            // Unlike the first skin, this one gets its own new renderer array, so editing it does
            // not touch the model's base renderer list.
            bruiserskin.skinDefParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
                //chest
                new CharacterModel.RendererInfo
                {
                    renderer = core,
                    defaultMaterial =

                        bruiserskincore,
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                },

                new CharacterModel.RendererInfo
                {

                    renderer = body,
                    defaultMaterial =

                        bruiserskinbody,
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                },



            };
            //chest
            bruiserskin.skinDefParams.meshReplacements[0].renderer = core;

            //body
            bruiserskin.skinDefParams.meshReplacements[1].renderer = body;

            // The icon is not generated: the Commando body prefab is loaded synchronously and the
            // icon of the first skin in its ModelSkinController is reused.
            bruiserskin.icon =
                Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion().GetComponentInChildren<ModelSkinController>().skins[0].icon;

            // Registered after the icon is set; the order among these assignments does not matter,
            // as nothing reads the skin until the final array is assigned.
            LanguageAPI.Add("LunarExploder_Bruiser_SKIN", "Elder Lemurian");
            bruiserskin.name = "LunarExploder_Bruiser_SKIN";
            bruiserskin.nameToken = "LunarExploder_Bruiser_SKIN";



            //end bruiser





            //imp
            var impmat =
                Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Imp.matImp_mat)

                    .WaitForCompletion();


            SkinDef impSkin = Instantiate(defaultSkin);

            impSkin.skinDefParams = Instantiate(defaultSkinParam);

            impSkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");


            impSkin.rootObject = unskinnedmodel.gameObject;

            // Core takes the Imp material; the body loads the stock exploder material again
            // through Addressables, as the other skins do.
            impSkin.skinDefParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
                //chest
                new CharacterModel.RendererInfo
                {
                    renderer = core,
                    defaultMaterial =

                        impmat,
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                },

                //lunar
                new CharacterModel.RendererInfo
            {

                    renderer = body,
                    defaultMaterial =
                        Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_LunarExploder.matLunarExploder_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                }


            };
            //chest
            impSkin.skinDefParams.meshReplacements[0].renderer = core;

            impSkin.skinDefParams.meshReplacements[1].renderer = body;

            // Icon colours again alternate, the first and third equal and the second and fourth
            // equal.
            impSkin.icon = Skins.CreateSkinIcon(
                new UnityEngine.Color(0.2f, 0, 0),
                new UnityEngine.Color(0.5019608f, 0f, 0f),
                new UnityEngine.Color(0.2f, 0, 0),
                new UnityEngine.Color(0.5019608f, 0f, 0f));
            LanguageAPI.Add("LunarExploder_Imp_SKIN", "Imp");
            impSkin.name = "LunarExploder_Imp_SKIN";
            impSkin.nameToken = "LunarExploder_Imp_SKIN";



            //end imp
            //----------------------------------------------
            //lunar


            var newtmat =
                                Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Shopkeeper.matNewt_mat)

                                    .WaitForCompletion();




            SkinDef lunar2Skin = Instantiate(defaultSkin);

            lunar2Skin.skinDefParams = Instantiate(defaultSkinParam);

            lunar2Skin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");


            lunar2Skin.rootObject = unskinnedmodel.gameObject;

            // Same two-entry order as the others: core with the newt material, body with the stock
            // exploder material.
            lunar2Skin.skinDefParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
                //chest
                new CharacterModel.RendererInfo
                {
                    renderer = core,
                    defaultMaterial =

                            newtmat,


                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                },

                //lunar
                new CharacterModel.RendererInfo
            {

                    renderer = body,
                    defaultMaterial =
                        Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_LunarExploder.matLunarExploder_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                }







            };
            //chest
            lunar2Skin.skinDefParams.meshReplacements[0].renderer = core;

            lunar2Skin.skinDefParams.meshReplacements[1].renderer = body;

            lunar2Skin.icon = Skins.CreateSkinIcon(
                new UnityEngine.Color(0.6f, 0.4f, 1f),
                new UnityEngine.Color(0.8f, 0.7019608f, 1f),
                new UnityEngine.Color(0.6f, 0.4f, 1f),
                new UnityEngine.Color(0.8f, 0.7019608f, 1f));
            // This token differs from the first skin's "Lunar_Default_SKIN", so the two skins
            // register separate display names.
            LanguageAPI.Add("LunarExploder_Lunar_SKIN", "Lunar");
            lunar2Skin.name = "LunarExploder_Lunar_SKIN";
            lunar2Skin.nameToken = "LunarExploder_Lunar_SKIN";






            //--------------------------------------------------------


            SkinDef glowySkin = Instantiate(defaultSkin);

            glowySkin.skinDefParams = Instantiate(defaultSkinParam);

            glowySkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");


            glowySkin.rootObject = unskinnedmodel.gameObject;

            // Loaded after the SkinDef clone, unlike most skins; it is only used in the renderer
            // array below, so the order does not matter.
            var dronemat =
                Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_RoboBallBuddy.RoboBallFriendGreen_mat)

                    .WaitForCompletion();


            // Core gets the green RoboBallBuddy material; the body stays on the stock exploder
            // material.
            glowySkin.skinDefParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
                //chest
                new CharacterModel.RendererInfo
                {
                    renderer = core,
                    defaultMaterial =dronemat,


                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                },

                //lunar
                new CharacterModel.RendererInfo
            {

                    renderer = body,
                    defaultMaterial =
                        Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_LunarExploder.matLunarExploder_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                }





            };
            //chest
            glowySkin.skinDefParams.meshReplacements[0].renderer = core;

            glowySkin.skinDefParams.meshReplacements[1].renderer = body;

            // Uses two colours in alternation, like most generated icons here.
            glowySkin.icon = Skins.CreateSkinIcon(
                new UnityEngine.Color(0.078431375f, 0.16078432f, 0.32156864f),
                new UnityEngine.Color(0.8f, 0.8f, 0f),
                new UnityEngine.Color(0.078431375f, 0.16078432f, 0.32156864f),
                new UnityEngine.Color(0.8f, 0.8f, 0f));
            // Display name "Glowy Boy" under the GlowFace token; name and nameToken both use the
            // token string.
            LanguageAPI.Add("LunarExploder_GlowFace_SKIN", "Glowy Boy");
            glowySkin.name = "LunarExploder_GlowFace_SKIN";
            glowySkin.nameToken = "LunarExploder_GlowFace_SKIN";









            //--------------------------------------------------------


            SkinDef corruptedSkin = Instantiate(defaultSkin);

            corruptedSkin.skinDefParams = Instantiate(defaultSkinParam);

            corruptedSkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");


            corruptedSkin.rootObject = unskinnedmodel.gameObject;
            // The core takes a VoidSurvivor area-indicator material rather than a body material.
            var corruptedmat =
    Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC1_VoidSurvivor.matVoidSurvivorBlasterSphereAreaIndicatorCorrupted_mat)

        .WaitForCompletion();


            // Renderer order is the same as every other skin, so the mesh replacement indexes
            // below line up with the same two renderers.
            corruptedSkin.skinDefParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
                //chest
                new CharacterModel.RendererInfo
                {
                    renderer = core,
                    defaultMaterial =corruptedmat,


                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                },

                //lunar
                new CharacterModel.RendererInfo
            {
                    renderer = body,
                    defaultMaterial =
                        Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_LunarExploder.matLunarExploder_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                }

            };
            //chest
            corruptedSkin.skinDefParams.meshReplacements[0].renderer = core;

            corruptedSkin.skinDefParams.meshReplacements[1].renderer = body;

            // Icon colours alternate in pairs.
            corruptedSkin.icon = Skins.CreateSkinIcon(
                new UnityEngine.Color(0.8f, 0.16078432f, 0f),
                new UnityEngine.Color(1f, 0.6f, 0f),
                new UnityEngine.Color(0.8f, 0.16078432f, 0f),
                new UnityEngine.Color(1f, 0.6f, 0f));
            // Display name "Corrupted" registered under its own token.
            LanguageAPI.Add("LunarExploder_Corrupted_SKIN", "Corrupted");
            corruptedSkin.name = "LunarExploder_Corrupted_SKIN";
            corruptedSkin.nameToken = "LunarExploder_Corrupted_SKIN";






            //--------------------------------------------------------


            SkinDef TitanGoldSkin = Instantiate(defaultSkin);

            TitanGoldSkin.skinDefParams = Instantiate(defaultSkinParam);

            TitanGoldSkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");


            TitanGoldSkin.rootObject = unskinnedmodel.gameObject;

            // Core material comes from the Titan asset group.
            var goldmat =

Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Titan.matTitanGold_mat)

    .WaitForCompletion();


            // Core renderer gets the gold material; the body keeps the stock exploder material.
            TitanGoldSkin.skinDefParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
                //chest
                new CharacterModel.RendererInfo
                {
                    renderer = core,
                    defaultMaterial =

                         goldmat,
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                },

                //lunar
                new CharacterModel.RendererInfo
            {

                    renderer = body,
                    defaultMaterial =
                        Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_LunarExploder.matLunarExploder_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                }




            };
            //chest
            TitanGoldSkin.skinDefParams.meshReplacements[0].renderer = core;

            TitanGoldSkin.skinDefParams.meshReplacements[1].renderer = body;

            // All four icon colours differ here, unlike the paired colours of the earlier
            // generated icons.
            TitanGoldSkin.icon = Skins.CreateSkinIcon(
                new UnityEngine.Color(1f, 0.7882353f, 0.1254902f),
                new UnityEngine.Color(0.87058824f, 0.45882353f, 0f),
                new UnityEngine.Color(0.14509805f, 0.047058824f, 0f),
                new UnityEngine.Color(0.9843137f, 0.9647059f, 0.92941177f));
            // Registered as "Aurelionite" under the Aurelionite token.
            LanguageAPI.Add("LunarExploder_Aurelionite_SKIN", "Aurelionite");
            TitanGoldSkin.name = "LunarExploder_Aurelionite_SKIN";
            TitanGoldSkin.nameToken = "LunarExploder_Aurelionite_SKIN";









            //--------------------------------------------------------

            SkinDef EngineerSkin = Instantiate(defaultSkin);

            EngineerSkin.skinDefParams = Instantiate(defaultSkinParam);

            EngineerSkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");


            EngineerSkin.rootObject = unskinnedmodel.gameObject;

            // The skin's variable name does not match the material loaded here. The core uses the
            // Seeker material.
            var seekermat =
Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2_Seeker.matSeeker_mat)

    .WaitForCompletion();


            // Core takes the Seeker material loaded above; the body keeps the stock exploder
            // material.
            EngineerSkin.skinDefParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
                //chest
                new CharacterModel.RendererInfo
                {
                    renderer = core,
                    defaultMaterial =

                        seekermat,
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                },

                //lunar
                new CharacterModel.RendererInfo
            {

                    renderer = body,
                    defaultMaterial =
                        Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_LunarExploder.matLunarExploder_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                }



            };
            //chest
            EngineerSkin.skinDefParams.meshReplacements[0].renderer = core;

            EngineerSkin.skinDefParams.meshReplacements[1].renderer = body;

            // Four distinct icon colours.
            EngineerSkin.icon = Skins.CreateSkinIcon(
                new UnityEngine.Color(0.83137256f, 0.65882355f, 0.39215687f),
                new UnityEngine.Color(0.26666668f, 0.5411765f, 0.6431373f),
                new UnityEngine.Color(0.4f, 0.3882353f, 0.53333336f),
                new UnityEngine.Color(0.15294118f, 0.1764706f, 0.32156864f));
            // Display name "Engine" under the Engine token.
            LanguageAPI.Add("LunarExploder_Engine_SKIN", "Engine");
            EngineerSkin.name = "LunarExploder_Engine_SKIN";
            EngineerSkin.nameToken = "LunarExploder_Engine_SKIN";







            //--------------------------------------------------------


            SkinDef falseSkin = Instantiate(defaultSkin);

            falseSkin.skinDefParams = Instantiate(defaultSkinParam);

            falseSkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");


            falseSkin.rootObject = unskinnedmodel.gameObject;
            // Core material comes from the FalseSon asset group.
            var falsemat =
Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2_FalseSon.matFalseSon_mat)

    .WaitForCompletion();


            // Core gets the FalseSon material; the body keeps the stock exploder material.
            falseSkin.skinDefParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
                //chest
                new CharacterModel.RendererInfo
                {
                    renderer = core,
                    defaultMaterial =falsemat,


                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                },

                //lunar
                new CharacterModel.RendererInfo
            {

                    renderer = body,
                    defaultMaterial =
                        Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_LunarExploder.matLunarExploder_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                }




            };
            //chest
            falseSkin.skinDefParams.meshReplacements[0].renderer = core;

            falseSkin.skinDefParams.meshReplacements[1].renderer = body;

            // Four distinct icon colours.
            falseSkin.icon = Skins.CreateSkinIcon(
                new UnityEngine.Color(0.56078434f, 0.20784314f, 0.22352941f),
                new UnityEngine.Color(0.84313726f, 0.8901961f, 0.9411765f),
                new UnityEngine.Color(0.33333334f, 0.28235295f, 0.34117648f),
                new UnityEngine.Color(0.50980395f, 0.64705884f, 0.62352943f));
            // Display name "Mysterious" under the False token.
            LanguageAPI.Add("LunarExploder_False_SKIN", "Mysterious");
            falseSkin.name = "LunarExploder_False_SKIN";
            falseSkin.nameToken = "LunarExploder_False_SKIN";






            //--------------------------------------------------------


            SkinDef scorchSkin = Instantiate(defaultSkin);

            scorchSkin.skinDefParams = Instantiate(defaultSkinParam);

            scorchSkin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>("");


            scorchSkin.rootObject = unskinnedmodel.gameObject;
            // Core material comes from the Scorchling asset group.
            var scorchmat =
Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2_Scorchling.matScorchling_mat)

    .WaitForCompletion();


            // Core gets the Scorchling material; the body keeps the stock exploder material.
            scorchSkin.skinDefParams.rendererInfos = new CharacterModel.RendererInfo[]
            {
                //chest
                new CharacterModel.RendererInfo
                {
                    renderer = core,
                    defaultMaterial =scorchmat,


                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                },

                //lunar
                new CharacterModel.RendererInfo
            {
                    renderer = body,
                    defaultMaterial =
                        Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_LunarExploder.matLunarExploder_mat).WaitForCompletion(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                }





            };
            //chest
            scorchSkin.skinDefParams.meshReplacements[0].renderer = core;

            scorchSkin.skinDefParams.meshReplacements[1].renderer = body;

            // Four distinct icon colours.
            scorchSkin.icon = Skins.CreateSkinIcon(
                new UnityEngine.Color(0.99607843f, 0.827451f, 0.41960785f),
                new UnityEngine.Color(1f, 0.4f, 0.003921569f),
                new UnityEngine.Color(0.8039216f, 0f, 0.03529412f),
                new UnityEngine.Color(0.6313726f, 0.19215687f, 0f));
            // Display name "Scorching" under the Scorch token; this is the last skin built before
            // the array is assigned.
            LanguageAPI.Add("LunarExploder_Scorch_SKIN", "Scorching");
            scorchSkin.name = "LunarExploder_Scorch_SKIN";
            scorchSkin.nameToken = "LunarExploder_Scorch_SKIN";


            // List order sets each skin's index in the controller: lunarskin is index 0 and
            // scorchSkin index 9, so reordering changes which index selects which skin.
            List<SkinDef> skins = new List<SkinDef> { lunarskin, bruiserskin, impSkin, lunar2Skin, glowySkin, corruptedSkin, TitanGoldSkin, EngineerSkin, falseSkin, scorchSkin, };
            // GetComponent looks only on the model's own object, so the controller must sit there
            // rather than on a child; the whole skins array is replaced.
            unskinnedmodel.gameObject.GetComponent<ModelSkinController>().skins = skins.ToArray();
        }
    }
}
