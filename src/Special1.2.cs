/*
 * Skill states for a playable Lemurian body, each run by the entity state machine through OnEnter,
 * FixedUpdate and OnExit. Special1 breathes fire for a fixed window, firing short bullet attacks
 * at a rate that rises with FireBuff stacks. Special2Charge holds the body under a charge effect
 * and queues Special2Explosion whenever it exits; the explosion detonates once and returns to the
 * main state. Special3 summons weak allies, Utility1 leaps and detonates on landing, Utility2
 * grows an aimed blast while its key is held, and Switch knocks nearby enemies away before
 * respawning the master as the other Lemurian body. Damage is applied on the server or the
 * authority peer, while visuals and state timing run on every peer.
 */
using System;
using System.Linq;
using EntityStates.LemurianBruiserMonster;
using EntityStates;
using EntityStates.Croco;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using R2API.Networking.Interfaces;
using EntityStates.Mage.Weapon;
using EntityStates.Drone.DroneWeapon;
using RoR2.Networking;
using RoR2.Projectile;

namespace Lemurian
{
    /// <summary>
    /// Runs in three phases timed from stopwatch: an entry delay of baseEntryDuration divided by
    /// attack speed, a fixed 2.5 second flame window, then an exit delay of baseExitDuration
    /// divided by attack speed. At attack speed 2 that is 0.0625 + 2.5 + 0.05 = 2.6125 seconds
    /// before the authority returns to the main state.
    /// </summary>
    public class Special1 : BaseState
    {
        // -- flamethrower details
        public static GameObject flamethrowerEffectPrefab;
        public static GameObject impactEffectPrefab;
        public static float baseEntryDuration = 0.125f;
        public static float baseExitDuration = 0.1f;
        public static float baseFlamethrowerDuration = 1;
        public static float maxDistance;
        public static float radius;
        /// <summary>
        /// Per-tick damage multiplier; at the base rate of 20 ticks per second over 2.5 seconds, up
        /// to 50 ticks hit for about 25 times damageStat in total.
        /// </summary>
        public static float totalDamageCoefficient = 0.5f;
        /// <summary>
        /// Flame ticks per second, computed once in OnEnter from FireBuff stacks.
        /// </summary>
        private float tickFrequency;
        public static string startAttackSoundString;
        public static string endAttackSoundString;
        public static float maxSpread;
        /// <summary>
        /// Accumulates time toward the next tick; the remainder is carried over rather than reset,
        /// so the average rate holds.
        /// </summary>
        private float flamethrowerStopwatch;

        private float stopwatch;
        private float entryDuration;
        private float exitDuration;
        private float flamethrowerDuration;
        /// <summary>
        /// True only between the start and the end of the flame window; ticks fire only while it is
        /// set.
        /// </summary>
        private bool hasBegunFlamethrower;

        ChildLocator childLocator;
        private Transform muzzleTransform;
        public static float force = 20f;

        private bool isCrit;
        /// <summary>
        /// Percent chance passed to CheckRoll for igniting on hit. It is reset to 1 on entry and
        /// raised by one after every tick, so the 20th tick ignites with a 20% chance; being
        /// static, it is shared by every instance of this state.
        /// </summary>
        public static int igniter;

        private const float flamethrowerEffectBaseDistance = 30f;
        private GameObject flamethrowerEffectInstance;

        public override void OnEnter()
        {
            base.OnEnter();
            stopwatch = 0f;
            this.entryDuration = Special1.baseEntryDuration / this.attackSpeedStat;
            this.exitDuration = Special1.baseExitDuration / this.attackSpeedStat;
            this.flamethrowerDuration = 2.5f;
            // Fifty FireBuff stacks give 20 * 1.5 = 30 ticks per second; with none the rate stays
            // at 20.
            tickFrequency = 20f * (1f + base.characterBody.GetBuffCount(Buffs.FireBuff) / 100f);
            igniter = 1;
            // Keeps the body aiming for the whole attack, both delays included.
            base.characterBody.SetAimTimer(entryDuration + flamethrowerDuration + exitDuration);
            // Heavy mass makes applied forces move the body less during the breath; OnExit sets it
            // to 150, not to whatever it was before entry.
            base.GetComponent<CharacterMotor>().mass = 1500;
            
            Transform modelTransform = base.GetModelTransform();
            if (modelTransform)
            {
                // childLocator stays null when the body has no model; FixedUpdate looks up the
                // mouth muzzle through it every step.
                this.childLocator = modelTransform.GetComponent<ChildLocator>();
                base.GetModelTransform().GetComponent<AimAnimator>().enabled = true;
            }
            // The current crosshair is saved so OnExit can put it back after the revolver
            // crosshair replaces it.
            defaultCrosshairPrefab = base.characterBody.defaultCrosshairPrefab;
            characterBody._defaultCrosshairPrefab = LegacyResourcesAPI.Load<GameObject>("prefabs/crosshair/BanditCrosshairRevolver");
            
            EntityStates.Drone.DroneWeapon.Flamethrower droneFlamethrower = new EntityStates.Drone.DroneWeapon.Flamethrower();
            // The drone flame effect is stored in the static field, so later entries replace it.
            flamethrowerEffectPrefab = droneFlamethrower.flamethrowerEffectPrefab;
        }
        /// <summary>
        /// Crosshair to restore in OnExit.
        /// </summary>
        private GameObject defaultCrosshairPrefab;

        public override void OnExit()
        {
            // OnExit undoes what OnEnter and the flame start changed, whether the state ended on
            // time, by releasing the key or by interruption.
            Util.PlaySound(Flamebreath.endAttackSoundString, this.gameObject);
            if (this.flamethrowerEffectInstance)
            {
                Destroy(this.flamethrowerEffectInstance.gameObject);
            }
            
            base.GetComponent<CharacterMotor>().mass = 150;
            base.characterBody._defaultCrosshairPrefab = defaultCrosshairPrefab;

            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            stopwatch += Time.fixedDeltaTime;
            this.muzzleTransform = this.childLocator.FindChild("MuzzleMouth");
            
            // Starts the flame once, on the first step inside the window; the upper bound keeps a
            // first step that arrives after the window from starting it.
            if (stopwatch >= entryDuration && stopwatch < entryDuration + flamethrowerDuration && !hasBegunFlamethrower)
            {
                hasBegunFlamethrower = true;

                Util.PlaySound(Flamebreath.startAttackSoundString, this.gameObject);
                // The playback rate parameter is scaled so the gesture spans the whole flame
                // window.
                PlayAnimation("Gesture", "FireFireBall", "FireFireBall.playbackRate", flamethrowerDuration);

                if (childLocator)
                {
                    Ray aimRay = base.GetAimRay();
                    // Parented to the body so the effect follows it between ticks; it is scaled up
                    // by half and its particles last as long as the window.
                    this.flamethrowerEffectInstance = UnityEngine.Object.Instantiate<GameObject>(flamethrowerEffectPrefab, this.muzzleTransform.position, Util.QuaternionSafeLookRotation(aimRay.direction), base.transform);
                    this.flamethrowerEffectInstance.transform.localScale *= 1.5f;  
                    flamethrowerEffectInstance.GetComponent<ScaleParticleSystemDuration>().newDuration = this.flamethrowerDuration;
                }
                
            }

            // Clearing the flag at the window's end stops further ticks, and the start condition
            // above can't reopen it.
            if (stopwatch >= entryDuration + flamethrowerDuration && hasBegunFlamethrower)
            {
                hasBegunFlamethrower = false;
            }

            if (hasBegunFlamethrower)
            {
                // Inside FixedUpdate Unity's deltaTime equals the fixed step. Because an if, not a
                // loop, consumes the interval, at most one flame fires per physics step.
                flamethrowerStopwatch += Time.deltaTime;
                if (flamethrowerStopwatch > 1f / tickFrequency)
                {
                    flamethrowerStopwatch -= (1f / tickFrequency);
                    // Each tick re-aims the effect along the aim ray tilted slightly upward and
                    // puts it one unit ahead of the mouth.
                    flamethrowerEffectInstance.transform.localRotation = Util.QuaternionSafeLookRotation(GetAimRay().direction + new Vector3(0, 0.1f, 0));
                    flamethrowerEffectInstance.transform.position = muzzleTransform.position + characterMotor.characterDirection.forward;
                    FireFlame("MuzzleMouth");
                }
            }
             
            // The authority ends the state once all three phases have passed; releasing the
            // special key ends it at any earlier point.
            if(stopwatch >= flamethrowerDuration + entryDuration + exitDuration && base.isAuthority)
            {
                outer.SetNextStateToMain();
            } else if (inputBank.skill4.justReleased)
            {
                outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// Server only. Each tick renews a 0.1 second heavy-armor buff and an 80% slow; at the base
        /// rate ticks come every 0.05 seconds, so both hold through the window and lapse shortly
        /// after it. Bullets stop at world geometry, reach 25 units and roll crit and ignite
        /// separately per tick.
        /// </summary>
        protected void FireFlame(string muzzleString)
        {
            if(NetworkServer.active)
            {
                
                base.characterBody.AddTimedBuff(Buffs.HeavyArmorBuff, 0.1f);
                base.characterBody.AddTimedBuff(RoR2Content.Buffs.Slow80, 0.1f);
                new BulletAttack {
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    minSpread = 1f,
                    maxSpread = 5f,
                    origin = base.characterBody.aimOrigin,
                    aimVector = base.GetAimRay().direction,
                    damage = this.damageStat * Special1.totalDamageCoefficient,
                    force = 10f,
                    muzzleName = muzzleString,
                    hitEffectPrefab = Flamebreath.impactEffectPrefab,
                    isCrit = Util.CheckRoll(this.critStat, base.characterBody.master),
                    radius = 1.5f,
                    falloffModel = BulletAttack.FalloffModel.None,
                    stopperMask = LayerIndex.world.mask,
                    procCoefficient = 0.5f,
                    maxDistance = 25f,
                    smartCollision = true,
                    damageType = Util.CheckRoll(igniter, characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic
                }.Fire();
                igniter ++;
            }
        }
        /// <summary>
        /// A new state needs at least Stun priority to interrupt the breath.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.Stun;
		}
    }

    /// <summary>
    /// Charges for baseDuration divided by attack speed, one second at attack speed 2, while slowed
    /// by 80%, armored and heavy, with a portal effect on the body and an area indicator around it.
    /// </summary>
    public class Special2Charge : BaseState
    {
        public static float baseDuration = 2;

        public static GameObject chargingEffectPrefab;

        public static GameObject areaIndicatorPrefab;

        public static string chargingSoundString;

        public int chargeEffect;

        private float duration;

        private float stopwatch;

        private GameObject chargeEffectInstance;

        private GameObject areaIndicatorInstance;

        private uint soundID;

        private GameObject aimSphere;
        

        public GameObject chargeInstance;

        public override void OnEnter()
        {
            base.OnEnter();
            this.stopwatch = 0f;
            this.duration = Special2Charge.baseDuration / this.attackSpeedStat;
            Util.PlaySound(TeleportOutController.tpOutSoundString, base.gameObject);
            base.characterBody.AddTimedBuff(RoR2Content.Buffs.Slow80, this.duration);
            base.characterBody.AddTimedBuff(Buffs.HeavyArmorBuff, Special2Charge.baseDuration / this.attackSpeedStat);
        
            // Parented to the body so it moves with it; its particles are stretched to the charge
            // duration.
            this.chargeEffectInstance = UnityEngine.Object.Instantiate<GameObject>(LegacyResourcesAPI.Load<GameObject>("Prefabs/effects/ArtifactworldPortalPrespawnEffect"), base.transform.position, base.transform.rotation, base.transform);
            chargeEffectInstance.GetComponent<ScaleParticleSystemDuration>().newDuration = this.duration;

            // The indicator is not parented, so FixedUpdate moves it onto the body each step.
            this.aimSphere = UnityEngine.Object.Instantiate<GameObject>(EntityStates.Huntress.ArrowRain.areaIndicatorPrefab);
            
            this.GetComponent<CharacterMotor>().mass = 1500f;
        }
        
        public override void OnExit()
        {
            base.OnExit();
            // Mass returns to 150 regardless of its value before entry.
            this.GetComponent<CharacterMotor>().mass = 150f;
            
            if(this.chargeEffectInstance)
            {
                Destroy(this.chargeEffectInstance);
            }

            if (this.aimSphere)
            {
                Destroy(this.aimSphere.gameObject);
            }
            
            if (this.chargeInstance)
            {
                Destroy(this.chargeInstance);
            }

            // Queued here rather than in FixedUpdate, so every exit path, interruption included,
            // leads to the explosion.
            Special2Explosion nextState = new Special2Explosion();
            outer.SetNextState(nextState);
        }
        
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            this.aimSphere.transform.position = this.characterBody.transform.position;
            // A scale of 20 matches the explosion's base radius of 20.
            this.aimSphere.transform.localScale = new Vector3(20f, 20f, 20f);
            this.stopwatch += Time.fixedDeltaTime;
            if (this.stopwatch >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
        }
        public override InterruptPriority GetMinimumInterruptPriority()
		{
			// Pain priority or higher can interrupt the charge.
			return InterruptPriority.Pain;
		}
    }

    /// <summary>
    /// Acts once on its first FixedUpdate: the authority spawns the effects and the blast, then
    /// every peer returns to the main state.
    /// </summary>
    public class Special2Explosion : BaseState
    {
        public static float baseDuration = 10;

        public static GameObject novaEffectPrefab;
        
        /// <summary>
        /// Explosion damage multiplier before the BurnMultiplier bonus.
        /// </summary>
        public static float damageCoefficient = 25f;

        public static float force = 0f;

        private GameObject Explosionobject;

        public override void OnEnter()
        {
            base.OnEnter();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.isAuthority)
            {   
                Explode();
                detonateAuthority();
            }
            outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            base.OnExit();
        }
        
        private void Explode()
        {
            // The first four effects are sent to other clients; the last passes false and is only
            // spawned locally.
            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/effects/impacteffects/FusionCellExplosion"), new EffectData
            {
                origin = base.transform.position,
                scale = 20f
            }, true); 
            
            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/effects/omnieffect/OmniExplosionVFXLemurianBruiserFireballImpact"), new EffectData
            {
                origin = base.transform.position,
                scale = 15f
            }, true);

            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/effects/omnieffect/OmniExplosionVFXArchWispCannonImpact"), new EffectData
            {
                origin = base.transform.position,
                scale = 10f
            }, true); 

            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/effects/impacteffects/MagmaOrbExplosion"), new EffectData
            {
                origin = base.transform.position,
                scale = 15f
            }, true);  

            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/effects/ArtifactworldPortalspawnEffect"), new EffectData
            {
                origin = base.transform.position,
                scale = 17.5f
            }, false);

            Util.PlaySound(EntityStates.GolemMonster.FireLaser.attackSoundString, base.gameObject);
            Util.PlaySound(EntityStates.GolemMonster.FireLaser.attackSoundString, base.gameObject);
        }

        /// <summary>
        /// Damage is damageStat * 25 * (1 + BurnMultiplier / 100), so a BurnMultiplier of 20 gives
        /// 30 times damageStat. The radius adds FireBuff stacks divided by 10 in integer math: 25
        /// stacks give 22, and 9 stacks still give 20. Hits ignite and take full damage anywhere in
        /// the radius.
        /// </summary>
        protected BlastAttack.Result detonateAuthority()
        {
            return new BlastAttack
            {
                attacker = base.gameObject,
                inflictor = base.gameObject,
                teamIndex = TeamComponent.GetObjectTeam(base.gameObject),
                baseDamage = this.damageStat * damageCoefficient * (1f + Lemurian.BurnMultiplier / 100f),
                crit = Util.CheckRoll(characterBody.crit, characterBody.master),
                baseForce = EntityStates.VagrantMonster.ExplosionAttack.force,
                procCoefficient = 1f,
                damageType = DamageType.IgniteOnHit,
                position = base.transform.position,
                radius = 20f + characterBody.GetBuffCount(Buffs.FireBuff) / 10,
                falloffModel = BlastAttack.FalloffModel.None,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
            }.Fire();
        }
    }

    /// <summary>
    /// Roars on entry; at half of its one-second duration the server summons gangcount lemurians in
    /// one step, and the authority leaves after the full second.
    /// </summary>
    public class Special3 : BaseSkillState
    {

        private float duration;

        /// <summary>
        /// Number of allies to summon, set to 5 in OnEnter and compared with spawnedBoys, the count
        /// of summons made.
        /// </summary>
        public float gangcount;

        public bool isDone;

        public int spawnedBoys;

        public float stopwatch;

        public RoR2.CharacterMaster lemMaster;

        public float damager;

        public float baseDuration = 1f;

        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = 1f;
            this.stopwatch = 0f;

            Util.PlaySound("Roar", base.gameObject);
            this.gangcount = 5f;
            this.spawnedBoys = 0;
            // Fifty FireBuff stacks make damager 1.5, which later scales the allies' base damage.
            this.damager = 1 + base.characterBody.GetBuffCount(Buffs.FireBuff) / 100f;
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            this.stopwatch += Time.fixedDeltaTime;
            // Summoning waits until half the duration has passed, then spawns every remaining ally
            // in the same tick, on the server only.
            while (NetworkServer.active && this.spawnedBoys < this.gangcount && this.stopwatch >= this.duration / 2f)
            {
                if (NetworkServer.active)
                {
                    MasterSummon masterSummon = new MasterSummon();
                    masterSummon.masterPrefab = MasterCatalog.FindMasterPrefab("LemurianMonsterMaster");
                    // Subtracting a vector whose y is -2.5 lifts the spawn 2.5 units above the
                    // summoner, with x and z scattered up to 15 units either way.
                    masterSummon.position = base.characterBody.transform.position - new Vector3(UnityEngine.Random.Range(-15f, 15f), -2.5f, UnityEngine.Random.Range(-15f, 15f));
                    masterSummon.rotation = base.transform.rotation;
                    masterSummon.summonerBodyObject = base.gameObject;
                    masterSummon.ignoreTeamMemberLimit = true;
                    // Summons join the player team and bypass the team member limit.
                    masterSummon.teamIndexOverride = new TeamIndex?(TeamIndex.Player);
                    var summoned = masterSummon.Perform();
                    // One base health with no per-level growth.
                    summoned.GetBody().baseMaxHealth = 1f;
                    summoned.GetBody().levelMaxHealth = 0f;
                    summoned.GetBody().baseMoveSpeed = 12f;
                    summoned.GetBody().transform.localScale = Vector3.one * 0.6f;
                    summoned.GetBody().baseCrit = base.characterBody.crit;
                    // A summoner damage of 20 with damager 1.5 gives each ally 20 / 2 * 1.5 = 15
                    // base damage; crit is copied from the summoner's current value.
                    summoned.GetBody().baseDamage = base.characterBody.damage / 2f * damager;
                    summoned.GetBody().AddTimedBuff(RoR2Content.Buffs.Immune, 15f);
                    summoned.inventory.GiveItem(RoR2Content.Items.HealthDecay, 15);
                    summoned.inventory.GiveItem(RoR2Content.Items.AlienHead, 2);
                    this.spawnedBoys++;
                }
            }

            if(this.stopwatch >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// A new state needs at least Stun priority to interrupt the summon.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.Stun;
		}
    }

    /// <summary>
    /// Leaps along the aim and detonates on landing. The leap velocity, crit roll and movement-hit
    /// hook are set on the authority only, while air control and fall-damage immunity change on
    /// every peer and are restored in OnExit.
    /// </summary>
    public class Utility1 : BaseCharacterMain
    {
        public static float minimumDuration;

        public static float blastRadius;

        public static float blastProcCoefficient;

        [SerializeField]
        public float blastDamageCoefficient;

        [SerializeField]
        public float blastForce;

        public static string leapSoundString;

        [SerializeField]
        public GameObject blastImpactEffectPrefab;

        [SerializeField]
        public GameObject blastEffectPrefab;

        public static float airControl;

        public static float aimVelocity;

        public static float upwardVelocity;

        public static float forwardVelocity;

        public static float minimumY;

        public static float minYVelocityForAnim;

        public static float maxYVelocityForAnim;

        public static float knockbackForce;

        public static string soundLoopStartEvent;

        public static string soundLoopStopEvent;

        public static NetworkSoundEventDef landingSound;

        private float previousAirControl;

        protected bool isCritAuthority;

        private bool detonateNextFrame;

        public override void OnEnter()
        {
            base.OnEnter();
            // Saved so OnExit can restore the value replaced by Utility1.airControl.
            this.previousAirControl = base.characterMotor.airControl;
            base.characterMotor.airControl = Utility1.airControl;
            Vector3 aimDirection = base.GetAimRay().direction;
            if (base.isAuthority)
            {
                base.characterBody.isSprinting = true;
                // Clamping the vertical aim to BaseLeap.minimumY keeps the leap from pointing
                // lower than that, even when looking down.
                aimDirection.y = Mathf.Max(aimDirection.y, BaseLeap.minimumY);
                Vector3 alongAim = aimDirection.normalized * 3 * this.moveSpeedStat;
                Vector3 upward = Vector3.up * 1.25f * BaseLeap.upwardVelocity;
                Vector3 forward = new Vector3(aimDirection.x, 0f, aimDirection.z).normalized * BaseLeap.forwardVelocity;
                // Ungrounding lets the new velocity lift the body instead of it being held to the
                // ground.
                base.characterMotor.Motor.ForceUnground();
                // Dividing by 1.25 cancels the factor on the upward term, so that part is exactly
                // BaseLeap.upwardVelocity while the others shrink. With moveSpeedStat 7, the
                // along-aim part is 3 * 7 / 1.25 = 16.8 units per second whatever the direction.
                base.characterMotor.velocity = (alongAim + upward + forward) / 1.25f;
                this.isCritAuthority = base.RollCrit();
            }
            // Cleared in OnExit, so landings during the leap take no fall damage.
            base.characterBody.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;
            base.GetModelTransform().GetComponent<AimAnimator>().enabled = true;
            Util.PlaySound(BaseLeap.leapSoundString, base.gameObject);
            base.characterDirection.moveVector = aimDirection;
            if (base.isAuthority)
            {
                // Subscribed and unsubscribed on the authority only, which keeps the two in pairs.
                base.characterMotor.onMovementHit += this.OnMovementHit;
            }
            Util.PlaySound(BaseLeap.soundLoopStartEvent, base.gameObject);
        }

        public override void OnExit()
        {
            Util.PlaySound(BaseLeap.soundLoopStopEvent, base.gameObject);
            if (base.isAuthority)
            {
                base.characterMotor.onMovementHit -= this.OnMovementHit;
            }
            // Restored on every peer, as OnEnter set them on every peer.
            base.characterBody.bodyFlags &= ~CharacterBody.BodyFlags.IgnoreFallDamage;
            base.characterMotor.airControl = this.previousAirControl;
            base.characterBody.isSprinting = true;
            int layerIndex = base.modelAnimator.GetLayerIndex("Impact");
            if (layerIndex >= 0)
            {
                base.modelAnimator.SetLayerWeight(layerIndex, 2);
            }
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.isAuthority && base.characterMotor)
            {
                base.characterMotor.moveDirection = base.inputBank.moveVector;
                // After BaseLeap.minimumDuration, landing is detected by stable ground or by a
                // movement collision flagged in OnMovementHit. The authority then plays the
                // impact, fires both projectiles, detonates and pushes the body back before
                // returning to main.
                if (base.fixedAge >= BaseLeap.minimumDuration && (this.detonateNextFrame || base.characterMotor.Motor.GroundingStatus.IsStableOnGround))
                {
                    this.DoImpactAuthority();
                    DropAcidPoolAuthority();
                    this.DetonateAuthority();
                    // The force is -1200 times the input direction, so with no movement input it
                    // is zero.
                    base.characterMotor.ApplyForce(base.characterMotor.moveDirection * -1200, false, false);
                    this.outer.SetNextStateToMain();
                }
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }

        protected virtual DamageType GetBlastDamageType()
        {
            return DamageType.Generic;
        }

        /// <summary>
        /// Any collision while moving counts, walls included; detonation waits for the next
        /// authority FixedUpdate past the minimum duration.
        /// </summary>
        private void OnMovementHit(ref CharacterMotor.MovementHitInfo movementHitInfo)
        {
            this.detonateNextFrame = true;
        }

        protected virtual void DoImpactAuthority()
        {
            if (BaseLeap.landingSound)
            {
                EffectManager.SimpleSoundEffect(BaseLeap.landingSound.index, base.characterBody.footPosition, true);
            }
            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/effects/omnieffect/OmniExplosionVFXArchWispCannonImpact"), new EffectData
            {
                origin = base.transform.position,
                scale = 7.5f
            }, true); 
        }

        protected BlastAttack.Result DetonateAuthority()
        {
            Vector3 footPosition = base.characterBody.footPosition;
            // The ignite chance in percent equals the FireBuff stack count: 30 stacks give 30%,
            // and 100 or more always ignite.
            DamageType damageType = Util.CheckRoll(base.characterBody.GetBuffCount(Buffs.FireBuff), base.characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic;
            // Five times damageStat within 12.5 units of the feet with no falloff; the negative
            // base force pulls hit bodies toward the center instead of pushing them out.
            return new BlastAttack
            {
                attacker = base.gameObject,
                inflictor = base.gameObject,
                baseDamage = this.damageStat * 5,
                crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                damageType = damageType,
                falloffModel = BlastAttack.FalloffModel.None,
                procCoefficient = 1.01f,
                radius = 12.5f,
                baseForce = -1750f,
                position = footPosition,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                impactEffect = EffectCatalog.FindEffectIndexFromPrefab(LegacyResourcesAPI.Load<GameObject>("Prefabs/effects/omnieffect/OmniExplosionVFXLemurianBruiserFireballImpact")),
                teamIndex = base.teamComponent.teamIndex
            }.Fire();
        }
        protected void DropAcidPoolAuthority()
        {
            // Both projectiles start at the body with its rotation; the first carries damageStat
            // and its own crit roll, the second no damage and no crit.
            ProjectileManager.instance.FireProjectile(Lemurian.UtilProjectile, base.transform.position, base.characterBody.transform.rotation, base.gameObject, this.damageStat, 0f, Util.CheckRoll(base.characterBody.crit, base.characterBody.master));
            ProjectileManager.instance.FireProjectile(Lemurian.UtilFlameDot, base.transform.position, base.characterBody.transform.rotation, base.gameObject, 0f, 0f, false);
        }
    }

    /// <summary>
    /// Knocks nearby enemies away, then respawns the master as the other Lemurian body at the same
    /// position. A base name token matching neither branch leaves the body prefab as it is, and the
    /// respawn still happens.
    /// </summary>
    public class Switch : BaseState
    {
        public float stopwatch;

        public bool hasfired;

        public override void OnEnter()
        {
            base.OnEnter();
            stopwatch = 0f;
            hasfired = false;

            if (characterBody.baseNameToken == "Lemurian_Survivor")
            {   
                characterBody.master.bodyPrefab = ElderLemurian.ElderLemurianPrefab;
            }

            // Both checks read the current body's token, which the first branch doesn't change, so
            // one entry can't swap twice.
            if (characterBody.baseNameToken == "ElderLemurian_Survivor")
            {
                characterBody.master.bodyPrefab = Lemurian.LemurianPrefab;
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // The respawn runs in OnExit, so it takes place however the state ends.
            characterBody.master.Respawn(characterBody.transform.position, characterBody.transform.rotation);
        }

        public override void FixedUpdate()
        {
            // The blast goes off on the first step, before base.FixedUpdate; the state then
            // lingers 0.25 seconds before returning to main.
            if (!hasfired)
            {
                detonate();
            }

            base.FixedUpdate();
            stopwatch += Time.fixedDeltaTime;

            if(stopwatch >= 0.25f && hasfired)
            {
                outer.SetNextStateToMain();
            }
        }
        public void detonate()
        {
            if (base.isAuthority)
            {   
                // One damage with 5000 force plus 1250 straight up flings enemies within 25 units;
                // a zero proc coefficient keeps it from triggering item effects.
                new BlastAttack {
                    attacker = base.gameObject,
                    inflictor = base.gameObject,
                    teamIndex = TeamComponent.GetObjectTeam(base.gameObject),
                    baseDamage = 1,
                    baseForce = 5000f,
                    bonusForce = new Vector3(0, 1250, 0),
                    procCoefficient = 0f,
                    position = base.transform.position,
                    radius = 25,
                    falloffModel = BlastAttack.FalloffModel.None,
                    attackerFiltering = AttackerFiltering.NeverHitSelf,
                }.Fire();
            }
            
            // Set on every peer, not only the authority, so each peer runs detonate once and
            // spawns the effect.
            hasfired = true;
            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("prefabs/effects/ClayBossDeath"), new EffectData
            {
                origin = base.characterBody.corePosition,
                scale = 1f
            }, true);
        }   
    }

    /// <summary>
    /// Aims a blast that grows while the utility key is held and goes off where the indicator sits
    /// when the key is released; the authority decides the release.
    /// </summary>
    public class Utility2 : BaseState
    {
        private float maxDistance;

        private float duration;

        private float totalDuration;

        private float bombDamage;

        private Ray aimRay;

        private GameObject aimSphere;

        private GameObject explosionObject;

        public float radius;

        public float stopWatch;

        public bool explode;

        public override void OnEnter()
        {
            base.OnEnter();

            explode = false;
            aimSphere = UnityEngine.Object.Instantiate<GameObject>(EntityStates.Huntress.ArrowRain.areaIndicatorPrefab);
            // Raises the aim origin by 0.75 in its local space; OnExit lowers it by the same
            // amount, so the two must stay matched.
            base.characterBody.GetComponent<CharacterBody>().aimOriginTransform.Translate(new Vector3(0, 0.75f, 0));
        }

        /// <summary>
        /// Radius and indicator position are refreshed every rendered frame, and the blast reads
        /// both.
        /// </summary>
        public override void Update()
        {
            base.Update();
            this.updateAreaIndicator();
        }

        public override void OnExit()
        {
            if (base.isAuthority)
            {
                Util.PlaySound(EntityStates.GolemMonster.FireLaser.attackSoundString, base.gameObject);
            }
            Destroy(this.aimSphere.gameObject);
            base.characterBody.GetComponent<CharacterBody>().aimOriginTransform.Translate(new Vector3(0, -0.75f, 0));
        
            base.OnExit();
        }

        public Utility2()
        {   
            this.maxDistance = 75f;
            this.bombDamage = 12.5f;
        }
        
        public override void FixedUpdate()
        {
            base.FixedUpdate();
      
            stopWatch += Time.fixedDeltaTime;
       
            // Releasing the key is the only exit here; the effects and blast use the radius and
            // position from the latest Update.
            if (base.isAuthority && base.inputBank.skill3.justReleased)
            {
                outer.SetNextStateToMain();
                explodeeffect();
                detonate();
            }
        }

        private void updateAreaIndicator()
        {
            float speed;
            // Attack speed is capped at 4 for the growth rate.
            if(attackSpeedStat > 4)
            {
                speed = 4f;
            }
            else
            {
                speed = attackSpeedStat;
            }
            // The radius goes from 1 to 12.5 as stopWatch * 0.5 * speed rises from 0 to 1. At
            // attack speed 1 it is 6.75 after one second and full after two; at the cap of 4 it is
            // full after half a second.
            this.radius = Util.Remap(Mathf.Clamp01(stopWatch * 0.5f * speed), 0f, 1f, 1f, 12.5f);

            if (base.isAuthority)
            {
                // Only the authority scales the indicator; other peers still compute radius and
                // position.
                this.aimSphere.transform.localScale = new Vector3(radius,radius,radius);
            }

            this.aimRay = base.GetAimRay();
            RaycastHit raycastHit;

            // Hitting terrain or a precise entity hitbox within 75 units places the indicator one
            // unit above the hit point, facing back along the aim.
            if (Physics.Raycast(base.GetAimRay(), out raycastHit, maxDistance, LayerIndex.world.mask | LayerIndex.entityPrecise.mask))
            {
                aimSphere.transform.position = raycastHit.point + Vector3.up;
		        aimSphere.transform.up = raycastHit.normal;
           		aimSphere.transform.forward = -aimRay.direction;
            }
            else
            {
                Ray aimRay = base.GetAimRay();
                // With no hit, the indicator sits 75 units along the aim ray.
                Vector3 newpoint = aimRay.origin + this.maxDistance * aimRay.direction;
                aimSphere.transform.position = newpoint;
		        aimSphere.transform.up = raycastHit.normal;
           		aimSphere.transform.forward = -aimRay.direction;
            }
        }
        
        protected BlastAttack.Result detonate()
        {
            
            // Deals 12.5 times damageStat, ignites each target hit and applies no falloff across
            // the current radius.
            return new BlastAttack
            {
                attacker = base.gameObject,
                inflictor = base.gameObject,
                teamIndex = TeamComponent.GetObjectTeam(base.gameObject),
                baseDamage = this.damageStat * bombDamage,
                procCoefficient = 1.01f,
                damageType = DamageType.IgniteOnHit,
                crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                position = aimSphere.transform.position,
                radius = radius,
                falloffModel = BlastAttack.FalloffModel.None,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
            }.Fire();
        }
        
        public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.Stun;
		}

        public void explodeeffect()
        {   
            // Effects are centered on the indicator and scaled to the radius, the first five units
            // larger; the last is not sent over the network.
            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/effects/omnieffect/OmniExplosionVFXLemurianBruiserFireballImpact"), new EffectData
            {
                origin = aimSphere.transform.position,
                scale = radius + 5
            }, true);

            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/effects/impacteffects/FusionCellExplosion"), new EffectData
            {
                origin = aimSphere.transform.position,
                scale = radius 
            }, true);

            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/effects/omnieffect/OmniExplosionVFXArchWispCannonImpact"), new EffectData
            {
                origin = aimSphere.transform.position,
                scale = radius
            }, true); 

            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/effects/ArtifactworldPortalspawnEffect"), new EffectData
            {
                origin = aimSphere.transform.position,
                scale = radius
            }, false);
        }
    }
}
