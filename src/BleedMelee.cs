using EntityStates;
using EntityStates.ImpMonster;
using RoR2;
using UnityEngine;

namespace Lemurian
{
    /// <summary>
    /// Melee primary, the switch partner of BleedDistance. One double slash: the right claw hits
    /// at 40% and the left claw at 50% of the duration, each for 1.2 × damage. A SlashBuff from
    /// the blink raises this double slash by 25% and is used up by it.
    /// </summary>
    public class BleedMelee : BaseState
    {
        public static float baseDuration = 0.8f;
        public static float damageCoefficient = 1.2f;
        // Above 1, so the Imp's bleed hook fires on every claw hit.
        public static float procCoefficient = 1.01f;
        public static float slashBuffMultiplier = 1.25f;

        private Animator modelAnimator;

        private float duration;
        private float damageMultiplier;
        private int slashesfired;

        public float stopWatch;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / base.attackSpeedStat;
            modelAnimator = GetModelAnimator();

            base.characterBody.SetAimTimer(duration);

            // The buff is read once, so both slashes of this use get the bonus.
            damageMultiplier = 1f;
            if (base.characterBody.HasBuff(Buffs.SlashBuff))
            {
                damageMultiplier = slashBuffMultiplier;
                // Removed on the authority, the side that BleedUtil grants it on.
                if (base.isAuthority)
                {
                    base.characterBody.ClearTimedBuffs(Buffs.SlashBuff);
                }
            }
            Util.PlayAttackSpeedSound(DoubleSlash.enterSoundString, base.gameObject, attackSpeedStat);
            if (this.modelAnimator)
            {
                base.PlayAnimation("Gesture, Additive", "DoubleSlash", "DoubleSlash.playbackRate", duration * 0.9f, 0f);
                base.PlayAnimation("Gesture, Override", "DoubleSlash", "DoubleSlash.playbackRate", duration * 0.9f, 0f);
            }
            slashesfired = 0;
            stopWatch = 0f;
        }

        private void HandleSlash(string muzzleName, string hitBoxGroupName)
        {
            Util.PlaySound(DoubleSlash.slashSoundString, base.gameObject);
            EffectManager.SimpleMuzzleFlash(DoubleSlash.swipeEffectPrefab, base.gameObject, muzzleName, true);
            // A new attack per slash, so a target hit by the first claw can be hit by the second.
            OverlapAttack attack = new OverlapAttack
            {
                attacker = base.gameObject,
                inflictor = base.gameObject,
                teamIndex = TeamComponent.GetObjectTeam(base.gameObject),
                damage = this.damageStat * damageCoefficient * damageMultiplier,
                procCoefficient = procCoefficient,
                isCrit = Util.CheckRoll(this.critStat, base.characterBody.master),
                damageType = new DamageTypeCombo
                {
                    damageType = DamageType.Generic,
                    damageSource = DamageSource.Primary
                },
                hitBoxGroup = FindHitBoxGroup(hitBoxGroupName)
            };
            if (attack.hitBoxGroup)
            {
                attack.Fire(null);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            stopWatch += Time.fixedDeltaTime;

            // Same thresholds as BleedDistance's spikes. If one tick passes both, both slashes
            // land in that tick.
            if (this.stopWatch >= this.duration * 0.4f && this.slashesfired == 0 && this.isAuthority)
            {
                HandleSlash("SwipeRight", "HandR");
                this.slashesfired++;
            }
            if (this.stopWatch >= this.duration * 0.5f && this.slashesfired < 2 && this.isAuthority)
            {
                HandleSlash("SwipeLeft", "HandL");
                this.slashesfired++;
            }
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
