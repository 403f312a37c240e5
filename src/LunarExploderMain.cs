/*
 * Character state that keeps normal movement and, once health is low, arms a timed burst. A
 * warning effect plays at the muzzle for two seconds, then the server hits each body within 100
 * units whose team differs from this body's with a damage zone and Cripple. An ExplodeBuff applied
 * after each burst stops the state from arming again until the buff expires. OnEnter and OnExit
 * pair up a crosshair override and an aim-indicator object.
 */
using EntityStates.LunarExploderMonster;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;

namespace Lemurian
{
    public class LunarExploderMain : EntityStates.GenericCharacterMain
    {
        /// <summary>
        /// Seconds counted while the warning effect exists; reset to 0 after each burst so the next
        /// arming starts a fresh two-second count.
        /// </summary>
        private float stopWatch = 0f;

        /// <summary>
        /// Non-null while a burst is armed; its existence both drives the timer in FixedUpdate and
        /// blocks a second warning effect from spawning.
        /// </summary>
        private GameObject deathPreExplosionInstance;

        private Transform muzzleTransform;

        private Animator animator;

        public GameObject projectilePrefab;

        /// <summary>
        /// Static, so every instance shares it; it is filled at the first burst and reused for the
        /// small per-target effect in the same burst.
        /// </summary>
        public static GameObject exploprefab;

        private GameObject aimSphere;

        /// <summary>
        /// Kept so OnExit can dispose it and hand the crosshair back.
        /// </summary>
        private CrosshairUtils.OverrideRequest crosshairOverrideRequest;



        public override void OnEnter()
        {
            base.OnEnter();

            // Override at Skill priority, in force from entry until OnExit disposes the request.
            crosshairOverrideRequest = CrosshairUtils.RequestOverrideForBody(base.characterBody, LemPrefabs.LunarChPrefab, CrosshairUtils.OverridePriority.Skill);


            animator = base.GetModelAnimator();

            // Spawned with no parent, scaled to 2.5 on each axis and destroyed in OnExit.
            aimSphere = UnityEngine.Object.Instantiate(LemPrefabs.LemDicator);

            aimSphere.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);



        }

        public override void Update()
        {

            base.Update();

            // While the config disables sprinting and the body reports sprinting, the animator
            // flag is cleared on every frame, after base.Update has run.
            if (!LunarExploder.sprintingenabled.Value
                && characterBody.isSprinting)
            {

                animator.SetBool("isSprinting", false);

            }

        }


        public override void FixedUpdate()
        {
            base.FixedUpdate();


            // Arms only when all three hold: low health, no warning effect already alive, and no
            // ExplodeBuff still running from the last burst.
            if (characterBody.healthComponent.isHealthLow && !deathPreExplosionInstance && !characterBody.HasBuff(Buffs.ExplodeBuff))
            {
                muzzleTransform = FindModelChild(DeathState.muzzleName);

                // Parented to the muzzle so the warning follows the body during the countdown.
                deathPreExplosionInstance = Object.Instantiate(DeathState.deathPreExplosionVFX, muzzleTransform.position, muzzleTransform.rotation);

                deathPreExplosionInstance.transform.parent = muzzleTransform;

                deathPreExplosionInstance.transform.localScale = Vector3.one * DeathState.deathExplosionRadius;

                ScaleParticleSystemDuration scaleDuration = deathPreExplosionInstance.GetComponent<ScaleParticleSystemDuration>();
                if (scaleDuration)
                {
                    // Two seconds matches the stopwatch threshold below, so the particles last for
                    // the whole countdown.
                    scaleDuration.newDuration = 2f;
                }
            }

            if (deathPreExplosionInstance)
            {
                // Counts fixed steps; for example, with a 0.02 s step the burst fires on the 100th
                // step after arming.
                stopWatch += Time.fixedDeltaTime;

                if (stopWatch >= 2f)
                {



                    // Built only to read its explosion effect prefab.
                    var voidRaidCrabDeath = new EntityStates.VoidRaidCrab.DeathState();
                    exploprefab = voidRaidCrabDeath.explosionEffectPrefab;

                    // Passing true sends the effect to clients; the shield-charge effect below
                    // passes false and is spawned only where this code runs.
                    EffectManager.SpawnEffect(exploprefab, new EffectData
                    {
                        origin = base.transform.position,
                        scale = 100f

                    }, true);


                    EffectManager.SpawnEffect(LemPrefabs.LunGolShieldCharge, new EffectData
                    {
                        origin = base.transform.position,
                        scale = 100f

                    }, false);

                    // Projectiles and buffs on targets are applied on the server only, while the
                    // effects above run wherever this state runs.
                    if (NetworkServer.active)
                    {


                        Vector3 burstCenter = base.characterBody.corePosition;

                        float burstRadius = 100f;

                        // Only colliders on the default layer within 100 units of the core
                        // position are checked; those without a HealthComponent are skipped.
                        Collider[] colliders = Physics.OverlapSphere(burstCenter, burstRadius, LayerIndex.defaultLayer.mask);

                        for (int i = 0; i < colliders.Length; i++)
                        {
                            HealthComponent targetHealth = colliders[i].GetComponent<HealthComponent>();
                            if (targetHealth)
                            {

                                TeamComponent targetTeam = targetHealth.GetComponent<TeamComponent>();

                                // Every team except the body's own is affected, including neutral ones.
                                if (targetTeam.teamIndex != base.teamComponent.teamIndex)
                                {
                                    CharacterBody targetBody = targetHealth.body;
                                    if (targetBody)
                                    {



                                        projectilePrefab = LunarExploder.LunarDot;

                                        // This sets the scale on the shared prefab itself, so
                                        // every later LunarDot spawn uses 0.5.
                                        projectilePrefab.GetComponent<RoR2.Projectile.ProjectileDotZone>().transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                                        // The zone is owned by this body, deals damageStat,
                                        // applies zero force and never crits.
                                        RoR2.Projectile.ProjectileManager.instance.FireProjectile(LunarExploder.LunarDot, targetBody.transform.position, targetBody.transform.rotation, base.gameObject, damageStat, 0f, false, DamageColorIndex.Default);

                                        EffectManager.SpawnEffect(exploprefab, new EffectData
                                        {
                                            origin = targetBody.transform.position,
                                            scale = 2.5f

                                        }, true);

                                        // Cripple lasts 10 seconds on each hit body.
                                        targetBody.AddTimedBuff(RoR2Content.Buffs.Cripple, 10f);

                                    }

                                }
                            }
                        }



                    }


                    // The arming check above tests this buff, so no new warning starts for 60
                    // seconds even if health stays low.
                    characterBody.AddTimedBuff(Buffs.ExplodeBuff, 60f);
                    // Destroying the effect ends the timer block from the next step; the stopwatch
                    // is reset so the next arming counts from zero.
                    Destroy(deathPreExplosionInstance);

                    stopWatch = 0f;

                }
            }



        }

        public override void OnExit()
        {
            // Disposed before base.OnExit so the override ends when the state does.
            crosshairOverrideRequest.Dispose();
            if (aimSphere)
            {
                Destroy(aimSphere);
            }

            base.OnExit();


        }
    }
}
