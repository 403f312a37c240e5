/*
 * A self-centred nuke that runs for one tick. OnEnter picks and scales the LunarDot zone and
 * resets the per-target effect. The authority's first FixedUpdate plays the centre effects and a
 * sound and drops the zone. Where a server is active, it also bursts an effect on every other body
 * within 25 units. It then fires a 25-radius blast at the core position. exploprefab is static, so
 * every instance of this state shares it.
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
    public class LunarSpecial : BaseState
    {
        public GameObject projectilePrefab;

        /// <summary>
        /// Whichever instance last ran OnEnter or Explode decides the value all instances see.
        /// </summary>
        public static GameObject exploprefab;

        /// <summary>
        /// A base of 15 times damageStat: with damageStat 20 the blast deals 300.
        /// </summary>
        public float damageCoefficient = 15f;

        /// <summary>
        /// Serves as both the blast radius and the overlap radius for finding bodies, so the marked
        /// bodies and the damaged area match.
        /// </summary>
        public float radius = 25f;

        /// <summary>
        /// Scale of the bursts placed on each found body. The last of them is drawn 2.5 larger, at
        /// 12.5.
        /// </summary>
        public float blastradius = 10f;
        public override void OnEnter()
        {
            base.OnEnter();

            projectilePrefab = LunarExploder.LunarDot;

            projectilePrefab.GetComponent<ProjectileDotZone>().transform.localScale = new Vector3(1.85f, 1.85f, 1.85f);

            // Resetting this on each entry lets turning the black-explosion option off take effect
            // on the next use.
            exploprefab = LemPrefabs.LunGolDeath;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (base.isAuthority)
            {
                this.Explode();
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
            if (Loader.LunarBlackExplo.Value)
            {
                // The state instance is created only to read its explosion effect. The per-target
                // bursts below then use that effect instead of LunGolDeath.
                EntityStates.VoidRaidCrab.DeathState crabDeath = new EntityStates.VoidRaidCrab.DeathState();

                exploprefab = crabDeath.explosionEffectPrefab;
                EffectManager.SpawnEffect(crabDeath.explosionEffectPrefab, new EffectData
                {
                    origin = base.transform.position,
                    scale = radius
                }, true);
            }

            EffectManager.SpawnEffect(DeathState.deathExplosionEffect, new EffectData
            {
                origin = base.transform.position,
                scale = radius
            }, true);

            // Drawn at half radius, 12.5, and spawned without network transmission, unlike the
            // effects above.
            EffectManager.SpawnEffect(LemPrefabs.NullifierExlpo, new EffectData()
            {
                origin = base.transform.position,
                scale = radius / 2
            }, false);


            EffectManager.SpawnEffect(LemPrefabs.LunGolShieldCharge, new EffectData()
            {
                origin = base.transform.position,
                scale = radius
            }, false);

            Util.PlaySound(EntityStates.GolemMonster.FireLaser.attackSoundString, base.gameObject);

            ProjectileManager.instance.FireProjectile(this.projectilePrefab, base.characterBody.transform.position, base.characterBody.transform.rotation, base.gameObject, this.damageStat, 0f, false);

            // The overlap search and per-body bursts need an active server. A client authority
            // still fires the blast.
            if (NetworkServer.active)
            {
                // Only precise hurtbox colliders are found, so a body with several hurtboxes shows
                // up more than once here.
                Collider[] colliders = Physics.OverlapSphere(base.transform.position, this.radius, LayerIndex.entityPrecise.mask);
                // A body can own several hurtboxes. Only the first `bodyCount` entries are
                // searched, so each body is listed once and the user is skipped. Unfilled slots
                // stay null and are passed over below.
                CharacterBody[] foundBodies = new CharacterBody[colliders.Length];
                int bodyCount = 0;
                for (int i = 0; i < colliders.Length; i++)
                {
                    CharacterBody body = Util.HurtBoxColliderToBody(colliders[i]);
                    if (body && !(body == base.characterBody) && Array.IndexOf<CharacterBody>(foundBodies, body, 0, bodyCount) == -1)
                    {
                        foundBodies[bodyCount++] = body;
                    }
                }
                foreach (CharacterBody hitBody in foundBodies)
                {
                    // A body without a health component gets no bursts.
                    if (hitBody && hitBody.healthComponent)
                    {
                        EffectManager.SpawnEffect(exploprefab, new EffectData
                        {
                            origin = hitBody.corePosition,
                            scale = this.blastradius
                        }, true);

                        EffectManager.SpawnEffect(LemPrefabs.NullifierExlpo, new EffectData
                        {
                            origin = hitBody.corePosition,
                            scale = this.blastradius,
                        }, true);

                        EffectManager.SpawnEffect(DeathState.deathExplosionEffect, new EffectData
                        {
                            origin = hitBody.corePosition,
                            scale = this.blastradius + 2.5f,
                        }, true);
                    }
                }
            }
        }

        /// <summary>
        /// Centred on corePosition, while the centre effects use transform.position. With no
        /// falloff, every target within 25 units takes the full 15× damage.
        /// </summary>
        protected BlastAttack.Result detonateAuthority()
        {
            BlastAttack blastAttack = new BlastAttack();
            blastAttack.attacker = base.gameObject;
            blastAttack.inflictor = base.gameObject;
            blastAttack.teamIndex = TeamComponent.GetObjectTeam(base.gameObject);
            blastAttack.baseDamage = damageStat * this.damageCoefficient;
            blastAttack.crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master);
            blastAttack.baseForce = 0;
            blastAttack.procCoefficient = 1;
            blastAttack.damageType = DamageType.Generic;
            blastAttack.position = base.characterBody.corePosition;
            blastAttack.radius = this.radius;
            blastAttack.falloffModel = BlastAttack.FalloffModel.None;
            blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
            return blastAttack.Fire();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
