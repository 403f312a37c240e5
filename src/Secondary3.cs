/*
 * Runs an aimed, charge-and-release lob for the Lemurian. OnEnter sets the inherited throw values,
 * borrows arc and endpoint visuals from a stun-drone aim state, rolls whether the shot ignites,
 * and attaches a charge effect at the mouth. FixedUpdate waits for the key to be released after
 * the minimum duration, or for sprinting, then refreshes the trajectory and returns to the main
 * state. The ignite roll reaches the throw through ModifyProjectile, and OnExit removes the charge
 * effect.
 */
using System;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using On;
using MonoMod;
using R2API;
using EntityStates;
using EntityStates.LemurianMonster;
using BepInEx;
using UnityEngine.Networking;
using MonoMod.Cil;
using EntityStates.Commando;
using EntityStates.Quail;
using EntityStates.ClayBruiser.Weapon;
using RoR2.Projectile;
using EntityStates.Toolbot;
using EntityStates.VagrantMonster;
using UnityEngine.AI;
using RoR2.CharacterAI;

namespace Lemurian
{
    public class Secondary3 : AimThrowableBase 
    {
        public GameObject chargeVfxInstance;
        /// <summary>
        /// Created only so its visualizer prefabs can be read; it is never run as a state.
        /// </summary>
        private AimStunDrone stunDroneAim;
        /// <summary>
        /// Rolled once per entry. CheckRoll treats the FireBuff stack count as a percent chance, so
        /// 10 stacks give about a 10% chance of IgniteOnHit; otherwise the value stays zero.
        /// </summary>
        private DamageTypeCombo damageType;
        public override void OnEnter()
        {
            if(stunDroneAim == null)
            {
                stunDroneAim = new AimStunDrone();
            }

            this.maxDistance = 75f;
            this.rayRadius = 2f;
            // All of these are set before base.OnEnter, which runs last in this method, so the
            // base state sees them from the start.
            this.arcVisualizerPrefab = this.stunDroneAim.arcVisualizerPrefab;
            this.projectilePrefab = Lemurian.SecProjectile3;
            this.endpointVisualizerPrefab = this.stunDroneAim.endpointVisualizerPrefab;
            this.endpointVisualizerRadiusScale = 1f;
            this.setFuse = false;
            this.damageCoefficient = 5f;
            this.baseMinimumDuration = 0.1f;
            this.projectileBaseSpeed = 85f;

            //damageType, handed to the throw in ModifyProjectile rather than set on the shared prefab
            this.damageType = RoR2.Util.CheckRoll(base.characterBody.GetBuffCount(Buffs.FireBuff), base.characterBody.master) ? DamageType.IgniteOnHit : 0;

            //SECONDARY VFX
            Transform modelTransform = base.GetModelTransform();
            if (modelTransform)
            {
                ChildLocator childLocator = modelTransform.GetComponent<ChildLocator>();
                if (childLocator)
                {
                    Transform muzzle = childLocator.FindChild("MuzzleMouth");
                    if (muzzle && LemPrefabs.LemFireCharge)
                    {
                        this.chargeVfxInstance = UnityEngine.Object.Instantiate<GameObject>(LemPrefabs.LemExploCharge, muzzle.position, muzzle.rotation);
                        // Parenting keeps the effect on the mouth as the model animates; OnExit
                        // destroys it.
                        this.chargeVfxInstance.transform.parent = muzzle;
                        this.chargeVfxInstance.transform.localScale *= 0.3f;
                    }
                }
            }
            //SECONDARY VFX
            base.PlayAnimation("Gesture", Animator.StringToHash("ChargeFireball"), Animator.StringToHash("ChargeFireball.playbackRate"), 2f);
            base.OnEnter();
        }

        public override void FixedUpdate()
        {
            base.characterBody.SetAimTimer(0.15f);
            // The override never calls base.FixedUpdate, so the age is advanced here, one physics
            // step per tick.
            this.fixedAge += Time.fixedDeltaTime;
            bool performCast = false;
            if (base.isAuthority && !this.KeyIsDown() && fixedAge >= this.minimumDuration)
            {
                performCast = true;
            }

            // Sprinting forces the release, with no authority or minimum-duration check.
            if (base.characterBody && base.characterBody.isSprinting)
            {
                performCast = true;
            }

            if (performCast)
            {
                // Refreshes the aim once more so the throw uses the latest trajectory.
                this.UpdateTrajectoryInfo(out this.currentTrajectoryInfo);
                Util.PlaySound(EntityStates.Commando.DodgeState.dodgeSoundString, this.gameObject);

                string muzzleName = "MuzzleMouth";
                if (EntityStates.LemurianMonster.FireFireball.effectPrefab)
                {
                    EffectManager.SimpleMuzzleFlash(EntityStates.LemurianMonster.FireFireball.effectPrefab, base.gameObject, muzzleName, transmit: false);
                }

                this.outer.SetNextStateToMain();
            }
        }

        protected override void ModifyProjectile(ref FireProjectileInfo fireProjectileInfo)
        {
            fireProjectileInfo.damageTypeOverride = this.damageType;
        }

        public override void OnExit()
        {
            if (this.chargeVfxInstance)
            {
                Destroy(this.chargeVfxInstance);
            }

            // This plays before base.OnExit, so the firing gesture starts as the state ends.
            base.PlayAnimation("Gesture", "FireFireball", "FireFireball.playbackRate", 0.2f);
            base.OnExit();
        }
    }
}
