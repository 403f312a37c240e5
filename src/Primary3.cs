/*
 * Runs a held laser on the primary button. After a short delay, the beam tracks the aim every
 * physics tick and damages whatever its far end touches, until the button is released. OnEnter
 * borrows beam visuals from two other game states, builds a target search for aim assist, and
 * overrides the crosshair. OnExit destroys both beam objects, stops the loop sounds and releases
 * the crosshair override. FixedUpdate picks the beam end from a locked target, a world or body
 * hit, or the range limit. It then drives two stopwatches that pace damaging blasts and a separate
 * zero-damage blast at that end.
 */
using System;
using System.Linq;
using RoR2;
using UnityEngine;
using EntityStates;
using RoR2.Projectile;
using RoR2.Orbs;
using UnityEngine.Networking;
using EntityStates.Merc;
using UnityEngine.AddressableAssets;

namespace Lemurian
{
    public class Primary3 : BaseState
    {
        /// <summary>
        /// Damage ticks per second, set to 5 × attack speed in OnEnter.
        /// </summary>
        public float fireFrequency;
        public GameObject effectPrefab;
        public GameObject hitEffectPrefab;
        public GameObject laserPrefab;
        public static string playAttackSoundString;
        public static string playLoopSoundString;
        public static string stopLoopSoundString;
        /// <summary>
        /// Static, so the 0.7 written in OnEnter is shared by every instance of this state.
        /// </summary>
        public static float damageCoefficient;
        public static float force;
        public static float maxDistance = 250f;     // lower this if you want it to be range dependent
        /// <summary>
        /// Paces the damaging blasts; each tick subtracts the interval rather than resetting, so
        /// leftover time carries over.
        /// </summary>
        private float fireStopwatch;
        /// <summary>
        /// Time since entry; the beam and its blasts wait until this reaches 0.15 seconds.
        /// </summary>
        private float stopwatch;
        private Ray aimRay;
        private Transform modelTransform;
        private GameObject laserEffect;
        private GameObject laserEndEffect;
        private ChildLocator laserChildLocator;
        private ChildLocator laserEndChildLocator;
        private Transform laserEffectEnd;
        private Transform laserEndEffectEnd;
        protected Transform muzzleTransform;
        /// <summary>
        /// Paces the zero-damage blast, whose interval is 2.5 times the damage interval.
        /// </summary>
        public float fireStopwatch2;
        private BullseyeSearch enemyFinder;
        /// <summary>
        /// Best target from the last search, or null. Only the authority's search writes it, so on
        /// other instances the beam ends at the raycast.
        /// </summary>
        private HurtBox lockedTarget;
        /// <summary>
        /// Held for the state's lifetime and disposed in OnExit to restore the normal crosshair.
        /// </summary>
        private RoR2.UI.CrosshairUtils.OverrideRequest crosshairOverrideRequest;

        public override void OnEnter()
        {
            base.OnEnter();
            Util.PlaySound("Play_falseson_skill4_laser_start", base.gameObject);
            base.characterBody.SetAimTimer(0.25f);
            this.crosshairOverrideRequest = RoR2.UI.CrosshairUtils.RequestOverrideForBody(base.characterBody, LemPrefabs.LemLaserPrimCh, RoR2.UI.CrosshairUtils.OverridePriority.Skill);
            // Created only so its laserPrefab can be read for the reverse beam effect.
            var titanLaserState = new EntityStates.TitanMonster.FireMegaLaser();
            // At 1 attack speed this gives 5 ticks a second, one every 0.2 seconds; at 2 attack
            // speed it gives 10.
            this.fireFrequency = 5f * attackSpeedStat;
            // Created only so its laserPrefab can be read for the main beam.
            var falseSonLaserState = new EntityStates.FalseSon.LaserFatherCharged();
            damageCoefficient = 0.7f;
            bool useAimAssist = Loader.aimAssist.Value;
            this.enemyFinder = new BullseyeSearch();
            // Only the user's enemies can be locked.
            this.enemyFinder.teamMaskFilter = TeamMask.GetEnemyTeams(base.teamComponent.teamIndex);
            // With aim assist off, the maximum search distance is 0, below the 15 unit minimum, so
            // no candidate can pass and the beam follows the raycast alone.
            if (useAimAssist) this.enemyFinder.maxDistanceFilter = Primary3.maxDistance;
            if (!useAimAssist) this.enemyFinder.maxDistanceFilter = 0f;
            // Candidates must lie within 2.5 degrees of the aim and at least 15 units away; line
            // of sight is not required for a lock.
            this.enemyFinder.maxAngleFilter = 2.5f;
            this.enemyFinder.minDistanceFilter = 15f;
            // FixedUpdate sets origin and direction from the current aim before every search, so
            // these starting values are replaced.
            this.enemyFinder.searchOrigin = this.aimRay.origin;
            this.enemyFinder.searchDirection = this.aimRay.direction;
            this.enemyFinder.filterByLoS = false;
            this.enemyFinder.sortMode = BullseyeSearch.SortMode.Angle;
            this.aimRay = base.GetAimRay();
            base.PlayAnimation("Gesture", Animator.StringToHash("ChargeFireball"), Animator.StringToHash("ChargeFireball.playbackRate"), 1f);
            Ray enterAimRay = base.GetAimRay();
            this.modelTransform = base.GetModelTransform();
            if (this.modelTransform)
            {
                ChildLocator childLocator = this.modelTransform.GetComponent<ChildLocator>();
                if (childLocator)
                {
                    this.muzzleTransform = childLocator.FindChild("MuzzleMouth");
                    if (this.muzzleTransform)
                    {
                        // The main beam is placed at the muzzle, facing along the aim.
                        this.laserEffect = UnityEngine.Object.Instantiate<GameObject>(falseSonLaserState.laserPrefab, this.muzzleTransform.position, Quaternion.LookRotation(GetAimRay().direction));
                        // The reverse beam starts at full range, facing back toward the user;
                        // FixedUpdate moves the ends of both beams each tick.
                        this.laserEndEffect = UnityEngine.Object.Instantiate<GameObject>(titanLaserState.laserPrefab, enterAimRay.origin + maxDistance * enterAimRay.direction, Quaternion.LookRotation(-base.GetAimRay().direction));
                        this.laserEffect.transform.parent = this.muzzleTransform;
                        this.laserEndEffect.transform.parent = this.muzzleTransform;
                        this.laserChildLocator = this.laserEffect.GetComponent<ChildLocator>();
                        this.laserEndChildLocator = this.laserEndEffect.GetComponent<ChildLocator>();
                        // Each beam has a LaserEnd child, which FixedUpdate moves to stretch the
                        // beam to length.
                        this.laserEffectEnd = this.laserChildLocator.FindChild("LaserEnd");
                        this.laserEndEffectEnd = this.laserEndChildLocator.FindChild("LaserEnd");
                        this.laserEffect.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        // Shrinks the reverse beam's end point to an eighth of its size.
                        this.laserEndEffectEnd.transform.localScale = new Vector3(0.125f, 0.125f, 0.125f);
                    }
                }
            }
        }

        public override void OnExit()
        {
            if (this.laserEffect)
            {
                EntityState.Destroy(this.laserEffect);
            }
            if (this.laserEndEffect)
            {
                EntityState.Destroy(this.laserEndEffect);
            }
            // Plays the release animation whether the laser ended by release or by interrupt.
            base.PlayAnimation("Gesture", "FireFireball", "FireFireball.playbackRate", 1f, 0f);
            Util.PlaySound("Stop_falseson_skill4_laser_loop", base.gameObject);
            Util.PlaySound("Stop_falseson_skill4_laser_charge_loop", base.gameObject);
            Util.PlaySound("Play_falseson_skill4_laser_end", base.gameObject);
            // Disposing the request hands the crosshair back; this has to run on every exit,
            // including interrupts.
            this.crosshairOverrideRequest.Dispose();
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            this.fireStopwatch += Time.fixedDeltaTime;
            this.fireStopwatch2 += Time.fixedDeltaTime;
            this.stopwatch += Time.fixedDeltaTime;
            // The aim is re-read every tick so the beam and the target search follow the camera.
            this.aimRay = base.GetAimRay();
            // Before 0.15 seconds nothing but the release check runs; the stopwatches still
            // accumulate during this time.
            if (this.stopwatch >= 0.15f)
            {
                if (base.isAuthority)
                {
                    this.enemyFinder.searchOrigin = this.aimRay.origin;
                    this.enemyFinder.searchDirection = this.aimRay.direction;
                    enemyFinder.RefreshCandidates();
                    // Results are sorted by angle, so the first is the candidate closest to the
                    // crosshair; an empty result clears the lock.
                    HurtBox hurtBox = enemyFinder.GetResults()
                                        .FirstOrDefault<HurtBox>();
                    this.lockedTarget = hurtBox;
                }
                Vector3 beamStart = this.aimRay.origin;
                if (this.muzzleTransform)
                {
                    beamStart = this.muzzleTransform.position;
                }
                Vector3 beamEnd;
                RaycastHit raycastHit;
                // A locked target pulls the beam end onto that body, whatever the raycast would
                // hit.
                if (this.lockedTarget)
                {
                    beamEnd = this.lockedTarget.transform.position;
                }
                else if (Util.CharacterRaycast(base.gameObject, this.aimRay, out raycastHit, Primary3.maxDistance, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
                {
                    beamEnd = raycastHit.point;
                }
                else beamEnd = this.aimRay.GetPoint(Primary3.maxDistance);

                // The main beam runs from muzzle to end and the reverse beam from end to muzzle,
                // so the two cover the same span.
                this.laserEffect.transform.rotation = Quaternion.LookRotation(GetAimRay().direction);
                this.laserEffect.transform.position = beamStart;
                this.laserEffectEnd.transform.position = beamEnd;
                this.laserEndEffect.transform.rotation = Quaternion.LookRotation(-base.GetAimRay().direction);
                this.laserEndEffect.transform.position = beamEnd;
                this.laserEndEffectEnd.transform.position = beamStart;

                // At most one damage tick per physics step; the excess is kept, so at 5 ticks a
                // second the hits average 0.2 seconds apart even when a step overshoots.
                if (this.fireStopwatch > 1f / this.fireFrequency)
                {
                    // Each damage tick renews the aim timer so the body keeps facing the beam.
                    base.characterBody.SetAimTimer(0.25f);
                    if (base.isAuthority)
                    {
                        // Ignite is rolled on each damage tick, with FireBuff stacks as the
                        // percent chance.
                        DamageType rolledDamageType = Util.CheckRoll(characterBody.GetBuffCount(Buffs.FireBuff), characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic;
                        // Each tick hits everything within 3.5 units of the beam end for 0.7 ×
                        // damage, with no falloff and a proc coefficient of 0.75.
                        new BlastAttack
                        {
                            attacker = base.gameObject,
                            inflictor = base.gameObject,
                            baseDamage = this.damageStat * Primary3.damageCoefficient,
                            crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                            damageType = new DamageTypeCombo()
                            {
                                damageType = rolledDamageType,
                                damageSource = DamageSource.Primary
                            },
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

                // Every 2.5 damage intervals, which is 0.5 seconds at 1 attack speed, a 2 unit
                // blast with zero damage and a proc coefficient of 1.01 goes off at the beam end.
                if (this.fireStopwatch2 > (1 / fireFrequency) * 2.5f)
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
                    this.fireStopwatch2 -= (1 / fireFrequency) * 2.5f;
                }

            }
            // The state's own exit is releasing the primary button, checked on the authority every
            // tick, even during the startup delay.
            if (base.isAuthority && base.inputBank.skill1.justReleased)
            {
                this.outer.SetNextStateToMain();
            }
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Skill priority lets any interrupt of Skill level or higher stop the laser.
            return InterruptPriority.Skill;
        }
    }
}
