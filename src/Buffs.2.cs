/*
 * Creates the mod's buff definitions. RegisterBuffs loads each icon synchronously and hands it to
 * AddNewBuff, which builds the BuffDef, records it in buffDefs and returns it into one of the
 * static fields. RegisterBuffs must run before those fields are read, because they stay null until
 * then.
 */
using RoR2;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Lemurian
{
    public static class Buffs
    {
        /// <summary>
        /// Channels are written as 0–255 values divided by 255f because Color takes components from
        /// 0 to 1, so 200 / 255f comes out at about 0.784.
        /// </summary>
        internal static readonly Color CHAR_COLOR2 = new Color(200 / 255f, 75 / 255f, 15 / 255f);
        internal static readonly Color CHAR_COLOR3 = new Color(149 / 255f, 16 / 255f, 241 / 255f);
        /// <summary>
        /// AddNewBuff appends every BuffDef here in creation order, so a second call to
        /// RegisterBuffs would add seven more entries.
        /// </summary>
        internal static List<BuffDef> buffDefs = new List<BuffDef>();
        internal static BuffDef FireBuff, ArmorBuff, HeavyArmorBuff, TransformBuff, SlashBuff, ArmorBuff2, ExplodeBuff;

        internal static void RegisterBuffs()
        {
            // WaitForCompletion blocks until the addressable loads, and only its icon sprite is
            // reused. None of the seven buffs is a debuff, and only FireBuff, ArmorBuff2 and
            // ExplodeBuff can stack.
            FireBuff = AddNewBuff("FireBuff", Addressables.LoadAssetAsync<BuffDef>("RoR2/Base/Common/bdOnFire.asset").WaitForCompletion().iconSprite, CHAR_COLOR2, true, false);
            ArmorBuff = AddNewBuff("ArmorBuff", Addressables.LoadAssetAsync<BuffDef>("RoR2/Base/RoboBallBoss/bdEngiShield.asset").WaitForCompletion().iconSprite, CHAR_COLOR2, false, false);
            // Uses the same icon as ArmorBuff, so only the color tells the two apart.
            HeavyArmorBuff = AddNewBuff("HeavyArmorBuff", Addressables.LoadAssetAsync<BuffDef>("RoR2/Base/RoboBallBoss/bdEngiShield.asset").WaitForCompletion().iconSprite, CHAR_COLOR3, false, false);
            TransformBuff = AddNewBuff("TransformBuff", LegacyResourcesAPI.Load<Sprite>("Textures/difficultyicons/texDifficultyHardIcon"), CHAR_COLOR2, false, false);
            SlashBuff = AddNewBuff("SlashBuff", LegacyResourcesAPI.Load<Sprite>("Textures/BuffIcons/texBuffBleedingIcon"), Color.grey, false, false);
            ArmorBuff2 = AddNewBuff("ArmorBuff2", LegacyResourcesAPI.Load<Sprite>("Textures/BuffIcons/texBuffLunarShellIcon"), Color.blue, true, false);
            ExplodeBuff = AddNewBuff("ExplodeBuff", LegacyResourcesAPI.Load<Sprite>("Textures/BuffIcons/texBuffOverheat"), Color.blue, true, false);
        }

        internal static BuffDef AddNewBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff)
        {
            BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
            buffDef.name = buffName;
            buffDef.buffColor = buffColor;
            buffDef.canStack = canStack;
            buffDef.isDebuff = isDebuff;
            buffDef.eliteDef = null;
            buffDef.iconSprite = buffIcon;
            buffDefs.Add(buffDef);
            return buffDef;
        }
    }
}
