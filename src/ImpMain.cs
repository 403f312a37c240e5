/*
 * Main body state for the Imp. On top of GenericCharacterMain it takes a crosshair override while
 * active and swaps the primary on a key press. The override request is made in OnEnter and
 * disposed in OnExit, so the two must stay paired. Only the authoritative instance polls the key
 * and swaps between primary family indices 0 and 1.
 */
using EntityStates;
using RoR2.UI;
using UnityEngine;
using Decalicious;
using RoR2;
using RoR2.Skills;
using HG;
using KinematicCharacterController;
using R2API;
using R2API.Utils;
using EntityStates.ImpMonster;

namespace Lemurian
{
    public class ImpMain : GenericCharacterMain
    {
        private CrosshairUtils.OverrideRequest crosshairOverrideRequest;

        public override void OnEnter()
        {
            base.OnEnter();
            // The request is held in a field so OnExit can release it; Skill priority decides
            // which override wins over other requests for the same body.
            crosshairOverrideRequest = CrosshairUtils.RequestOverrideForBody(base.characterBody, LemPrefabs.ImpChPrefab, CrosshairUtils.OverridePriority.Skill);
        }

        public override void Update()
        {
            base.Update();
            // Only the MainKey of the configured shortcut is polled, and only on the authority.
            if (base.isAuthority && Input.GetKeyDown(Imp.switchKey.Value.MainKey))
            {
                SkillDef CurrentSkill = base.characterBody.skillLocator.primary.skillDef;
                if (CurrentSkill.skillNameToken == "PrimBleed1_NAME")
                {
                    base.characterBody.skillLocator.primary.SetBaseSkill(base.characterBody.skillLocator.primary.skillFamily.variants[1].skillDef);
                }
                // CurrentSkill is the def read before the swap. For example, with Void Spikes
                // equipped the first test moves to variants[1], and this test still compares the
                // old PrimBleed1_NAME def, so it does not swap back.
                if (CurrentSkill.skillNameToken == "PrimBleed2_NAME")
                {
                    base.characterBody.skillLocator.primary.SetBaseSkill(base.characterBody.skillLocator.primary.skillFamily.variants[0].skillDef);
                }
                // Spawned on every press, swap or not, with transmit true so other clients see it
                // as well.
                EffectManager.SpawnEffect(BlinkState.blinkPrefab, new EffectData
                {
                    origin = base.transform.position + 1.5f * base.GetAimRay().direction,
                    scale = 7.5f
                }, true);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
        }

        public override void OnExit()
        {
            // Released before base.OnExit so the crosshair override does not outlive this state.
            crosshairOverrideRequest.Dispose();
            base.OnExit();
        }
    }
}
