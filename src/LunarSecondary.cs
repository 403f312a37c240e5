/*
 * A self-centred burst that lasts one tick. OnEnter picks the LunarDot projectile and shrinks its
 * zone. The first FixedUpdate on the authority spawns three effects, drops the zone at the body,
 * launches the body upward and fires a 10-radius stunning blast. Every instance asks for the main
 * state on that same first tick.
 */
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using RoR2.CharacterAI;
using EntityStates;
using EntityStates.LunarExploderMonster;
using RoR2.Projectile;

namespace Lemurian
{
    public class LunarSecondary : BaseState
    {
        public GameObject projectilePrefab;
        public float damageCoefficient = 5f;
        public float force = 0f;

        public override void OnEnter()
        {
            base.OnEnter();

            this.projectilePrefab = LunarExploder.LunarDot;
            // This scales the referenced prefab object itself, so later spawns from it use
            // whatever scale was set last. LunarSpecial sets 1.85 and LunarUtility sets 0.85.
            this.projectilePrefab.GetComponent<ProjectileDotZone>().transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (base.isAuthority)
            {
                this.Explode();
                this.detonateAuthority();
            }

            // This sits outside the authority block, so instances without authority also leave at
            // once.
            this.outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        private void Explode()
        {
			EffectManager.SpawnEffect(LemPrefabs.LunGolDeath, new EffectData
            {
				origin = base.transform.position,
                scale = 10f
            }, true);

            EffectManager.SpawnEffect(DeathState.deathExplosionEffect, new EffectData
            {
                origin = base.transform.position,
                scale = DeathState.deathExplosionRadius
            }, true);
            EffectManager.SpawnEffect(LemPrefabs.NullifierExlpo, new EffectData
            {
                origin = base.transform.position,
                scale = 10f
            }, true);

            // The zone spawns at the body's position and rotation and carries damageStat, with no
            // force and no crit.
            ProjectileManager.instance.FireProjectile(this.projectilePrefab, base.characterBody.transform.position, base.characterBody.transform.rotation, base.gameObject, this.damageStat, 0f, false);

            if (base.isAuthority && base.characterMotor)
            {
                // A grounded body gets the larger upward push, 11000 against 8000 in the air.
                if(base.characterMotor.isGrounded)
                    base.characterMotor.ApplyForce(new Vector3(0, 11000f, 0), false, false);
                else
                    base.characterMotor.ApplyForce(new Vector3(0, 8000f, 0), false, false);
            }
        }

       /// <summary>
       /// The same flat blast as the other lunar skills, but centred on the body with radius 10 and
       /// Stun1s, so every enemy inside is stunned.
       /// </summary>
       protected BlastAttack.Result detonateAuthority()
        {
            BlastAttack blastAttack = new BlastAttack();
            blastAttack.attacker = base.gameObject;
            blastAttack.inflictor = base.gameObject;
            blastAttack.teamIndex = TeamComponent.GetObjectTeam(base.gameObject);
            blastAttack.baseDamage = damageStat * this.damageCoefficient;
            blastAttack.crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master);
            blastAttack.baseForce = force;
            blastAttack.procCoefficient = 1;
            blastAttack.damageType = DamageType.Stun1s;
            blastAttack.position = base.transform.position;
            blastAttack.radius = 10;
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
