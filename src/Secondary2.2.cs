/*
 * Fires a rapid stream of fireballs, more of them the more FireBuff stacks the body has. OnEnter
 * fixes the shot count and the spacing between shots across a fixed 0.5 s, and rolls ignite into
 * the shared projectile prefab. FixedUpdate releases a shot each time a stopwatch passes the
 * spacing, with sound, muzzle flash, recoil and spread bloom. On the authority it returns to main
 * once the count is reached.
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
using EntityStates.Commando.CommandoWeapon;
using EntityStates.Commando;

namespace Lemurian {
    public class Secondary2 : BaseState
    {
        private int totalBulletsFired;

        public static float damageCoefficient = 2f;
        public static int baseBulletCount = 5;
        private int bulletCount;

        public float stopwatchBetweenShots;

        private Animator modelAnimator;

        private Transform modelTransform;


        private float duration;

        private float durationBetweenShots;

        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = 0.5f;
            this.modelAnimator = base.GetModelAnimator();
            // The count grows by one per 15 stacks from 5: 30 stacks give 7 and 75 give 10, and
            // beyond 75 it stays at 10.
            if (this.characterBody.GetBuffCount(Buffs.FireBuff) <= 75)
            {
                this.bulletCount = Mathf.FloorToInt(Secondary2.baseBulletCount + base.characterBody.GetBuffCount(Buffs.FireBuff) / 15f);
            }
            else
            {
                this.bulletCount = 10;
            }
            // The window is not scaled by attack speed, so 10 shots come 0.05 s apart and 5 shots
            // 0.1 s apart. The first shot waits one spacing, since the stopwatch starts at zero.
            this.durationBetweenShots = this.duration / bulletCount;
            // The ignite roll is written onto the shared SecProjectile2 prefab, so one roll covers
            // the whole stream.
            Lemurian.SecProjectile2.GetComponent<ProjectileDamage>().damageType = Util.CheckRoll(base.characterBody.GetBuffCount(Buffs.FireBuff), base.characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic;
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            this.stopwatchBetweenShots += Time.fixedDeltaTime;
            if (this.stopwatchBetweenShots >= this.durationBetweenShots && this.totalBulletsFired < this.bulletCount)
            {
                // Subtracting the spacing keeps any overshoot, and at most one shot goes out per
                // tick.
                this.stopwatchBetweenShots -= this.durationBetweenShots;
                base.PlayAnimation("Gesture", "FireFireball", "FireFireball.playbackRate", this.duration / this.bulletCount);
                Util.PlaySound(DodgeState.dodgeSoundString, base.gameObject);
                Ray aimRay = base.GetAimRay();
                string muzzleName = "MuzzleMouth";
                if (this.modelAnimator && FireBarrage.effectPrefab)
                {
                    EffectManager.SimpleMuzzleFlash(EntityStates.LemurianMonster.FireFireball.effectPrefab, base.gameObject, muzzleName, true);
                }
                base.AddRecoil(-0.3f, -0.3f, -0.1f, 0.1f);
                if (base.isAuthority)
                {
                    // Each shot deals 2 times the damage stat with force 10 and a speed override
                    // of 200. It is aimed straight along the current aim ray with no spread.
                    ProjectileManager.instance.FireProjectile(Lemurian.SecProjectile2, ((Component)((Component)base.GetModelTransform()).GetComponent<ChildLocator>().FindChild("MuzzleMouth")).transform.position, Util.QuaternionSafeLookRotation(aimRay.direction), base.gameObject, this.damageStat * Secondary2.damageCoefficient, 10f, Util.CheckRoll(this.critStat, base.characterBody.master), DamageColorIndex.Default, null, 200);
                }

                base.characterBody.AddSpreadBloom(FireBarrage.spreadBloomValue);
                totalBulletsFired++;
            }
            
            // Equality is enough because the count only rises, one at a time, up to bulletCount.
            if (this.totalBulletsFired == this.bulletCount && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Stun priority means only stuns or stronger interrupts can break off the stream.
            return InterruptPriority.Stun;
        }
    }
}
