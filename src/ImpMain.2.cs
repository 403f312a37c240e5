/*
 * Main body state for the Imp, adding a key-driven swap between the two primary variants on top of
 * GenericCharacterMain's normal handling. Only the authoritative instance polls the key; it flips
 * the primary between family indices 0 and 1 by matching skill name tokens, then spawns a
 * networked blink effect 1.5 units along the aim direction.
 */
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace Lemurian
{
    public class ImpMain : GenericCharacterMain
    {
        public override void OnEnter()
        {
            base.OnEnter();
        }
        public override void Update()
        {
            base.Update();
            // Input.GetKeyDown here receives the configured string as a key name.
            if (base.isAuthority && Input.GetKeyDown(Imp.switchKey.Value))
            {
                SkillDef primary = base.characterBody.skillLocator.primary.skillDef;

                if (primary.skillNameToken == "PrimBleed1_NAME")
                {
                    base.characterBody.skillLocator.primary.SetBaseSkill(base.characterBody.skillLocator.primary.skillFamily.variants[1].skillDef);
                }

                // The primary variable was read before the first swap, so this test still sees the
                // old def and does not swap back within the same press.
                if (primary.skillNameToken == "PrimBleed2_NAME")
                {
                    base.characterBody.skillLocator.primary.SetBaseSkill(base.characterBody.skillLocator.primary.skillFamily.variants[0].skillDef);
                }
                // This spawns on every press, even when neither token matched and no swap
                // happened.
                EffectData effectData = new EffectData()
                {
                    origin = base.transform.position + 1.5f * base.GetAimRay().direction,
                    scale = 7.5f
                };
                EffectManager.SpawnEffect(EntityStates.ImpMonster.BlinkState.blinkPrefab, effectData, true);
            }  
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
        }
        public override void OnExit()
        {
            base.OnExit();
        }
    }
}
