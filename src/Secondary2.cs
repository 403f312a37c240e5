/*
 * Fires a burst of five fast fireballs spaced evenly over half a second, then returns to the main
 * state. The burst length is fixed and does not scale with attack speed. FixedUpdate paces the
 * shots with a stopwatch and, on the authority, calls FireBullet. FireBullet aims each projectile
 * from the mouth toward whatever the crosshair is on.
 */
using EntityStates;
using EntityStates.Commando.CommandoWeapon;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Lemurian
{
    public class Secondary2 : BaseState
    {
        private int totalBulletsFired;
        public float stopwatchBetweenShots;
        private Animator modelAnimator;
        private float duration;
        private float durationBetweenShots;
        /// <summary>
        /// Shots per burst; it sets both the spacing and the end condition.
        /// </summary>
        private int bulletCount = 5;
        public static float damageCoefficient = 2f;
        /// <summary>
        /// Rolled once in OnEnter from the FireBuff stacks, so all five shots carry the same damage
        /// type.
        /// </summary>
        private DamageType damageType;

        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = 0.5f;
            this.modelAnimator = base.GetModelAnimator();
            // The animation runs for 0.65 seconds, 0.15 longer than the burst.
            base.PlayAnimation("Gesture", "FireFireball", "FireFireball.playbackRate", this.duration + 0.15f, 0f);
            // 0.5 / 5 = 0.1 seconds between shots; the first goes out once 0.1 seconds have passed
            // and the fifth near 0.5.
            this.durationBetweenShots = this.duration / bulletCount;
            // One ignite roll, so all five shots carry the same damage type. It goes with each
            // shot, not onto the shared prefab.
            this.damageType = Util.CheckRoll(characterBody.GetBuffCount(Buffs.FireBuff), characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            this.stopwatchBetweenShots += Time.fixedDeltaTime;
            if (this.stopwatchBetweenShots >= this.durationBetweenShots && this.totalBulletsFired < bulletCount)
            {
                // Subtracting rather than zeroing keeps leftover time, so overshooting steps do
                // not stretch the burst.
                this.stopwatchBetweenShots -= this.durationBetweenShots;
                Util.PlaySound(EntityStates.Commando.DodgeState.dodgeSoundString, base.gameObject);
                string muzzleName = "MuzzleMouth";
                if (this.modelAnimator && FireBarrage.effectPrefab)
                {
                    EffectManager.SimpleMuzzleFlash(EntityStates.LemurianMonster.FireFireball.effectPrefab, base.gameObject, muzzleName, true);
                }
                base.AddRecoil(-0.25f, -0.25f, -0.1f, 0.1f);
                // Only the authority spawns projectiles, while sound, flash, recoil and bloom run
                // on each instance.
                if (base.isAuthority)
                {
                    this.FireBullet();
                }
                // Each shot widens the crosshair bloom by the Commando barrage's bloom value.
                base.characterBody.AddSpreadBloom(FireBarrage.spreadBloomValue);
                this.totalBulletsFired++;
            }
            // The authority ends the state on the tick the fifth shot is counted.
            if (this.totalBulletsFired == bulletCount && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
            return;
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public void FireBullet()
        {
            Ray aimRay = base.GetAimRay();

            Util.PlayAttackSpeedSound(EntityStates.LemurianMonster.FireFireball.attackString, base.gameObject, this.attackSpeedStat);

            Vector3 direction;
            RaycastHit raycastHit;
            // A ray of up to 1000 units against world and precise body layers finds what the
            // crosshair is on.
            if (Util.CharacterRaycast(base.gameObject, aimRay, out raycastHit, 1000f, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
            {
                // Aiming from the muzzle to the hit point makes each shot meet the crosshair
                // target even though the mouth sits off the aim ray.
                direction = (raycastHit.point - base.GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position);

                // Each shot deals 2 × damage with force 10 at speed 200 and rolls its own crit.
                ProjectileManager.instance.FireProjectile(Lemurian.SecProjectile2, base.GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position, Util.QuaternionSafeLookRotation(direction), base.gameObject, this.damageStat * damageCoefficient, 10f, base.RollCrit(), DamageColorIndex.Default, null, 200f, this.damageType);
            }
            else
            {
                // With nothing within 1000 units, the shot follows the plain aim direction.
                ProjectileManager.instance.FireProjectile(Lemurian.SecProjectile2, base.GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position, Util.QuaternionSafeLookRotation(aimRay.direction), base.gameObject, this.damageStat * damageCoefficient, 10f, base.RollCrit(), DamageColorIndex.Default, null, 200f, this.damageType);
            }

        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Death priority means only a Death-level interrupt can cancel the burst once it
            // starts.
            return InterruptPriority.Death;
        }
    }
}
