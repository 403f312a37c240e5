/*
 * Runs a held secondary attack as a character entity state: OnEnter starts a charge effect sized
 * to an attack-speed-scaled duration, and FixedUpdate watches the secondary button each tick.
 * Releasing it launches a burst of spread void spikes, one per tick, until projectileCount is
 * reached; holding it until a charge threshold passes fires a stack of bullet attacks from the
 * model's "Neck" child instead. Either path returns the machine to its main state, and OnExit
 * removes the charge effect. The spike count, stopwatch and charge effect live in fields shared
 * across these methods.
 */
using EntityStates;
using UnityEngine;
using RoR2;
using UnityEngine.Networking;
using RoR2.Projectile;
using System;
using UnityEngine.AddressableAssets;
using UnityEngine.Playables;
using UnityEngine.PlayerLoop;
using UnityEngine.SocialPlatforms;
using RoR2.UI;

namespace Lemurian
{
    public class BleedSec : BaseState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            // Charge time shrinks with attack speed: 2 / 1 gives 2s, 2 / 2 gives 1s. The same
            // value drives the particle scaler and the aim timer below.
            duration = 2f / this.attackSpeedStat;
            modelAnimator = GetModelAnimator();
            modelTransform = GetModelTransform();
            projectileCount = 5;
            Transform centerTransform = GetModelTransform().GetComponent<ChildLocator>().FindChild("Center");
            if (centerTransform)
            {
                // The charge effect is parented to the "Center" child so it follows the model, and
                // only exists if that child is found.
                this.chargeInstance = UnityEngine.Object.Instantiate<GameObject>(EntityStates.LemurianBruiserMonster.ChargeMegaFireball.chargeEffectPrefab, centerTransform.position, centerTransform.rotation);
                this.chargeInstance.transform.parent = centerTransform;
                ScaleParticleSystemDuration durationScaler = this.chargeInstance.GetComponent<ScaleParticleSystemDuration>();
                if (durationScaler)
                {
                    // Stretches or squeezes the particle lifetime so the visual charge lasts
                    // exactly as long as the charge time.
                    durationScaler.newDuration = duration;
                }
            }
            Util.PlaySound(EntityStates.ImpBossMonster.FireVoidspikes.enterSoundString, gameObject);
            // Reset here because the spike loop in FixedUpdate counts up from this value to
            // projectileCount.
            projectilesfired = 0;
            if (base.characterBody)
            {
                // Keeps the body facing the aim direction for the whole charge.
                base.characterBody.SetAimTimer(this.duration);
            }
        }

        public override void OnExit()
        {
            // Removed on exit so the charge visual, parented to the model, does not outlive the
            // state.
            if (this.chargeInstance)
            {
                EntityState.Destroy(this.chargeInstance);
            }
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Seconds the button must be held before the laser fires. Above 4 attack speed it is
            // held at 0.5s, so at 5 attack speed duration is 0.4s but the threshold is still 0.5s;
            // at exactly 4 both are 0.5s.
            float chargeThreshold;
            if (attackSpeedStat > 4)
            {
                chargeThreshold = 0.5f;
            }
            else
            {
                chargeThreshold = duration;
            }
            stopwatch += Time.fixedDeltaTime;
            Ray aimRay = GetAimRay();
            // Release branch: it runs on every tick the button is up, so one spike is fired per
            // fixed tick and five spikes take five consecutive ticks.
            if (!base.inputBank.skill2.down && this.isAuthority)
            {
                if (modelAnimator && projectilesfired < projectileCount)
                {
                    // Playback time is baseDuration divided by attack speed, 0.2 / 2 = 0.1s at 2
                    // attack speed.
                    base.PlayAnimation("Gesture, Override", "DoubleSlash", "DoubleSlash.playbackRate", baseDuration / this.attackSpeedStat, 0f);
                    EffectManager.SimpleMuzzleFlash(EntityStates.ImpBossMonster.FireVoidspikes.swipeEffectPrefab, gameObject, "FireVoidspikesL", true);
                    Util.PlaySound(EntityStates.ImpBossMonster.FireVoidspikes.attackSoundString, gameObject);
                    // Zero bonus pitch and yaw and a speed of 175 are passed for each spike;
                    // spread is added inside FireSpike.
                    FireSpike(GetAimRay(), 0f, 0f, 175f);
                    projectilesfired++;
                }
                // Checked after the increment so the state leaves on the same tick that fires the
                // last spike.
                if (projectilesfired >= projectileCount && this.isAuthority)
                {
                    outer.SetNextStateToMain();
                }
            }
            else if (this.isAuthority && base.inputBank.skill2.down && stopwatch >= chargeThreshold)
            {
                Util.PlaySound(EntityStates.GolemMonster.FireLaser.attackSoundString, gameObject);
                FireLaser(aimRay.direction);
                outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// Fires five single-bullet attacks along the same ray from the "Neck" child, each stopped
        /// only by world geometry with no distance falloff. Each deals laserDamageCoefficient times
        /// damage, 0.5 each for 2.5 times damage in total, and rolls its own crit separately.
        /// </summary>
        private void FireLaser(Vector3 direction)
        {
            Vector3 position = GetModelTransform().GetComponent<ChildLocator>().FindChild("Neck").transform.position;

            BulletAttack bulletAttack = new BulletAttack
            {
                owner = base.gameObject,
                weapon = base.gameObject,
                origin = position,
                aimVector = direction,
                bulletCount = 1U,
                falloffModel = BulletAttack.FalloffModel.None,
                stopperMask = LayerIndex.world.mask,
                procCoefficient = 1.01f,
                damage = laserDamageCoefficient * this.damageStat,
                force = 1000f,
                tracerEffectPrefab = LemPrefabs.ImpSecLaser,
                hitEffectPrefab = EntityStates.GolemMonster.FireLaser.hitEffectPrefab,
                isCrit = Util.CheckRoll(this.critStat, base.characterBody.master),
                radius = 1f,
                smartCollision = true,
                damageType = DamageType.Generic
            };
            // Only the first two bullets carry the tracer prefab, so the visible beam comes from
            // these while all five deal damage and spawn hit effects.
            bulletAttack.Fire();

            BulletAttack bulletAttack2 = new BulletAttack
            {
                owner = base.gameObject,
                weapon = base.gameObject,
                origin = position,
                aimVector = direction,
                bulletCount = 1U,
                falloffModel = BulletAttack.FalloffModel.None,
                stopperMask = LayerIndex.world.mask,
                procCoefficient = 1.01f,
                damage = laserDamageCoefficient * this.damageStat,
                force = 1000f,
                tracerEffectPrefab = LemPrefabs.ImpSecLaser,
                hitEffectPrefab = EntityStates.GolemMonster.FireLaser.hitEffectPrefab,
                isCrit = Util.CheckRoll(this.critStat, base.characterBody.master),
                radius = 1f,
                smartCollision = true,
                damageType = DamageType.Generic
            };
            bulletAttack2.Fire();

            BulletAttack bulletAttack3 = new BulletAttack
            {
                owner = base.gameObject,
                weapon = base.gameObject,
                origin = position,
                aimVector = direction,
                bulletCount = 1U,
                falloffModel = BulletAttack.FalloffModel.None,
                stopperMask = LayerIndex.world.mask,
                procCoefficient = 1.01f,
                damage = laserDamageCoefficient * this.damageStat,
                force = 1000f,
                hitEffectPrefab = EntityStates.GolemMonster.FireLaser.hitEffectPrefab,
                isCrit = Util.CheckRoll(this.critStat, base.characterBody.master),
                radius = 1f,
                smartCollision = true,
                damageType = DamageType.Generic
            };
            bulletAttack3.Fire();

            BulletAttack bulletAttack4 = new BulletAttack
            {
                owner = base.gameObject,
                weapon = base.gameObject,
                origin = position,
                aimVector = direction,
                bulletCount = 1U,
                falloffModel = BulletAttack.FalloffModel.None,
                stopperMask = LayerIndex.world.mask,
                procCoefficient = 1.01f,
                damage = laserDamageCoefficient * this.damageStat,
                force = 1000f,
                hitEffectPrefab = EntityStates.GolemMonster.FireLaser.hitEffectPrefab,
                isCrit = Util.CheckRoll(this.critStat, base.characterBody.master),
                radius = 1f,
                smartCollision = true,
                damageType = DamageType.Generic
            };
            bulletAttack4.Fire();
            BulletAttack bulletAttack5 = new BulletAttack
            {
                owner = base.gameObject,
                weapon = base.gameObject,
                origin = position,
                aimVector = direction,
                bulletCount = 1U,
                falloffModel = BulletAttack.FalloffModel.None,
                stopperMask = LayerIndex.world.mask,
                procCoefficient = 1.01f,
                damage = laserDamageCoefficient * this.damageStat,
                force = 1000f,
                hitEffectPrefab = EntityStates.GolemMonster.FireLaser.hitEffectPrefab,
                isCrit = Util.CheckRoll(this.critStat, base.characterBody.master),
                radius = 1f,
                smartCollision = true,
                damageType = DamageType.Generic
            };
            bulletAttack5.Fire();

        }

        private void FireSpike(Ray aimRay, float bonusPitch, float bonusYaw, float speed)
        {
            // Adds up to 5 degrees of random spread around the aim direction, so a five-spike
            // burst fans out slightly rather than stacking on one line.
            Vector3 spreadDirection = Util.ApplySpread(aimRay.direction, 0f, 5f, 1f, 1f, 0f, 0f);
            // Each spike deals damageCoefficient times damage, 0.75 by default, with its own crit
            // roll and no force.
            ProjectileManager.instance.FireProjectile(Imp.VoidSpike, aimRay.origin, Util.QuaternionSafeLookRotation(spreadDirection), base.gameObject, this.damageStat * damageCoefficient, 0f, Util.CheckRoll(this.critStat, base.characterBody.master), DamageColorIndex.Default, null, speed, null);
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Only interrupts at PrioritySkill or higher can cut the charge or burst short.
            return InterruptPriority.PrioritySkill;
        }
        /// <summary>
        /// Also read by BleedUtil for the spike it drops on entry.
        /// </summary>
        public static float damageCoefficient = 0.75f;

        public static float baseDuration = 0.2f;

        public static float laserDamageCoefficient = 0.5f;

        public static GameObject hitEffectPrefab;

        public static GameObject swipeEffectPrefab;

        public static string enterSoundString;

        public static string attackSoundString;

        /// <summary>
        /// Set to 5 in OnEnter; the release branch stops firing and exits once projectilesfired
        /// reaches it.
        /// </summary>
        public int projectileCount;

        public int projectilesfired;

        public static float projectileYawSpread;

        public static float projectileDamageCoefficient;

        public static float projectileSpeed;

        public static float projectileSpeedPerProjectile;

        public static GameObject projectilePrefab;

        private OverlapAttack attack;

        private Animator modelAnimator;

        /// <summary>
        /// Charge time in seconds, 2 divided by attack speed, set in OnEnter.
        /// </summary>
        private float duration;

        private int slashCount;

        private Transform modelTransform;

        public int attacktype;

        /// <summary>
        /// Seconds since OnEnter, compared against chargeThreshold to allow the laser.
        /// </summary>
        public float stopwatch;

        public GameObject chargeInstance;
        public bool charger;

    }
}
