/*
 * Fires one projectile from the mouth on entry and leaves the state after half a second. Only the
 * authority fires the shot. It starts at the model's MuzzleMouth child and points where the
 * character's direction transform faces, not along the aim ray, and its damage is the damage stat
 * times Primary1.damageCoefficient. The 0.5 s exit time does not scale with attack speed.
 */
using EntityStates;
using EntityStates.ImpMonster;
using UnityEngine;
using RoR2;
using static Lemurian.ElderLemurian;
using RoR2.Projectile;
using EntityStates.LemurianBruiserMonster;

namespace Lemurian
{
    public class ElderLemurianUtility : BaseState
    {

        public float stopWatch;
        public override void OnEnter()
        {
            base.OnEnter();
            base.characterBody.SetAimTimer(0.2f);
            base.PlayAnimation("Gesture, Override", "Flamebreath", "Flamebreath.playbackRate", 0.5f);

            Util.PlayAttackSpeedSound(ChargeMegaFireball.attackString, base.gameObject, base.attackSpeedStat);
            if (base.isAuthority)
            {
                ProjectileManager.instance.FireProjectile(ElderUtilProjectile, base.GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position, base.characterMotor.characterDirection.transform.rotation, base.gameObject, base.damageStat * Primary1.damageCoefficient, Primary1.force, Util.CheckRoll(this.critStat, base.characterBody.master));
            }
        }


        public override void OnExit()
        {
            // Crossfading to BufferEmpty clears the Flamebreath gesture from the override layer
            // before leaving.
            base.PlayCrossfade("Gesture, Override", "BufferEmpty", 0.1f);
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            stopWatch += Time.fixedDeltaTime;
            if (stopWatch >= 0.5f)
            {
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
