/*
 * A ground-targeted blast. Each rendered frame moves a marker to where the aim ray meets world or
 * hurtbox geometry and records that point. FixedUpdate counts time until the duration, scaled by
 * attack speed, has passed. The authority then fires a 7.5-radius blast at the recorded point,
 * spawns two effects there and returns to the main state. Releasing the primary input before that
 * leaves without firing. OnEnter creates the marker and OnExit destroys it, and Update relies on
 * it existing in between.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using RoR2.CharacterAI;
using EntityStates;
using EntityStates.LunarExploderMonster;
using RoR2.Projectile;

namespace Lemurian
{
    public class LunarPrimary : BaseState
    {

        public GameObject projectilePrefab = LunarExploder.LunarPrimProjectile;

        public GameObject effectPrefab;

        public float force;

        /// <summary>
        /// Multiplier on damageStat in detonate: with damageStat 12 the blast deals a base 24.
        /// </summary>
        public float damageCoefficient = 2f;

        public float minSpread;

        public float maxSpread;
        /// <summary>
        /// OnEnter divides this by attackSpeedStat, so at attack speed 1.5 the fuse lasts 0.5
        /// seconds.
        /// </summary>
        public float baseDuration = 0.75f;

        public float recoilAmplitude;

        public string attackSoundString;

        public float projectilePitchBonus;

        public string targetMuzzle;

        public float bloom;

        /// <summary>
        /// Seconds since OnEnter. FixedUpdate advances it and compares it against duration.
        /// </summary>
        private float stopwatch;
        private float duration;
        public float baseDelayBeforeFiringProjectile = 0.35f;
        private float delayBeforeFiringProjectile;

        GameObject aimSphere;
        /// <summary>
        /// updateAreaIndicator writes this every frame, and detonate and the effects read it, so
        /// the blast lands where the marker last was.
        /// </summary>
        private Vector3 explosionPosition;

        public override void OnEnter()
        {
            base.OnEnter();
            this.stopwatch = 0f;
            this.duration = this.baseDuration / this.attackSpeedStat;
            this.delayBeforeFiringProjectile = this.baseDelayBeforeFiringProjectile / this.attackSpeedStat;
            // A new marker instance is made on each entry, and OnExit destroys it.
            aimSphere = UnityEngine.Object.Instantiate<GameObject>(LemPrefabs.LunDicator);

            // The setting only changes visibility: a marker at zero scale still tracks the aim and
            // still sets explosionPosition.
            if (Loader.LunarAimBubble.Value)
            {
                aimSphere.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
            }
            else
            {
                aimSphere.transform.localScale = new Vector3(0f, 0f, 0f);
            }
        }


        public override void OnExit()
        {
            // Unity's overloaded bool check also reads an already destroyed object as false.
            if (aimSphere)
            {
                EntityState.Destroy(aimSphere.gameObject);
            }
            base.OnExit();
        }

        private void updateAreaIndicator()
        {
            float maxDistance = 1000f;

            Ray aimRay = base.GetAimRay();

            // Only world and precise hurtbox layers stop the ray, up to 1000 units. The hit point
            // is raised one unit so the marker sits above the surface.
            if (Physics.Raycast(aimRay, out RaycastHit raycastHit, maxDistance, LayerIndex.world.mask | LayerIndex.entityPrecise.mask))
            {
                this.aimSphere.transform.position = raycastHit.point + Vector3.up;
                this.aimSphere.transform.up = raycastHit.normal;
                // Assigning forward after up replaces the rotation taken from the normal, so the
                // marker ends up facing back along the aim.
                this.aimSphere.transform.forward = -base.GetAimRay().direction;
                // The blast point follows the marker, on a hit as on a miss.
                this.explosionPosition = raycastHit.point + Vector3.up;
            }
            else
            {
                Ray ray = base.GetAimRay();
                // On a miss the marker goes to the ray's far end, 1000 units from its origin.
                Vector3 position = ray.origin + maxDistance * ray.direction;

                this.aimSphere.transform.position = position;
                this.aimSphere.transform.up = raycastHit.normal;
                this.aimSphere.transform.forward = -base.GetAimRay().direction;
                this.explosionPosition = position;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            this.stopwatch += Time.fixedDeltaTime;
            // Only the authority detonates. The release branch below can still end the state on
            // any instance.
            if (this.stopwatch >= this.duration && base.isAuthority)
            {
                this.detonate();

                // Both effects use scale 7.5, the same as the blast radius in detonate.
                EffectManager.SpawnEffect(LemPrefabs.NullifierExlpo, new EffectData
                {
                    origin = this.explosionPosition,
                    scale = 7.5f
                }, true);

                EffectManager.SpawnEffect(DeathState.deathExplosionEffect, new EffectData
                {
                    origin = this.explosionPosition,
                    scale = 7.5f
                }, true);

                this.outer.SetNextStateToMain();
            }

            else if(base.inputBank.skill1.justReleased)
            {
                this.outer.SetNextStateToMain();
            }
        }


        public override void Update()
        {
            base.Update();

            // Runs every rendered frame, so the marker keeps up with the aim between physics
            // ticks.
            this.updateAreaIndicator();
        }


        /// <summary>
        /// Builds a flat blast with no falloff, no force and proc coefficient 1, tagged with the
        /// Primary damage source.
        /// </summary>
        protected BlastAttack.Result detonate()
        {
            BlastAttack blastAttack = new BlastAttack();
            blastAttack.attacker = base.gameObject;
            blastAttack.inflictor = base.gameObject;
            blastAttack.teamIndex = TeamComponent.GetObjectTeam(base.gameObject);
            blastAttack.baseDamage = damageStat * this.damageCoefficient;
         
            blastAttack.crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master);
            blastAttack.baseForce = 0;
            blastAttack.procCoefficient = 1;
            blastAttack.damageType = new DamageTypeCombo
            {
                damageType = DamageType.Generic,
                damageSource = DamageSource.Primary,
            };
            blastAttack.position = this.explosionPosition;
            blastAttack.radius = 7.5f;
            blastAttack.falloffModel = BlastAttack.FalloffModel.None;
            blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
            return blastAttack.Fire();
        }

        /// <summary>
        /// Another state needs at least PrioritySkill to interrupt this one while it is aiming.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
