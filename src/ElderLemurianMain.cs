/*
 * Runs the transformed elder form as a character state: on entry it grants a timed transform buff
 * and the AffixRed buff, swaps the crosshair and lays a fading fire overlay on the model. Each
 * fixed tick adds to a stopwatch. Once the stopwatch reaches the same 30 + level/5 second window
 * the buff uses, the authority moves to the Switch state. The crosshair request is held from
 * OnEnter until OnExit disposes it.
 */
using EntityStates;
using Lemurian;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using R2API;
using RoR2.Hologram;
using RoR2.Projectile;
using RoR2.UI;

namespace Lemurian
{
    public class ElderLemurianMain : GenericCharacterMain
    {
        private float stopWatch;
        private CrosshairUtils.OverrideRequest crosshairOverrideRequest;


        public override void OnEnter()
        {
            base.OnEnter();                         
            base.characterBody.AddTimedBuff(Buffs.TransformBuff, 30f + base.characterBody.level /5); //Buff which runs for 30 seconds, duration increases by 1 second for each 5 levels
            base.characterBody.AddBuff(RoR2Content.Buffs.AffixRed);

            crosshairOverrideRequest = CrosshairUtils.RequestOverrideForBody(base.characterBody, LemPrefabs.LemChprefab, CrosshairUtils.OverridePriority.Skill); //Changes Crosshair

            if(base.GetModelTransform())
            {
                TemporaryOverlayInstance temporaryOverlayInstance = TemporaryOverlayManager.AddOverlay(base.GetModelTransform().GetComponent<Animator>().gameObject);
                // The overlay lasts three seconds longer than the buff window. At level 10 the
                // buff runs 32 seconds and the overlay 35, with its alpha easing from 1 down to 0.
                temporaryOverlayInstance.duration = 33f + base.characterBody.level / 5f;
                temporaryOverlayInstance.destroyComponentOnEnd = true;
                temporaryOverlayInstance.originalMaterial = LemPrefabs.FireBuffMat;
                temporaryOverlayInstance.inspectorCharacterModel = base.GetModelTransform().GetComponent<Animator>().gameObject.GetComponent<CharacterModel>();
                temporaryOverlayInstance.alphaCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
                temporaryOverlayInstance.animateShaderAlpha = true;
            }

        }

        public override void Update()
        {
            base.Update();

        }

        public override void FixedUpdate()                                                  //Countdown for buff expiry, resets back into normal state afterwards
        {
            base.FixedUpdate();
            this.stopWatch += Time.fixedDeltaTime;
            // The threshold is recomputed from the current level every tick, so a level gained
            // mid-form lengthens it. Only the authority switches state.
            bool shouldExit = base.isAuthority && this.stopWatch >= (30f + base.characterBody.level / 5f);
            if (shouldExit)
            {
                outer.SetNextState(new Switch());
            }

        }

        public override void OnExit()
        {
            crosshairOverrideRequest.Dispose();
            base.OnExit();
        }
    }

        

    
}
