/*
 * OnEnter creates the marker and an aura camera request, and OnExit releases both. Update re-aims
 * the marker every frame, up to 75 units away. FixedUpdate acts only when the authority sees the
 * utility input released. Because the blast, zone and pull run in OnExit, they fire however the
 * state ends, and only a Death-priority interrupt can end it early.
 */
using System;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using RoR2.Skills;
using EntityStates;
using EntityStates.LunarExploderMonster;
using RoR2.Projectile;
using RoR2.Audio;

namespace Lemurian
{
    /// <summary>
    /// Targeted skill held on the utility input. While held, an aura camera and a 10-unit marker
    /// follow the aim. On release, the body is moved to the marker. OnExit then blasts there, pulls
    /// nearby bodies of other teams toward it, nullifies them and armors the user.
    /// </summary>
    public class LunarUtility : BaseState
    {
        private GameObject aimSphere;
        /// <summary>
        /// Radius of the marker and the blast. Plus 5, it is also the pull search radius, so 10
        /// gives a 15-unit pull.
        /// </summary>
        public float radius = 10f;
        /// <summary>
        /// Raycast reach. On a miss the marker sits exactly 75 units along the aim.
        /// </summary>
        private float maxDistance = 75f;
        private GameObject projectilePrefab;
        private Ray aimRay;
        /// <summary>
        /// Coefficient on damageStat: with damageStat 10 the blast deals 75.
        /// </summary>
        private float bombDamage = 7.5f;
        public override void OnEnter()
        {
            base.OnEnter();

            aimSphere = UnityEngine.Object.Instantiate<GameObject>(LemPrefabs.LunDicator);

            projectilePrefab = LunarExploder.LunarDot;

            if (base.cameraTargetParams)
            {
                // Held until OnExit disposes it.
                this.aimRequest = base.cameraTargetParams.RequestAimType(CameraTargetParams.AimType.Aura);
            }
        }

        CameraTargetParams.AimRequest aimRequest;
        public override void Update()
        {
            base.Update();

            this.UpdateAreaIndicator();
        }

        public override void OnExit()
        {
            if (base.isAuthority)
            {
                Explode();
            }

            // Destroyed after Explode, because Explode still reads the marker position.
            EntityState.Destroy(aimSphere.gameObject);
            CameraTargetParams.AimRequest aimRequest = this.aimRequest;
            // Stays null when the body had no camera target params in OnEnter.
            if (aimRequest != null)
            {
                aimRequest.Dispose();
            }

            base.OnExit();
        }

        public override void FixedUpdate()
        {

            base.FixedUpdate();
            if (base.isAuthority && base.inputBank.skill3.justReleased && base.isAuthority)
            {
                // Adds the whole core-to-marker offset as root motion, so the body moves to the
                // marker. The blast in OnExit is placed at the marker, not the body, so it does
                // not depend on when this move is applied.
                base.characterMotor.rootMotion += this.aimSphere.transform.position - base.characterBody.corePosition;
                this.outer.SetNextStateToMain();
                return;
            }
        }

        private void UpdateAreaIndicator()
        {
            if (base.isAuthority)
            {
                // Only the authority sets the scale, so other instances keep the prefab's scale.
                this.aimSphere.transform.localScale = new Vector3(this.radius, this.radius, this.radius);
            }

            this.aimRay = base.GetAimRay();
            Ray aimRay = base.GetAimRay();

            // Same placement as the primary's marker: the hit point plus one unit, or the ray's
            // far end on a miss.
            if (Physics.Raycast(aimRay, out RaycastHit raycastHit, this.maxDistance, LayerIndex.world.mask | LayerIndex.entityPrecise.mask))
            {
                this.aimSphere.transform.position = raycastHit.point + Vector3.up;
                this.aimSphere.transform.up = raycastHit.normal;
                this.aimSphere.transform.forward = -this.aimRay.direction;
            }
            else
            {
                Ray ray = base.GetAimRay();
                Vector3 position = ray.origin + this.maxDistance * ray.direction;

                this.aimSphere.transform.position = position;
                this.aimSphere.transform.up = raycastHit.normal;
                this.aimSphere.transform.forward = -this.aimRay.direction;
            }
        }

        protected BlastAttack.Result detonate()
        {
            BlastAttack blastAttack = new BlastAttack();
            blastAttack.attacker = base.gameObject;
            blastAttack.inflictor = base.gameObject;
            blastAttack.teamIndex = TeamComponent.GetObjectTeam(base.gameObject);
            blastAttack.baseDamage = damageStat * this.bombDamage;

            // Proc coefficient 1.01, and BlightOnHit blights each target hit.
            blastAttack.procCoefficient = 1.01f;
            blastAttack.damageType = DamageType.BlightOnHit;
            blastAttack.crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master);
            blastAttack.position = this.aimSphere.transform.position;
            blastAttack.radius = this.radius;

            blastAttack.baseForce = 0;

            blastAttack.falloffModel = BlastAttack.FalloffModel.None;
            blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
            return blastAttack.Fire();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }

        public void Explode()
        {
            this.detonate();

            EffectManager.SpawnEffect(LemPrefabs.NullifierExlpo, new EffectData
            {
                origin = this.aimSphere.transform.position,
                scale = this.radius
            }, false);

            EffectManager.SpawnEffect(LemPrefabs.LunGolDeath, new EffectData
            {
                origin = this.aimSphere.transform.position,
                scale = this.radius - 2.5f
            }, true);

            EffectManager.SpawnEffect(DeathState.deathExplosionEffect, new EffectData
            {
                origin = this.aimSphere.transform.position,
                scale = this.radius
            }, true);

            // Scaling right before firing puts the 0.85 size in place, whatever another skill set
            // last.
            projectilePrefab.GetComponent<ProjectileDotZone>().transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);

            // Dropped at the marker but rotated like the body.
            ProjectileManager.instance.FireProjectile(this.projectilePrefab, aimSphere.transform.position, base.characterBody.transform.rotation, base.gameObject, this.damageStat, 0f, false);

            if (NetworkServer.active)
            {
                // Searches the default layer over radius + 5 = 15 units, wider than the 10-unit
                // blast, so bodies just outside the blast are also pulled.
                Collider[] colliders = Physics.OverlapSphere(this.aimSphere.transform.position, this.radius + 5f, LayerIndex.defaultLayer.mask);
                for (int i = 0; i < colliders.Length; i++)
                {
                    // The user's 5-second armor buff is added once for each collider found,
                    // whether or not that collider belongs to a target.
                    base.characterBody.AddTimedBuff(Buffs.ArmorBuff2, 5f);
                    HealthComponent targetHealth = colliders[i].GetComponent<HealthComponent>();
                    if (targetHealth)
                    {
                        TeamComponent targetTeam = targetHealth.GetComponent<TeamComponent>();
                        if(targetTeam.teamIndex != base.teamComponent.teamIndex)
                        {
                        CharacterBody body = targetHealth.body;
                        if (body)
                        {
                            // The pull is five times the vector to the marker, then scaled by mass
                            // with a floor of 100. A 40-mass target 6 units away gets 6 × 5 × 100
                            // = 3000 force.
                            Vector3 pullForce = (this.aimSphere.transform.position - body.corePosition) * 5f;

                            CharacterMotor targetMotor = body.GetComponent<CharacterMotor>();
                            Rigidbody targetRigidbody = body.GetComponent<Rigidbody>();
                            float mass = 1f;
                            if (targetMotor)
                                mass = targetMotor.mass;
                            else if (targetRigidbody)
                                mass = targetRigidbody.mass;
                            if (mass < 100f)
                                mass = 100f;
                            pullForce *= mass;

                            // Zero damage and zero proc coefficient, so this hit only carries the
                            // pull force.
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
                                procChainMask = default(ProcChainMask),
                                procCoefficient = 0f
                            };
                            // Applies only the force from damageInfo, without going through the
                            // damage path.
                            body.healthComponent.TakeDamageForce(damageInfo, true, true);

                            // Nullified for 3 seconds after the pull.
                            body.AddTimedBuff(RoR2Content.Buffs.Nullified, 3f);
                        }
                        }
                    }
                }
            }
        }
    }
}
