using UnityEngine;

namespace Lemurian
{
    /// <summary>
    /// Utility skill, the Shadow Blink variant of BleedUtil: the same invisible dash, void spike,
    /// stun blast and buffs, but only along the ground. The aim is flattened, so aiming up or down
    /// still dashes level, e.g. an aim of (0, 0.6, 0.8) dashes along (0, 0, 1).
    /// </summary>
    public class BleedUtil2 : BleedUtil
    {
        protected override Vector3 GetBlinkVector()
        {
            Vector3 aim = base.inputBank.aimDirection;
            return new Vector3(aim.x, 0f, aim.z).normalized;
        }
    }
}
