/*
 * Main state for the Lemurian body. On entry it may grant the transform buff and requests a
 * crosshair chosen by the equipped primary skill, and each frame it watches for the switch key
 * that moves it into the Switch state. The crosshair request is kept in a field and released in
 * OnExit, so each request is paired with its release.
 */
using EntityStates;
using Lemurian;
using RoR2;
using RoR2.Skills;
using RoR2.UI;
using UnityEngine;
using static Lemurian.Lemurian;

namespace Lemurian
{
    public class LemurianMain : GenericCharacterMain
    {
        private CrosshairUtils.OverrideRequest crosshairOverrideRequest;

        public override void OnEnter()
        {
            base.OnEnter();
            // The transform buff is granted only once a loop has been cleared since the last
            // switch. At the first switch lastSwitchLoopCount equals the current loop count, so the
            // buff is not added again until loopClearCount increases.
            if (Lemurian.lastSwitchLoopCount < Run.instance.loopClearCount)
            {
                base.characterBody.AddBuff(Buffs.TransformBuff);
            }
            SkillDef skill = base.characterBody.skillLocator.primary.skillDef;
            

            // The primary is matched by its name token: Primary3_NAME gets the laser crosshair and
            // every other primary gets the default one.
            bool lemLaserprim = skill.skillNameToken == "Primary3_NAME";
            if (lemLaserprim)
            {
                crosshairOverrideRequest = CrosshairUtils.RequestOverrideForBody(characterBody, LemPrefabs.LemLaserPrimCh, CrosshairUtils.OverridePriority.Skill);
            }
            if (!lemLaserprim)
            {
                crosshairOverrideRequest = CrosshairUtils.RequestOverrideForBody(characterBody, LemPrefabs.LemChprefab, CrosshairUtils.OverridePriority.Skill);
            }
        }

        public override void Update()
        {
            base.Update();



            // GetKeyDown is true only in the frame the key goes down, so it is read in Update.
            // Switching also needs the transform buff and the authority.
            bool elderForm = Input.GetKeyDown(switchKey.Value.MainKey) && base.characterBody.HasBuff(Buffs.TransformBuff) && base.isAuthority;
            if (elderForm)
            {
                // Recording the loop count here stops OnEnter from granting the buff again until
                // another loop is cleared.
                lastSwitchLoopCount = Run.instance.loopClearCount;
                outer.SetNextState(new Switch());
            }
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
        }
        public override void OnExit()
        {
            crosshairOverrideRequest.Dispose();
            base.OnExit();
        }
    }
}
