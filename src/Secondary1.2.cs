/*
 * Fires a fan of fireballs in a quick burst from the mouth. OnEnter scales the burst window and
 * the total duration by attack speed, rolls ignite into the shared projectile prefab, and plays
 * the animation and sound. FixedUpdate releases at most one fireball per tick, keyed to how far
 * through the burst window the state is. It returns to main once projectileCount fireballs are out
 * and the full duration has passed. Spread and speed come from FireMegaFireball's static values,
 * while damage and force come from this class.
 */
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.AddressableAssets;
using EntityStates;
using BepInEx;
using BepInEx.Configuration;
using KinematicCharacterController;
using System.Security;
using System.Security.Permissions;
using UnityEngine.Networking;
using RoR2.Networking;
using MonoMod.Cil;
using RoR2.CharacterAI;
using EntityStates.LemurianBruiserMonster;

namespace Lemurian {
    public class Secondary1 : BaseState
    {
        public static GameObject muzzleflashEffectPrefab;

        public static float projectileSpeed;

        public static int projectileCount = 5;

        public static float totalYawSpread = 4f;

        public static float baseDuration = 0.5f;

        public static float baseFireDuration = 0.25f;

        public static float damageCoefficient = 3f;

        public static float force = 10f;

        public static string attackString;

        private float duration;

        private float fireDuration;

        private int projectilesFired;

        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = Secondary1.baseDuration / this.attackSpeedStat;
            // At 1.0 attack speed the fireballs go out within 0.25 s and the state lasts 0.5 s. At
            // 2.0 those become 0.125 s and 0.25 s.
            this.fireDuration = Secondary1.baseFireDuration / this.attackSpeedStat;
            // The ignite roll is written into the shared SecProjectile1 prefab's ProjectileDamage.
            // One roll therefore covers the whole burst and stays on the prefab for any later
            // spawn from it.
            Lemurian.SecProjectile1.GetComponent<ProjectileDamage>().damageType = Util.CheckRoll(base.characterBody.GetBuffCount(Buffs.FireBuff), base.characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic;

             base.PlayAnimation("Gesture", "FireFireball", "FireFireball.playbackRate", this.duration);
            Util.PlaySound(FireMegaFireball.attackString, base.gameObject);
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            string muzzleName = "MuzzleMouth";
            // num counts the fireballs due by now. At 1.0 attack speed, a fixedAge of 0.1 s gives
            // floor(0.1 / 0.25 × 5) = 2. The first fireball goes out on the first tick, since num
            // starts at 0 and the check allows equality.
            int num = Mathf.FloorToInt(base.fixedAge / this.fireDuration * (float)Secondary1.projectileCount);
            // One fireball at most per tick, so if several become due at once the rest follow on
            // later ticks.
            if (this.projectilesFired <= num && this.projectilesFired < Secondary1.projectileCount)
            {
                if (FireMegaFireball.muzzleflashEffectPrefab)
                {
                    EffectManager.SimpleMuzzleFlash(FireMegaFireball.muzzleflashEffectPrefab, base.gameObject, muzzleName, false);
                }
                Ray aimRay = base.GetAimRay();
                float speedOverride = FireMegaFireball.projectileSpeed;
                // Spreads the fan by yaw from the shot index, centred on the aim. For a count of
                // 5, indexes 0 to 4 give −2 to 2 over 4, i.e. −0.5 to 0.5, times the spread
                // divided by 1.5.
                float yawOffset = (float)Mathf.FloorToInt((float)this.projectilesFired - (float)(FireMegaFireball.projectileCount - 1) / 2f) / (float)(FireMegaFireball.projectileCount - 1) * FireMegaFireball.totalYawSpread/1.5f;
                Vector3 forward = Util.ApplySpread(aimRay.direction, 0f, 0f, 1f, 1f, yawOffset, 0f);
                if (base.isAuthority)
                {
                    ProjectileManager.instance.FireProjectile(Lemurian.SecProjectile1,
            ((Component)((Component)base.GetModelTransform()).GetComponent<ChildLocator>().FindChild("MuzzleMouth")).transform.position, Util.QuaternionSafeLookRotation(forward), base.gameObject, this.damageStat * Secondary1.damageCoefficient, Secondary1.force, Util.CheckRoll(this.critStat, base.characterBody.master), DamageColorIndex.Default, null, speedOverride);
                }
                // Counted on every peer so the burst pacing and muzzle flashes match everywhere,
                // though only the authority spawns projectiles.
                this.projectilesFired++;
            }
            // Both the duration and the full count are required, so the state cannot end before
            // the last fireball has gone.
            if (base.fixedAge >= this.duration && base.isAuthority && this.projectilesFired >= Secondary1.projectileCount)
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
