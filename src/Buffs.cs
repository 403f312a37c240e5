/*
 * Creates the mod's custom buff definitions once at load time and keeps them in static fields, so
 * other code can test for or grant a buff by reference. RegisterBuffs takes each icon from the
 * game's own assets, which Addressables loads synchronously. It then passes the icon to
 * AddNewBuff, which builds a BuffDef and records it in buffDefs. RegisterBuffs must run before
 * anything reads these fields, which is why Loader calls it ahead of the hook setup.
 */
using RoR2;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Lemurian
{
    public static class Buffs
	{
        internal static BuffDef FireBuff;
        internal static BuffDef ArmorBuff;
        internal static BuffDef HeavyArmorBuff;

        internal static BuffDef TransformBuff;
        internal static BuffDef SlashBuff;
        internal static BuffDef BleedHealBuff;
        internal static BuffDef ArmorBuff2;

		internal static BuffDef ExplodeBuff;

        /// <summary>
        /// Every BuffDef made by AddNewBuff is appended here in creation order. Nothing removes
        /// entries, so a second RegisterBuffs call would add a duplicate set.
        /// </summary>
        internal static List<BuffDef> buffDefs = new List<BuffDef>();
        /// <summary>
        /// Shared tint colours, given as red, green and blue with Unity's three-argument
        /// constructor setting alpha to 1.
        /// </summary>
        internal static readonly Color CHAR_COLOR2 = new Color(0.78431374f, 0.29411766f, 0.05882353f);
        internal static readonly Color CHAR_COLOR3 = new Color(0.58431375f, 0.0627451f, 0.94509804f);

        internal static void RegisterBuffs()
		{

            // Each icon comes either from an existing BuffDef's iconSprite or from a Sprite asset,
            // and WaitForCompletion blocks until the load finishes. FireBuff can stack because
            // Hook scales move speed by its stack count.
            FireBuff = AddNewBuff("FireBuff", Addressables.LoadAssetAsync<BuffDef>("RoR2/Base/Common/bdOnFire.asset").WaitForCompletion().iconSprite, CHAR_COLOR2, true, false);
			ArmorBuff = AddNewBuff("ArmorBuff", Addressables.LoadAssetAsync<BuffDef>("RoR2/Base/RoboBallBoss/bdEngiShield.asset").WaitForCompletion().iconSprite, CHAR_COLOR2, false, false);

            // Uses the same icon as ArmorBuff and differs from it on screen only by its colour.
            HeavyArmorBuff = AddNewBuff("HeavyArmorBuff", Addressables.LoadAssetAsync<BuffDef>("RoR2/Base/RoboBallBoss/bdEngiShield.asset").WaitForCompletion().iconSprite, CHAR_COLOR3, false, false);

            TransformBuff = AddNewBuff("TransformBuff", Addressables.LoadAssetAsync<Sprite>("RoR2/Base/Common/texDifficultyHardIcon.png").WaitForCompletion(), CHAR_COLOR2, false, false);
			SlashBuff = AddNewBuff("SlashBuff", Addressables.LoadAssetAsync<Sprite>("RoR2/Base/Common/texBuffBleedingIcon.tif").WaitForCompletion(), Color.grey, false, false);
			BleedHealBuff = AddNewBuff("BleedHealBuff", Addressables.LoadAssetAsync<Sprite>("RoR2/Base/Common/texBuffBleedingIcon.tif").WaitForCompletion(), Color.green, false, false);

            ArmorBuff2 = AddNewBuff("ArmorBuff2", Addressables.LoadAssetAsync<Sprite>("RoR2/Base/LunarGolem/texBuffLunarShellIcon.tif").WaitForCompletion(), Color.blue, true, false);

			ExplodeBuff = AddNewBuff("ExplodeBuff", Addressables.LoadAssetAsync<Sprite>("RoR2/Base/Grandparent/texBuffOverheat.tif").WaitForCompletion(), Color.blue, true, false);

        }
		/// <summary>
		/// Builds a fresh BuffDef each call, so calling it twice with one name gives two separate
		/// definitions, both kept in buffDefs.
		/// </summary>
		internal static BuffDef AddNewBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff)
		{
			BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
			buffDef.name = buffName;

			buffDef.buffColor = buffColor;
			buffDef.canStack = canStack;
			buffDef.isDebuff = isDebuff;
			// No elite is linked, so the buff acts as a plain buff.
			buffDef.eliteDef = null;
			buffDef.iconSprite = buffIcon;

			buffDefs.Add(buffDef);

			return buffDef;
		}
	}
}
