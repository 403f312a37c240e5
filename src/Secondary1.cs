/*
 * Fires a fan of five fireballs in quick succession, then holds the state until a longer duration
 * ends. Both the firing window and the total duration shrink with attack speed. FixedUpdate
 * releases each fireball once the elapsed share of the window calls for it. The projectile speed,
 * yaw spacing and muzzle flash all come from the game's Lemurian bruiser fireball state, while the
 * damage and count come from this class.
 */
using UnityEngine;
using RoR2;
using EntityStates;
using UnityEngine.AddressableAssets;
using System.Runtime.CompilerServices;
using BepInEx;
using EntityStates.LemurianMonster;
using RoR2.Projectile;

namespace Lemurian
{
    public class Secondary1 : BaseState
    {
        public static GameObject muzzleflashEffectPrefab;

        public static float projectileSpeed;

        public static string attackString;

        /// <summary>
        /// Number of fireballs per use; the firing loop and the exit check count against it, while
        /// the yaw spacing uses the bruiser state's count.
        /// </summary>
        public static int projectileCount = 5;

        public static float totalYawSpread = 4f;
        public static float baseDuration = 0.5f;
        public static float baseFireDuration = 0.25f;
        public static float damageCoefficient = 3f;
        public static float force = 10f;
        private float duration;
        private float fireDuration;
        /// <summary>
        /// Shots released so far. It is counted on every instance, while only the authority spawns
        /// projectiles.
        /// </summary>
        private int projectilesFired;
        private DamageType damageType;

        public override void OnEnter()
        {
            base.OnEnter();
            // At 1 attack speed the state ends at 0.5 seconds; at 2 attack speed it ends at 0.25.
            this.duration = Secondary1.baseDuration / this.attackSpeedStat;
            // At 1 attack speed the five shots go out over 0.25 seconds; at 2 attack speed, over
            // 0.125.
            this.fireDuration = Secondary1.baseFireDuration / this.attackSpeedStat;
            // Rolled once per use, so all five fireballs share one ignite result. It goes with each
            // shot, not onto the shared prefab.
            this.damageType = Util.CheckRoll(characterBody.GetBuffCount(Buffs.FireBuff), characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic;
            base.PlayAnimation("Gesture", "FireFireball", "FireFireball.playbackRate", this.duration, 0f);
            Util.PlaySound(EntityStates.LemurianBruiserMonster.FireMegaFireball.attackString, base.gameObject);
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            string muzzleName = "MuzzleMouth";
            // Shots that should have gone out by now: floor(age / window × 5). With a 0.25 second
            // window, at 0.12 seconds this is floor(2.4) = 2, so shots 0 to 2 are due.
            int shotsDue = Mathf.FloorToInt(base.fixedAge / this.fireDuration * projectileCount);
            // Using <= lets the first shot go out on the first tick, when shotsDue is 0. Only one
            // shot goes out per tick, so a late step is caught up on the following ticks.
            if (this.projectilesFired <= shotsDue && this.projectilesFired < projectileCount)
            {
                if (EntityStates.LemurianBruiserMonster.FireMegaFireball.muzzleflashEffectPrefab)
                {
                    EffectManager.SimpleMuzzleFlash(EntityStates.LemurianBruiserMonster.FireMegaFireball.muzzleflashEffectPrefab, base.gameObject, muzzleName, false);
                }
                if (base.isAuthority)
                {
                    this.FireBullet();
                }
                this.projectilesFired++;
            }
            // The authority waits for both the full duration and all five shots, so the state
            // never ends with shots left.
            if (base.fixedAge >= this.duration && base.isAuthority && this.projectilesFired >= projectileCount)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public void FireBullet()
        {
            Ray aimRay = base.GetAimRay();
            // Every shot flies at the bruiser state's projectile speed.
            float speedOverride = EntityStates.LemurianBruiserMonster.FireMegaFireball.projectileSpeed;
            // yawOffset spaces the shots evenly about the aim. With a count of N, shot k sits at
            // floor(k − (N−1)/2) / (N−1) of the bruiser's yaw spread, divided by 1.5. For N = 5
            // and a spread S, shot 0 gets −S/3, shot 2 gets 0 and shot 4 gets +S/3.
            float yawOffset = (float)Mathf.FloorToInt(this.projectilesFired - (EntityStates.LemurianBruiserMonster.FireMegaFireball.projectileCount - 1) / 2f) / (float)(EntityStates.LemurianBruiserMonster.FireMegaFireball.projectileCount - 1) * EntityStates.LemurianBruiserMonster.FireMegaFireball.totalYawSpread / 1.5f;
            Vector3 direction;
            RaycastHit raycastHit;
            if (Util.CharacterRaycast(base.gameObject, aimRay, out raycastHit, 1000f, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
            {
                direction = (raycastHit.point - base.GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position);
                // The heading is the aim direction turned by yawOffset, with no random spread
                // because both spread bounds are 0.
                direction = Util.ApplySpread(aimRay.direction, 0f, 0f, 1f, 1f, yawOffset, 0f);
                // Each shot deals 3 × damage with force 10, rolls its own crit, and carries the
                // damage type rolled on entry.
                ProjectileManager.instance.FireProjectile(Lemurian.SecProjectile1, base.GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position, Util.QuaternionSafeLookRotation(direction), base.gameObject, this.damageStat * Secondary1.damageCoefficient, Secondary1.force, base.RollCrit(), DamageColorIndex.Default, null, speedOverride, this.damageType);
            }
            else
            {
                // Without a hit, the same yawed aim direction is used.
                Vector3 forward = Util.ApplySpread(aimRay.direction, 0f, 0f, 1f, 1f, yawOffset, 0f);
                ProjectileManager.instance.FireProjectile(Lemurian.SecProjectile1, base.GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position, Util.QuaternionSafeLookRotation(forward), base.gameObject, this.damageStat * Secondary1.damageCoefficient, Secondary1.force, base.RollCrit(), DamageColorIndex.Default, null, speedOverride, this.damageType);
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // PrioritySkill means only interrupts of PrioritySkill level or higher can cut the fan
            // short.
            return InterruptPriority.PrioritySkill;
        }
    }
}
