/*
 * Runs a single charged fireball shot. Entering sets a short charge time scaled by attack speed,
 * rolls the ignite chance once, and attaches a charge effect to the mouth muzzle. FixedUpdate
 * waits on the authority until that time has passed. It then calls FireBullet to launch one
 * PrimProjectile and hands control back to the main state. The charge effect lasts only as long as
 * the state, because OnExit destroys it and plays the release animation.
 */
using System;
using RoR2;
using UnityEngine;
using EntityStates;
using RoR2.Projectile;
using UnityEngine.AddressableAssets;

namespace Lemurian
{
    public class Primary1 : BaseState
    {
        public static GameObject effectPrefab;
        public static string attackString;
        /// <summary>
        /// Multiplies the body's damage stat for the single projectile, so a damage stat of 20
        /// gives a 35 damage shot.
        /// </summary>
        public static float damageCoefficient = 1.75f;
        public static float force = 1f;

        private float duration;
        public GameObject projectilePrefab;
        public bool hasfired;
        public GameObject chargeVfxInstance;
        /// <summary>
        /// Built once in OnEnter and passed to FireProjectile, so the one shot carries that entry's
        /// roll.
        /// </summary>
        private DamageTypeCombo damageType;

        public override void OnEnter()
        {
            base.OnEnter();
            // The charge time shrinks with attack speed: at 1.5 attack speed it is 0.45 / 1.5 =
            // 0.3 seconds.
            this.duration = 0.45f / this.attackSpeedStat;
            // The FireBuff stack count is the percent chance to ignite, rolled through the master:
            // 10 stacks give a 10% chance, and with no stacks the chance is zero and the shot
            // stays Generic.
            DamageType rolledDamageType = Util.CheckRoll(characterBody.GetBuffCount(Buffs.FireBuff), characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic;
            // The roll goes with this state's shot, not onto the shared PrimProjectile prefab.
            this.damageType = new DamageTypeCombo
            {
                damageType = rolledDamageType,
                damageSource = DamageSource.Primary
            };

            this.AddRecoil(-0.25f, -0.25f, 0f, 0f);
            Animator modelAnimator = base.GetModelAnimator();
            Transform modelTransform = base.GetModelTransform();
            if (modelTransform)
            {
                ChildLocator childLocator = modelTransform.GetComponent<ChildLocator>();
                if (childLocator)
                {
                    Transform muzzleTransform = childLocator.FindChild("MuzzleMouth");
                    if (muzzleTransform)
                    {
                        // The charge effect is optional: without the prefab the state still
                        // charges and fires, only with no visual.
                        if (LemPrefabs.LemFireCharge)
                        {
                            this.chargeVfxInstance = UnityEngine.Object.Instantiate<GameObject>(LemPrefabs.LemFireCharge, muzzleTransform.position, muzzleTransform.rotation);
                            // Parenting to the muzzle keeps the effect on the mouth while the
                            // model moves during the charge.
                            this.chargeVfxInstance.transform.parent = muzzleTransform;
                        }
                    }
                }
            }

            base.PlayAnimation("Gesture", Animator.StringToHash("ChargeFireball"), Animator.StringToHash("ChargeFireball.playbackRate"), this.duration);
            Util.PlayAttackSpeedSound(EntityStates.LemurianMonster.ChargeFireball.attackString, base.gameObject, this.attackSpeedStat);
        }

        public override void OnExit()
        {
            if (chargeVfxInstance)
            {
                // Destroying here covers both the normal exit after firing and an interrupt before
                // the shot.
                EntityState.Destroy(chargeVfxInstance);
            }

            base.PlayAnimation("Gesture", "FireFireball", "FireFireball.playbackRate", this.duration, 0f);

            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Only the authority fires and changes state; other instances just play the charge
            // visuals.
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.FireBullet();
                this.outer.SetNextStateToMain();
            }
        }
        public void FireBullet()
        {
            Ray aimRay = base.GetAimRay();
            Util.PlayAttackSpeedSound(EntityStates.LemurianMonster.FireFireball.attackString, base.gameObject, this.attackSpeedStat);

            RaycastHit raycastHit;
            Vector3 direction;

            // A ray of up to 1000 units against world and precise body layers finds what the
            // crosshair is on.
            if (Util.CharacterRaycast(base.gameObject, aimRay, out raycastHit, 1000f, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
            {
                // Aiming from the muzzle to the hit point makes the projectile meet the crosshair
                // target even though the mouth sits off the aim ray.
                direction = (raycastHit.point - base.GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position);

                // The speed override grows by one per FireBuff stack: 125 with none, 135 with 10
                // stacks.
                ProjectileManager.instance.FireProjectile(Lemurian.PrimProjectile, base.GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position, Util.QuaternionSafeLookRotation(direction), base.gameObject, this.damageStat * damageCoefficient, force, base.RollCrit(), DamageColorIndex.Default, null, 125f + characterBody.GetBuffCount(Buffs.FireBuff), this.damageType);
                this.outer.SetNextStateToMain();
            }
            else
            {
                // With nothing within 1000 units, the projectile follows the plain aim direction
                // from the muzzle.
                ProjectileManager.instance.FireProjectile(Lemurian.PrimProjectile, base.GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position, Util.QuaternionSafeLookRotation(aimRay.direction), base.gameObject, this.damageStat * damageCoefficient, force, base.RollCrit(), DamageColorIndex.Default, null, 125f + characterBody.GetBuffCount(Buffs.FireBuff), this.damageType);
                this.outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Skill priority lets any interrupt of Skill level or higher cancel the charge before
            // the shot.
            return InterruptPriority.Skill;
        }
    }
}
