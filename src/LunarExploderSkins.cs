/*
 * Registers two skins on the LunarExploder model: a default skin and a lunar skin. RegisterSkins
 * adds a ModelSkinController to the model and registers each skin's display name. It builds each
 * SkinDefInfo from the model's renderer infos, swapping the first renderer's material for a copy
 * of a stock body's material. Both SkinDefs are then handed to the controller in that order.
 */
using System;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using R2API;
using On;

namespace Lemurian
{
  public static class LunarExploderSkins
  {
		private static SkinDef.GameObjectActivation[] getActivations(GameObject[] allObjects, params GameObject[] activatedObjects)
		{
		List<SkinDef.GameObjectActivation> activations = new List<SkinDef.GameObjectActivation>();
		for (int i = 0; i < allObjects.Length; i++)
		{
		bool shouldActivate = activatedObjects.Contains(allObjects[i]);
		activations.Add(new SkinDef.GameObjectActivation
		{
		gameObject = allObjects[i],
		shouldActivate = shouldActivate
		});
		}
		return activations.ToArray();
		}
		public static void RegisterSkins()
		{
		GameObject lunarExploderPrefab = LunarExploder.myCharacter;
		Transform model = lunarExploderPrefab.GetComponentInChildren<ModelLocator>().modelTransform;
		GameObject obj = model.gameObject;

		CharacterModel characterModel = obj.GetComponent<CharacterModel>();
		ModelSkinController skinController = obj.AddComponent<ModelSkinController>();

		ChildLocator childLocator = obj.GetComponent<ChildLocator>();

				SkinnedMeshRenderer mainRenderer = R2API.Utils.Reflection.GetFieldValue<SkinnedMeshRenderer>(characterModel, "mainSkinnedMeshRenderer");

		// The text registered for this token is what NameToken resolves to in the loadout UI.
		LanguageAPI.Add("LunarExploder_DEFAULT_SKIN", "Default Exploder");
		// CreateSkinIcon builds the loadout icon from four colours; this one pairs lilac with dark
		// red.
		LoadoutAPI.SkinDefInfo DefaultSkinDefInfo = new LoadoutAPI.SkinDefInfo
		{
			BaseSkins = Array.Empty<SkinDef>(),
			MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
			ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
			Icon = R2API.LoadoutAPI.CreateSkinIcon(new Color(0.6f, 0.4f, 1f), new Color(128 / 255f, 0 / 255f, 0f), 
			new Color(0.6f, 0.4f, 1f), new Color(128 / 255f, 0 / 255f, 0f)),
			MeshReplacements = new SkinDef.MeshReplacement[0],
			Name = "LunarExploder_DEFAULT_SKIN",
			NameToken = "LunarExploder_DEFAULT_SKIN",
			RendererInfos = characterModel.baseRendererInfos,
			RootObject = obj,
		};
		CharacterModel.RendererInfo[] defaultRendererInfos = DefaultSkinDefInfo.RendererInfos;

		// The renderer infos are copied into a new array so the skin gets its own editable set.
		// Index 0 must exist, or the access below throws.
		CharacterModel.RendererInfo[] defaultSkinRendererInfos = new CharacterModel.RendererInfo[defaultRendererInfos.Length];
		defaultRendererInfos.CopyTo(defaultSkinRendererInfos, 0);
		Material MatDefault = defaultSkinRendererInfos[0].defaultMaterial;
		// The material is replaced only when the first slot already has one. The replacement is an
		// instantiated copy of the stock LunarExploderBody's first material.
		if (MatDefault)
		{MatDefault = GameObject.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LunarExploderBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);
		defaultSkinRendererInfos[0].defaultMaterial = MatDefault;
		}
		DefaultSkinDefInfo.RendererInfos = defaultSkinRendererInfos;
		SkinDef defSkin = LoadoutAPI.CreateNewSkinDef(DefaultSkinDefInfo);
				LanguageAPI.Add("LunarExploder_Lunar_SKIN", "Lunar");
				LoadoutAPI.SkinDefInfo LunarSkinDefInfo = new LoadoutAPI.SkinDefInfo
		{
					BaseSkins = Array.Empty<SkinDef>(),
					MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
					ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
					Icon = R2API.LoadoutAPI.CreateSkinIcon(new Color(0.6f, 0.4f, 1f), new Color(204 / 255f, 179 / 255f, 255 / 255f),
					new Color(0.6f, 0.4f, 1f), new Color(204 / 255f, 179 / 255f, 255 / 255f)),
					MeshReplacements = new SkinDef.MeshReplacement[0],
					Name = "LunarExploder_Lunar_SKIN",
					NameToken = "LunarExploder_Lunar_SKIN",
					RendererInfos = characterModel.baseRendererInfos,
					RootObject = obj,
				};
				// DefaultSkinDefInfo.RendererInfos now holds the edited default array. The lunar
				// skin therefore starts from the default skin's infos, and only slot 0 differs.
				defaultRendererInfos = DefaultSkinDefInfo.RendererInfos;
				CharacterModel.RendererInfo[] lunarRendererInfos = new CharacterModel.RendererInfo[defaultRendererInfos.Length];
		defaultRendererInfos.CopyTo(lunarRendererInfos, 0);

		MatDefault = lunarRendererInfos[0].defaultMaterial;
		// Same swap as for the default skin, but the material comes from the stock LunarGolemBody.
		if (MatDefault)
		{MatDefault = GameObject.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LunarGolemBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);
		lunarRendererInfos[0].defaultMaterial = MatDefault;
		}


		LunarSkinDefInfo.RendererInfos = lunarRendererInfos;


		SkinDef lunarSkin = LoadoutAPI.CreateNewSkinDef(LunarSkinDefInfo);


		List<SkinDef> skinDefs = new List<SkinDef>
			{
				defSkin,
				lunarSkin
			};
			// Array order sets the skin indices: 0 is the default skin and 1 is the lunar skin.
			skinController.skins = skinDefs.ToArray();
		}
	}
}
