/*
 * Channels a laser from the mouth that either locks onto an enemy in a narrow cone or ends where
 * the aim ray meets the world. OnEnter starts the sounds, swaps in the Huntress snipe crosshair,
 * sets up the target search and attaches a laser effect to MuzzleMouth. Each FixedUpdate then
 * re-aims the search, places the beam's two ends and runs two timers. One timer fires a damaging
 * blast at the beam's end several times a second; the other fires a zero-damage blast at a slower
 * rate. Releasing the primary input ends the state, and OnExit removes the effect, restores the
 * crosshair and stops the loop sound.
 */
using System;
using System.Linq;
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
using EntityStates.TitanMonster;

namespace Lemurian
{
    public class Primary3 : BaseState
    {
        [SerializeField]
        public GameObject effectPrefab;

        [SerializeField]
        public GameObject hitEffectPrefab;

        [SerializeField]
        public GameObject laserPrefab;

        public static string playAttackSoundString;

        public static string playLoopSoundString;

        public static string stopLoopSoundString;

        /// <summary>
        /// Static, and overwritten with 0.6 on every OnEnter, so a value assigned elsewhere does
        /// not last past the next entry.
        /// </summary>
        public static float damageCoefficient;

        public static float force;

        public static int bulletCount;

        public float fireFrequency;

        /// <summary>
        /// Static. The constructor sets it to 250, and it bounds both the target search and the
        /// fallback raycast.
        /// </summary>
        public static float maxDistance;

        private float fireStopwatch;

        private float stopwatch;

        private Ray aimRay;

        private Transform modelTransform;

        private GameObject laserEffect;

        private ChildLocator laserChildLocator;

        private Transform laserEffectEnd;

        public int bulletCountCurrent;

        protected Transform muzzleTransform;

        public float fireStopwatch2;

        private GameObject defaultCrosshairPrefab;

        private BullseyeSearch enemyFinder;

        /// <summary>
        /// Written only on the authority. While it is null, the beam end comes from the raycast.
        /// </summary>
        private HurtBox lockedTarget;

        public override void OnEnter()
        {
            base.OnEnter();
            Util.PlaySound(FireMegaLaser.playAttackSoundString, base.gameObject);
            Util.PlaySound(FireMegaLaser.playLoopSoundString, base.gameObject);
            base.characterBody.SetAimTimer(0.25f);
            FireMegaLaser titanLaserState = new FireMegaLaser();
            // Five ticks per second at 1.0 attack speed and ten at 2.0. Both the damage timer and
            // the zero-damage timer use it.
            this.fireFrequency = 5f * this.attackSpeedStat;
            Primary3.damageCoefficient = 0.6f;
            enemyFinder = new BullseyeSearch();
            // Targets must lie within 2 degrees of the aim and between 15 and maxDistance units
            // away. Line of sight is not checked, so the beam can lock through walls. Sorting by
            // distance and angle decides which result comes first and gets taken.
            enemyFinder.maxDistanceFilter = maxDistance;
            enemyFinder.maxAngleFilter = 2f;
            enemyFinder.minDistanceFilter = 15f;
            enemyFinder.searchOrigin = aimRay.origin;
            enemyFinder.searchDirection = aimRay.direction;
            enemyFinder.filterByLoS = false;
            enemyFinder.sortMode = BullseyeSearch.SortMode.DistanceAndAngle;
            // FixedUpdate resets the search's origin and direction from the live aim ray before
            // each search, so the values set just above are not the ones the first search uses.
            aimRay = base.GetAimRay();
            modelTransform = base.GetModelTransform();
            if (modelTransform)
            {
                ChildLocator component = modelTransform.GetComponent<ChildLocator>();
                if (component)
                {
                    muzzleTransform = component.FindChild("MuzzleMouth");
                    if (muzzleTransform)
                    {
                        // The effect faces back along the aim, starts at 1% scale and is parented
                        // to the mouth. Its LaserEnd child is looked up here so FixedUpdate can
                        // move it.
                        laserEffect = UnityEngine.Object.Instantiate<GameObject>(titanLaserState.laserPrefab, muzzleTransform.position, Quaternion.LookRotation(-base.GetAimRay().direction));
                        laserEffect.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
                        laserEffect.transform.parent = muzzleTransform;
                        laserChildLocator = laserEffect.GetComponent<ChildLocator>();
                        laserEffectEnd = laserChildLocator.FindChild("LaserEnd");
                        laserEffectEnd.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
                    }

                }
                // The body's crosshair is saved before being replaced so OnExit can put it back.
                defaultCrosshairPrefab = base.characterBody.defaultCrosshairPrefab;
                base.characterBody._defaultCrosshairPrefab = LegacyResourcesAPI.Load<GameObject>("prefabs/crosshair/HuntressSnipeCrosshair");
            }
        }

        public override void OnExit()
        {
            if (laserEffect)
            {
                EntityState.Destroy(laserEffect);
            }
            base.characterBody._defaultCrosshairPrefab = defaultCrosshairPrefab;
            Util.PlaySound(FireMegaLaser.stopLoopSoundString, base.gameObject);
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            this.fireStopwatch += Time.fixedDeltaTime;
            fireStopwatch2 += Time.fixedDeltaTime;
            this.stopwatch += Time.fixedDeltaTime;
            // Re-read each tick so the beam and the search follow the current aim.
            this.aimRay = base.GetAimRay();
            // Only the authority searches, so on other clients lockedTarget stays as it was and
            // the beam falls back to the raycast.
            if (base.isAuthority)
            {
                this.enemyFinder.searchOrigin = aimRay.origin;
                this.enemyFinder.searchDirection = this.aimRay.direction;
                // The search re-runs every tick on the authority, so the lock moves to whichever
                // candidate now comes first. FirstOrDefault clears it when none remain.
                this.enemyFinder.RefreshCandidates();
                HurtBox hurtBox = enemyFinder.GetResults().FirstOrDefault<HurtBox>();
                lockedTarget = hurtBox;

            }
            Vector3 beamStart = this.aimRay.origin;
            // The beam starts at the mouth when that child was found, and otherwise at the aim
            // origin.
            if (this.muzzleTransform)
            {
                beamStart = this.muzzleTransform.position;
            }
            Vector3 beamEnd;
            if (lockedTarget)
            {
               
                // With a lock the beam ends at the target's hurtbox, whatever lies between.
                beamEnd = lockedTarget.transform.position;
            }
            else
            {
                RaycastHit raycastHit;
                // Without a lock the beam stops at the first world or precise-entity hit within
                // maxDistance, and otherwise at the ray's point 250 units out.
                if (Util.CharacterRaycast(base.gameObject, this.aimRay, out raycastHit, Primary3.maxDistance, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Ignore))
                {
                    beamEnd = raycastHit.point;
                }
                else
                {
                    beamEnd = this.aimRay.GetPoint(Primary3.maxDistance);
                }
            }

            // The effect is laid out backwards: its root goes to the beam end facing the caster,
            // and the LaserEnd child is moved to the start at the mouth.
            this.laserEffect.transform.rotation = Quaternion.LookRotation(-base.GetAimRay().direction);
            this.laserEffect.transform.position = beamEnd;
            laserEffectEnd.transform.position = beamStart;

            // At 1.0 attack speed this fires every 0.2 s. Subtracting one interval rather than
            // zeroing keeps the leftover time, so the average rate holds, though at most one blast
            // goes out per tick.
            if (this.fireStopwatch > 1f / this.fireFrequency)
            {
                base.characterBody.SetAimTimer(0.25f);
                if (base.isAuthority)
                {
                    // The damage blast deals 0.6 times the damage stat in a 3.5-unit radius at the
                    // beam end, with ignite rolled from the FireBuff stack count and a proc
                    // coefficient of 0.75. At 1.0 attack speed that is five blasts a second, 3.0
                    // times the damage stat in all.
                    new BlastAttack
                    {
                        attacker = base.gameObject,
                        inflictor = base.gameObject,
                        baseDamage = this.damageStat * Primary3.damageCoefficient,
                        crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                        damageType = Util.CheckRoll((float)base.characterBody.GetBuffCount(Buffs.FireBuff), base.characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic,
                        falloffModel = BlastAttack.FalloffModel.None,
                        procCoefficient = 0.75f,
                        radius = 3.5f,
                        position = beamEnd,
                        attackerFiltering = AttackerFiltering.NeverHitSelf,
                        teamIndex = base.teamComponent.teamIndex
                    }.Fire();
                }
                this.fireStopwatch -= 1f / this.fireFrequency;
            }
            // The second timer runs every 2.5 intervals, which is 0.5 s at 1.0 attack speed. It
            // fires a 2-unit blast with no damage, no crit and a proc coefficient of 1.01.
            if (this.fireStopwatch2 > (1f / this.fireFrequency) * 2.5f)
            {
                if (base.isAuthority)
                {
                    new BlastAttack
                    {
                        attacker = base.gameObject,
                        inflictor = base.gameObject,
                        baseDamage = 0f,
                        crit = false,
                        falloffModel = BlastAttack.FalloffModel.None,
                        procCoefficient = 1.01f,
                        radius = 2f,
                        position = beamEnd,
                        attackerFiltering = AttackerFiltering.NeverHitSelf,
                        teamIndex = base.teamComponent.teamIndex
                    }.Fire();
                }
                this.fireStopwatch2 -= 1f / this.fireFrequency * 2.5f;
            }
            // The beam lasts only while the primary input is held, and letting go ends it on the
            // authority.
            if (base.isAuthority && base.inputBank.skill1.justReleased)
            {
                if (base.isAuthority == true)
                {
                    this.outer.SetNextStateToMain();
                }
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }

        private void FireBullet(Transform modelTransform, Ray aimRay, string targetMuzzle, float maxDistance)
        {
            if (base.isAuthority)
            {
                new BulletAttack
                {
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    bulletCount = 1u,
                    falloffModel = BulletAttack.FalloffModel.None,
                    damage = 0f,
                    force = FireMegaLaser.force,
                    muzzleName = targetMuzzle,
                    hitEffectPrefab = hitEffectPrefab,
                    isCrit = Util.CheckRoll(critStat, base.characterBody.master),
                    procCoefficient = .1f,
                    stopperMask = LayerIndex.world.mask,
                    HitEffectNormal = false,
                    radius = 0f,
                    smartCollision = true,
                    maxDistance = maxDistance
                }.Fire();
            }
        }
        public Primary3()
        {
            this.bulletCountCurrent = 1;
            // Sets the static range on each construction, so it is already 250 when OnEnter copies
            // it into the search filter.
            maxDistance = 250f;
        }

        private void BuffBullet(Transform modelTransform, Ray aimRay, string targetMuzzle, float maxDistance)
        {
            if (base.isAuthority)
            {
                new BulletAttack
                {
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    bulletCount = 1u,
                    damage = 0f,
                    force = FireMegaLaser.force,
                    muzzleName = targetMuzzle,
                    hitEffectPrefab = hitEffectPrefab,
                    isCrit = false,
                    procCoefficient = 1.01f,
                    stopperMask = LayerIndex.world.mask,
                    HitEffectNormal = false,
                    radius = 0f,
                    smartCollision = true,
                    maxDistance = maxDistance
                }.Fire();
            }
        }
    }
}
