/*
 * Main state for the LunarExploder body that arms a two-second pre-explosion effect once health
 * drops low, then detonates. The blast plays large explosion effects. On the server, it also drops
 * a damage zone on each non-player body with a collider inside a 100-unit sphere and cripples that
 * body. deathPreExplosionInstance acts as the armed flag and stopWatch as its timer, and a
 * 60-second ExplodeBuff stops rearming until it expires.
 */
using System;
using UnityEngine;
using RoR2;
using UnityEngine.Networking;
using EntityStates;
using EntityStates.LunarExploderMonster;
using R2API;
using RoR2.Projectile;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Lemurian
	{
    public class LunarExploderMain : GenericCharacterMain
		{
        private float stopWatch = 0f;
        private GameObject deathPreExplosionInstance = null;
        public GameObject projectilePrefab;
        private Transform muzzleTransform;
        private Animator animator;
        public static GameObject exploprefab;

        public override void OnEnter()
		{
                base.OnEnter();
                animator = GetModelAnimator();
        }

        public override void Update()
		{
                base.Update();
            // The comparison is exact and case-sensitive, so only the string false turns the
            // sprint animation off.
            if (LunarExploder.sprintingenabled.Value == "false")
            {
                animator.SetBool("isSprinting", false);
            }
        }


		public override void FixedUpdate()
			{
            base.FixedUpdate();
            // Example: health goes low at time t, the effect arms, the blast fires at t + 2 s, and
            // rearming becomes possible from t + 62 s if health is still low.
            if (base.characterBody.healthComponent.isHealthLow && !deathPreExplosionInstance && !base.characterBody.HasBuff(Buffs.ExplodeBuff)) {
                    this.muzzleTransform = base.FindModelChild(DeathState.muzzleName);

                    this.deathPreExplosionInstance = UnityEngine.Object.Instantiate<GameObject>(DeathState.deathPreExplosionVFX, this.muzzleTransform.position, this.muzzleTransform.rotation);
                    this.deathPreExplosionInstance.transform.parent = this.muzzleTransform;
                    this.deathPreExplosionInstance.transform.localScale = Vector3.one * DeathState.deathExplosionRadius;
                    ScaleParticleSystemDuration scaleDuration = this.deathPreExplosionInstance.GetComponent<ScaleParticleSystemDuration>();
                    if (scaleDuration)
                    {
                        // Matches the particle duration to the 2-second timer below, so the effect
                        // plays out over the wait.
                        scaleDuration.newDuration = 2f;
                    }
             }
            if (deathPreExplosionInstance)
            {   
                this.stopWatch += Time.fixedDeltaTime;
                if (this.stopWatch >= 2f){
                    // A throwaway VoidRaidCrab death state is created only to read its explosion
                    // prefab. The prefab is then kept in the static field for the per-target
                    // effects.
                    EntityStates.VoidRaidCrab.DeathState voidRaidCrabDeath = new EntityStates.VoidRaidCrab.DeathState();
                    exploprefab = voidRaidCrabDeath.explosionEffectPrefab;
                    RoR2.EffectManager.SpawnEffect(exploprefab, new EffectData { origin = base.transform.position, scale = 100f }, true);
                    RoR2.EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/effects/LunarGolemShieldCharge"), new EffectData { origin = base.transform.position, scale = 100f }, false);

                    // Targets are gathered and hit only where NetworkServer is active, while the
                    // effects above are spawned in every case.
                    if (NetworkServer.active) {
                        Collider[] colliders = Physics.OverlapSphere(base.characterBody.corePosition, 100f, LayerIndex.defaultLayer.mask);
                        for (int i = 0; i < colliders.Length; i++)
                        {
                            HealthComponent targetHealth = colliders[i].GetComponent<HealthComponent>();
                            if (targetHealth)
                            {
                                TeamComponent targetTeam = targetHealth.GetComponent<TeamComponent>();
                                // Only the Player team is excluded, so bodies of every other team
                                // are hit.
                                if (targetTeam.teamIndex != TeamIndex.Player){
                                    CharacterBody targetBody = targetHealth.body;
                                    if (targetBody){
                                        projectilePrefab = LunarExploder.LunarDot;
                                        // This scale is set on the shared LunarDot prefab itself,
                                        // so zones spawned from it take the half scale.
                                        projectilePrefab.GetComponent<ProjectileDotZone>().transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                                        ProjectileManager.instance.FireProjectile(LunarExploder.LunarDot, targetBody.transform.position, targetBody.transform.rotation, base.gameObject, this.damageStat, 0f, false, DamageColorIndex.Default, null, -1f);
                                        RoR2.EffectManager.SpawnEffect(exploprefab, new EffectData { origin = targetBody.transform.position, scale = 2.5f }, true);
                                        targetBody.AddTimedBuff(RoR2Content.Buffs.Cripple, 10f);
                                    }
                                }
                            }
                        }
                    }
                    // The buff blocks rearming for 60 s. Destroying the instance and zeroing
                    // stopWatch leave the state ready for the next arming.
                    base.characterBody.AddTimedBuff(Buffs.ExplodeBuff, 60);
                    Destroy(deathPreExplosionInstance);           
                    stopWatch = 0;
                }
            }
		}
		public override void OnExit()
			{
            base.OnExit();
			}
		}
}
