/*
 * Defines four skill states for a lunar exploder-style character, each run by the game's entity
 * state machine. LunarPrimary waits for a delay scaled by attack speed, fires one projectile, and
 * then returns to the main state once its duration ends. LunarUtility shows a ground indicator
 * while the utility key is held. On release it moves the user toward the indicator and detonates
 * there, pulling nearby bodies of other teams inward. LunarSpecial and LunarSecondary act in a
 * single fixed tick: they fire a blast and effects around the user, then return straight to main.
 * The utility, special and secondary states all fire the shared LunarExploder.LunarDot prefab, and
 * each writes its own scale onto that prefab before firing.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using R2API;
using UnityEngine.Networking;
using RoR2.Projectile;
using EntityStates.Huntress;
using EntityStates.Bandit2;
using EntityStates.VoidSurvivor.Weapon;
using RoR2.Skills;
using EntityStates.LunarExploderMonster;
using EntityStates.VoidRaidCrab;

namespace Lemurian
{
    /// <summary>
    /// Fires a single projectile per activation, with all timing taken from the serialized base
    /// values divided by the attack speed stat.
    /// </summary>
    public class LunarPrimary : BaseState
    {
        /// <summary>
        /// Defaults to the shared LunarPrimProjectile from LunarExploder, which FireProjectile
        /// passes to ProjectileManager unchanged.
        /// </summary>
        [SerializeField] public GameObject projectilePrefab = LunarExploder.LunarPrimProjectile;
        [SerializeField] public GameObject effectPrefab;
        /// <summary>
        /// Multiplies damageStat for the projectile, so with a damageStat of 12 the shot deals 24
        /// base damage.
        /// </summary>
        [SerializeField] public float damageCoefficient = 2f;
        [SerializeField] public float force;
        [SerializeField] public float minSpread;
        [SerializeField] public float maxSpread;
        [SerializeField] public string attackSoundString;
        /// <summary>
        /// Total state length before scaling, so at attack speed 2 the state lasts 0.25 seconds.
        /// </summary>
        [SerializeField] public float baseDuration = 0.5f;
        [SerializeField] public float projectilePitchBonus;
        [SerializeField] public string targetMuzzle;
        [SerializeField] public float bloom;
        [SerializeField] public float recoilAmplitude = 0;
        /// <summary>
        /// With the defaults this is below baseDuration, and both values are divided by the same
        /// attack speed, so the shot lands inside the state: at attack speed 2 it comes at 0.175 s
        /// of 0.25 s.
        /// </summary>
        [SerializeField] public float baseDelayBeforeFiringProjectile = 0.35f;

        private float stopwatch;
        private float duration;
        private float delayBeforeFiringProjectile;
        /// <summary>
        /// Latches after the first shot so that FixedUpdate fires at most once per state entry.
        /// </summary>
        private bool firedProjectile;

        public override void OnEnter()
        {
            base.OnEnter();
            this.stopwatch = 0f;
            // Duration and delay shrink together as attack speed rises, which keeps their 0.5 :
            // 0.35 ratio.
            this.duration = this.baseDuration / this.attackSpeedStat;
            this.delayBeforeFiringProjectile = this.baseDelayBeforeFiringProjectile / this.attackSpeedStat;
            if (base.characterBody)
            {
                base.characterBody.SetAimTimer(2f);
            }
            // PlayAnimation is an empty virtual hook here, and subclasses can override it to play
            // an animation fitted to the scaled duration.
            this.PlayAnimation(this.duration);
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        protected virtual void PlayAnimation(float duration)
        {
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            this.stopwatch += Time.fixedDeltaTime;
            // The fire check runs before the exit check, so even when the delay equals the
            // duration the projectile fires in the same tick, before the state ends.
            if (this.stopwatch >= this.delayBeforeFiringProjectile && !this.firedProjectile)
            {
                this.firedProjectile = true;

                this.FireProjectile();
                // DoFireEffects is not gated by authority, so sound, recoil, muzzle flash and
                // bloom run on every instance of this state, while FireProjectile spawns only on
                // the authority.
                this.DoFireEffects();
            }
            // Only the authority requests the switch back to the main state.
            if (this.stopwatch >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }

        protected virtual void FireProjectile()
        {
            if (base.isAuthority)
            {
                Ray aimRay = base.GetAimRay();
                // Spawns 1.5 units above the model's MuzzleCore child, aimed along the aim ray,
                // with the crit decided by Util.CheckRoll on critStat.
                ProjectileManager.instance.FireProjectile(this.projectilePrefab, base.GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleCore").position + 1.5f*Vector3.up, Util.QuaternionSafeLookRotation(aimRay.direction), base.gameObject, this.damageStat * this.damageCoefficient, this.force, Util.CheckRoll(this.critStat, base.characterBody.master), DamageColorIndex.Default, null, -1f);
            }
        }

        protected virtual void DoFireEffects()
        {
            Util.PlaySound(this.attackSoundString, base.gameObject);
            // With recoilAmplitude a, the arguments are -2a, -3a, -a and a, and the default of 0
            // makes them all zero.
            base.AddRecoil(-2*this.recoilAmplitude, -3*this.recoilAmplitude, -1*this.recoilAmplitude, 1*this.recoilAmplitude);
            if (this.effectPrefab)
            {
                EffectManager.SimpleMuzzleFlash(this.effectPrefab, base.gameObject, this.targetMuzzle, false);
            }
            base.characterBody.AddSpreadBloom(this.bloom);
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // PrioritySkill means only interrupts of that priority or higher can cut the shot
            // short.
            return InterruptPriority.PrioritySkill;
        }
    }

    /// <summary>
    /// An aim-and-release utility: the indicator follows the aim each frame, releasing the utility
    /// key moves the user and leaves the state, and leaving the state sets off the blast.
    /// </summary>
    public class LunarUtility : BaseState
    {
        private GameObject aimSphere;
        private GameObject projectilePrefab;
        private Ray aimRay;
        private GameObject chargeEffectInstance;
        private Transform muzzleTransform;
        /// <summary>
        /// Blast radius in units, also used as the indicator's scale; the pull search in Explode
        /// uses radius + 5, which is 15 at the default.
        /// </summary>
        public float radius = 10f;
        /// <summary>
        /// Indicator placement range: if the raycast finds nothing within 50 units, the sphere is
        /// placed 50 units along the aim ray.
        /// </summary>
        private float maxDistance = 50f;
        /// <summary>
        /// Blast multiplier on damageStat, so with a damageStat of 12 the detonation deals 90 base
        /// damage.
        /// </summary>
        private float bombDamage =    7.5f;
        public override void OnEnter()
        {
            base.OnEnter();
            // Each entry creates its own copy of the Huntress rain indicator, and OnExit destroys
            // it, so this state owns the object.
            this.aimSphere = UnityEngine.Object.Instantiate<GameObject>(EntityStates.Huntress.ArrowRain.areaIndicatorPrefab);
            this.projectilePrefab = LunarExploder.LunarDot;
        }

       

        public override void Update()
        {
            base.Update();
            // Runs every rendered frame so the indicator tracks the aim smoothly, separately from
            // the fixed-step release check.
            UpdateAreaIndicator();
        }

        public override void OnExit()
        {
            // Explode runs only on the authority and only when the state ends, whether by release
            // or by an interrupt of Stun priority or above.
            if (base.isAuthority)
            {
                Explode();
            }
           
            // The indicator is destroyed after Explode because Explode reads its position for the
            // blast, the effects and the pull.
            EntityState.Destroy(this.aimSphere.gameObject);
            if (this.chargeEffectInstance)
            {
                EntityState.Destroy(this.chargeEffectInstance);
            }
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // justReleased is true only on the tick the utility key goes up, so holding the key
            // keeps the state alive and the indicator moving.
            if (base.isAuthority && base.inputBank.skill3.justReleased && base.isAuthority)
            {
                // Adds the offset from the body's core to the indicator onto rootMotion, moving
                // the user to the aimed point; SetNextStateToMain then triggers OnExit and the
                // detonation.
                base.characterMotor.rootMotion += aimSphere.transform.position - base.characterBody.corePosition;
                this.outer.SetNextStateToMain();
                return;
            }
        }

        private void UpdateAreaIndicator()
        {
            if (base.isAuthority)
            {
                // The scale is set from radius only on the authority, while the position below is
                // set on every instance.
                this.aimSphere.transform.localScale = new Vector3(radius,radius,radius);
            }
             aimRay = base.GetAimRay();
            RaycastHit raycastHit;
            // A hit on world geometry or on precise entity hurtboxes stops the ray; the sphere
            // then sits 1 unit above the hit point and is turned to face back along the aim ray.
            if (Physics.Raycast(base.GetAimRay(), out raycastHit, this.maxDistance, LayerIndex.world.mask | LayerIndex.entityPrecise.mask))
            {
                this.aimSphere.transform.position = raycastHit.point + Vector3.up;
                this.aimSphere.transform.up = raycastHit.normal;
                this.aimSphere.transform.forward = -aimRay.direction;
            }
            else
            {
                Ray ray = base.GetAimRay();
                Vector3 position = ray.origin + (maxDistance * ray.direction);
                this.aimSphere.transform.position = position;
                this.aimSphere.transform.up = raycastHit.normal;
                this.aimSphere.transform.forward = -aimRay.direction;
            }
        }
        /// <summary>
        /// Fires at the indicator with no falloff and zero base force, so every target inside
        /// radius takes the full damage, and it uses the Silent damage type.
        /// </summary>
        protected BlastAttack.Result detonate()
        {
            return new BlastAttack
            {
                attacker = base.gameObject,
                inflictor = base.gameObject,
                teamIndex = TeamComponent.GetObjectTeam(base.gameObject),
                baseDamage = this.damageStat * this.bombDamage,
                procCoefficient = 1.01f,
                damageType = DamageType.Silent,
                crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                position = this.aimSphere.transform.position,
                radius = radius,
                baseForce = 0f,
                falloffModel = BlastAttack.FalloffModel.None,
                attackerFiltering = AttackerFiltering.NeverHitSelf
            }.Fire();
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Stun priority keeps ordinary skill inputs from cutting the aim phase short.
            return InterruptPriority.Stun;
        }
        /// <summary>
        /// Called from OnExit on the authority, so the aim sphere must still exist when this runs.
        /// </summary>
        public void Explode()
        {
            detonate();
            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("prefabs/effects/NullifierExplosion"), new EffectData
            {
                origin = this.aimSphere.transform.position,
                scale = this.radius
            }, false);
            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/effects/LunarGolemDeath"), new EffectData
            {
                origin = this.aimSphere.transform.position,
                scale = this.radius
            }, true);
            // This effect is placed at the user's own position with the game's lunar exploder
            // death radius, unlike the two effects above, which sit at the indicator.
            EffectManager.SpawnEffect(EntityStates.LunarExploderMonster.DeathState.deathExplosionEffect, new EffectData
            {
                origin = base.transform.position,
                scale = EntityStates.LunarExploderMonster.DeathState.deathExplosionRadius
            }, true);

            // Writes the scale onto the shared LunarDot prefab's transform before firing.
            // LunarSpecial and LunarSecondary write 1.85 and 0.5 to the same prefab in their
            // OnEnter, so each spawned zone copies whichever scale was written last.
            this.projectilePrefab.GetComponent<ProjectileDotZone>().transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
            // The DoT zone spawns at the user's body transform, using damageStat as its damage,
            // with no force and no crit.
            ProjectileManager.instance.FireProjectile(projectilePrefab, base.characterBody.transform.position, base.characterBody.transform.rotation, base.gameObject, this.damageStat, 0f, false, DamageColorIndex.Default, null, -1);
           
            // The pull applies forces and buffs directly, so it runs only on the server.
            if (NetworkServer.active)
            {
                // Searches the default layer within radius + 5 units of the indicator, which is 15
                // at the default radius.
                Collider[] colliders = Physics.OverlapSphere(aimSphere.transform.position, radius+5, LayerIndex.defaultLayer.mask) ;
                for (int i = 0; i < colliders.Length; i++)
                {
                    // The user gains ArmorBuff2 for 5 seconds, and this call is made once for each
                    // collider found.
                    base.characterBody.AddTimedBuff(Buffs.ArmorBuff2, 5f);
                    HealthComponent targetHealth = colliders[i].GetComponent<HealthComponent>();
                    if (targetHealth)
                    {
                        TeamComponent targetTeam = targetHealth.GetComponent<TeamComponent>();
                        // Every team except the user's own is pulled.
                        if (targetTeam.teamIndex != base.teamComponent.teamIndex)
                        {

                            CharacterBody body = targetHealth.body;
                            if (body)
                            {
                                // The pull's direction and size come from the gap to the indicator
                                // times 5, so a body 4 units away gets a vector of length 20
                                // before the mass factor.
                                Vector3 pullForce = (aimSphere.transform.position - body.corePosition) * 5f;
                                CharacterMotor targetMotor = body.GetComponent<CharacterMotor>();
                                Rigidbody targetRigidbody = body.GetComponent<Rigidbody>();
                                float mass = 1f;
                                if (targetMotor)
                                {
                                    mass = targetMotor.mass;
                                }
                                else if (targetRigidbody)
                                {
                                    mass = targetRigidbody.mass;
                                }
                                // Mass is floored at 100 so that light bodies still get a strong
                                // pull: for a motor of mass 50, the length-20 vector becomes 2000.
                                if (mass < 100f) mass = 100f;
                                pullForce *= mass;
                                // Zero damage and a zero proc coefficient mean this DamageInfo
                                // carries only the pull force.
                                DamageInfo damageInfo = new DamageInfo
                                {
                                    attacker = base.gameObject,
                                    inflictor = base.gameObject,
                                    damage = 0f,
                                    damageColorIndex = DamageColorIndex.Default,
                                    damageType = DamageType.Generic,
                                    crit = false,
                                    dotIndex = DotController.DotIndex.None,
                                    force = pullForce,
                                    position = base.transform.position,
                                    procChainMask = new ProcChainMask(),
                                    procCoefficient = 0f,
                                };
                                // TakeDamageForce applies only the force, and the pulled body then
                                // gets the Nullified buff for 3 seconds.
                                body.healthComponent.TakeDamageForce(damageInfo, true, true);
                                body.AddTimedBuff(RoR2Content.Buffs.Nullified, 3);
                            }

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A one-tick special: on its first fixed update it fires effects, a DoT zone and a large blast
    /// centred on the user, then returns to the main state.
    /// </summary>
    public class LunarSpecial : BaseState
    {

        /// <summary>
        /// The blast deals 15 × damageStat, so a damageStat of 12 gives 180.
        /// </summary>
        public new float damageCoefficient = 15f;

        /// <summary>
        /// Used as the blast radius, the hurtbox search radius and the scale of the two main
        /// effects.
        /// </summary>
        public float radius = 25f;

        /// <summary>
        /// Only the effect scale for the small explosion drawn on each body found; it deals no
        /// damage itself.
        /// </summary>
        public float blastradius = 2.5f;

        public GameObject projectilePrefab;

        /// <summary>
        /// Static, so it holds the crab explosion prefab last read by any LunarSpecial instance.
        /// </summary>
        public static GameObject exploprefab;

        public override void OnEnter()
        {
            base.OnEnter();
            projectilePrefab = LunarExploder.LunarDot;
            // Sets the shared LunarDot prefab's scale to 1.85 before FixedUpdate fires it.
            projectilePrefab.GetComponent<ProjectileDotZone>().transform.localScale = new Vector3(1.85f,1.85f,1.85f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            
            
            
                // Effects, the DoT zone and the blast happen only on the authority, but
                // SetNextStateToMain below is not gated, so every instance leaves after one tick.
                if (base.isAuthority)
                {
                    Explode();
                    // Explode runs first, so the per-body effects are spawned before the blast is
                    // fired.
                    this.detonateAuthority();
                Util.PlaySound(EntityStates.GolemMonster.FireLaser.attackSoundString, base.gameObject);
            }
                this.outer.SetNextStateToMain();
            
            
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        private void Explode()
        {
            // A fresh VoidRaidCrab DeathState is built here only to read its explosionEffectPrefab
            // field.
            EntityStates.VoidRaidCrab.DeathState crabDeath = new EntityStates.VoidRaidCrab.DeathState();
            exploprefab = crabDeath.explosionEffectPrefab;
            EffectManager.SpawnEffect(crabDeath.explosionEffectPrefab, new EffectData
            {
                origin = base.transform.position,
                scale = radius
            }, true);
            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/effects/LunarGolemShieldCharge"), new EffectData
            {
                origin = base.transform.position,
                scale = radius
            }, false);

            ProjectileManager.instance.FireProjectile(projectilePrefab, base.characterBody.transform.position, base.characterBody.transform.rotation, base.gameObject, this.damageStat, 0f, false, DamageColorIndex.Default, null, -1);
            // Explode runs only on the authority, so this block needs a machine that is both
            // authority and server, such as the host's own character.
            if (NetworkServer.active && base.transform.position != null)
            {
                // The entityPrecise layer holds hurtboxes, so one body can appear several times
                // through its different colliders.
                Collider[] colliders = Physics.OverlapSphere(base.transform.position, radius, LayerIndex.entityPrecise.mask);
                // Sized to the collider count, which is the most distinct bodies possible, so
                // unused slots stay null.
                CharacterBody[] foundBodies = new CharacterBody[colliders.Length];
                int bodyCount = 0;
                for (int i = 0; i < colliders.Length; i++)
                {
                    CharacterBody body = Util.HurtBoxColliderToBody(colliders[i]);
                    // IndexOf searches only the first bodyCount entries that are filled, so each
                    // body is kept once and the user is left out.
                    if (body && body != base.characterBody && System.Array.IndexOf<CharacterBody>(foundBodies, body, 0, bodyCount) == -1)
                    {
                        foundBodies[bodyCount++] = body;
                    }
                }
                // Loops over the whole array, and the null check below skips the slots past
                // bodyCount.
                for (int j = 0; j < foundBodies.Length; j++)
                {
                    CharacterBody hitBody = foundBodies[j];
                    if (hitBody && hitBody.healthComponent)
                    {
                        EffectManager.SpawnEffect(crabDeath.explosionEffectPrefab, new EffectData
                        {
                            origin = hitBody.corePosition,
                            scale = blastradius
                        }, true);
                    }
                }
            }
        }

        /// <summary>
        /// Centred on the body core with no falloff and with NeverHitSelf, so every target hit
        /// within 25 units takes the full damage.
        /// </summary>
        protected BlastAttack.Result detonateAuthority()
        {
            return new BlastAttack
            {
                attacker = base.gameObject,
                inflictor = base.gameObject,
                teamIndex = TeamComponent.GetObjectTeam(base.gameObject),
                baseDamage = this.damageStat * this.damageCoefficient,
                crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                baseForce = 0f,
                procCoefficient = 1f,
                damageType = DamageType.Generic,
                position = base.characterBody.corePosition,
                radius = radius,
                falloffModel = BlastAttack.FalloffModel.None,
                attackerFiltering = AttackerFiltering.NeverHitSelf
            }.Fire();
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }

    /// <summary>
    /// A one-tick secondary: it fires a 10-unit stunning blast around the user, drops a small DoT
    /// zone and launches the user upward, then goes straight back to the main state.
    /// </summary>
    public class LunarSecondary : BaseState
    {

        /// <summary>
        /// The blast deals 5 × damageStat, so a damageStat of 12 gives 60.
        /// </summary>
        public new float damageCoefficient = 5f;

        public GameObject projectilePrefab;

        /// <summary>
        /// Passed as the blast's baseForce, so at 0 the blast pushes nothing.
        /// </summary>
        public float force = 0f;

        public override void OnEnter()
        {
            base.OnEnter();
            projectilePrefab = LunarExploder.LunarDot;
            // Shrinks the shared LunarDot prefab to 0.5 for this skill's zone.
            projectilePrefab.GetComponent<ProjectileDotZone>().transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (base.isAuthority)
            {
                // Explode comes before the blast, so the launch force is applied in the same tick
                // that the blast fires.
                Explode();
                this.detonateAuthority();
            }
            this.outer.SetNextStateToMain();
         
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        private void Explode()
        {
            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/effects/LunarGolemDeath"), new EffectData
            {
                origin = base.transform.position,
                scale = 10
            }, true);
           
            EffectManager.SpawnEffect(EntityStates.LunarExploderMonster.DeathState.deathExplosionEffect, new EffectData
            {
                origin = base.transform.position,
                scale = EntityStates.LunarExploderMonster.DeathState.deathExplosionRadius
            }, true);
            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("prefabs/effects/NullifierExplosion"), new EffectData
            {
                origin = base.transform.position,
                scale = 10
            }, true);

            ProjectileManager.instance.FireProjectile(projectilePrefab, base.characterBody.transform.position, base.characterBody.transform.rotation, base.gameObject, this.damageStat, 0f, false, DamageColorIndex.Default, null, -1);
            if (base.isAuthority)
            {
                if (base.characterMotor)
                {
                    // A grounded user gets 11000 upward force and an airborne one gets 6500, so a
                    // launch from the ground is the larger push.
                    if (base.characterMotor.isGrounded == true)
                    {
                        base.characterMotor.ApplyForce(new Vector3(0f, 11000f, 0f), false, false);
                    }
                    else
                    {
                        base.characterMotor.ApplyForce(new Vector3(0f, 6500f, 0f), false, false);
                    }
                }
            }
        }

        /// <summary>
        /// The fixed 10-unit radius matches the effect scale used in Explode; Stun1s stuns the
        /// targets hit, and NeverHitSelf spares the user.
        /// </summary>
        protected BlastAttack.Result detonateAuthority()
        {
            return new BlastAttack
            {
                attacker = base.gameObject,
                inflictor = base.gameObject,
                teamIndex = TeamComponent.GetObjectTeam(base.gameObject),
                baseDamage = this.damageStat * this.damageCoefficient,
                crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                baseForce = force,
                procCoefficient = 1f,
                damageType = DamageType.Stun1s,
                position = base.transform.position,
                radius = 10f,
                falloffModel = BlastAttack.FalloffModel.None,
                attackerFiltering = AttackerFiltering.NeverHitSelf
            }.Fire();
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
