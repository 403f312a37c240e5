/*
 * Fires one fireball from the Lemurian's mouth. Entering the state plays the fire animation and
 * sound, attaches a charge effect at the MuzzleMouth child, and rolls whether the shot ignites.
 * FixedUpdate waits out a delay scaled by attack speed; then the authority launches the projectile
 * and returns the machine to its main state. OnExit removes the charge effect.
 */
using System;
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
using EntityStates.LemurianMonster;

namespace Lemurian {
    public class Primary1 : BaseState
    {


        public static GameObject effectPrefab;
        public static float damageCoefficient = 1.75f;
        public static float force = 1f;
        public static string attackString;

        private float duration;

        public GameObject projectilePrefab;

        public bool hasfired;

        public GameObject chargeVfxInstance;
        private DamageType damageType;
        public override void OnEnter()
        {
            base.OnEnter();
            // At 1.0 attack speed the shot leaves after 0.45 s, and at 1.5 it leaves after 0.3 s.
            // The same value paces the animation below.
            this.duration = 0.45f / this.attackSpeedStat;
            
            // The roll goes with this state's shot, not onto the shared projectile prefab. A stack
            // of 30 gives a 30% ignite chance.
            this.damageType = Util.CheckRoll(base.characterBody.GetBuffCount(Buffs.FireBuff), base.characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic;

            base.AddRecoil(-0.25f, -0.25f, 0f, 0f);

            base.GetModelAnimator();
            Transform modelTransform = base.GetModelTransform();
            if (modelTransform)
            {
                ChildLocator component = modelTransform.GetComponent<ChildLocator>();
                if (component)
                {
                    Transform transform = component.FindChild("MuzzleMouth");
                    if (transform && ChargeFireball.chargeVfxPrefab)
                    {
                        // The charge effect is parented to the mouth so it follows the head while
                        // charging. OnExit destroys it however the state ends.
                        this.chargeVfxInstance = UnityEngine.Object.Instantiate<GameObject>(ChargeFireball.chargeVfxPrefab, transform.position, transform.rotation);
                        this.chargeVfxInstance.transform.parent = transform;
                    }
                }
            }
            base.PlayAnimation("Gesture", "FireFireball", "FireFireball.playbackRate", this.duration);
            Util.PlayAttackSpeedSound(FireFireball.attackString, base.gameObject, this.attackSpeedStat);
        }

        public override void OnExit()
        {
            if (this.chargeVfxInstance)
            {
                EntityState.Destroy(this.chargeVfxInstance);
            }
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            Ray aimRay = base.GetAimRay();
            // Only the authority fires and sets the next state, so the shot is spawned once rather
            // than once per peer.
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                // Damage is 1.75 times the damage stat. The 125 plus the FireBuff stack count is
                // the speed override, so 20 stacks give 145. No target is passed, and the launch
                // point is read from MuzzleMouth at the moment of firing.
                ProjectileManager.instance.FireProjectile(Lemurian.PrimProjectile, ((Component)((Component)base.GetModelTransform()).GetComponent<ChildLocator>().FindChild("MuzzleMouth")).transform.position, Util.QuaternionSafeLookRotation(aimRay.direction), base.gameObject, this.damageStat * Primary1.damageCoefficient, Primary1.force, Util.CheckRoll(this.critStat, base.characterBody.master), DamageColorIndex.Default, null, 125f+base.characterBody.GetBuffCount(Buffs.FireBuff), this.damageType);

                this.outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
