/*
 * Drives the elder form's special, a three-second flame breath. OnEnter scales the short entry and
 * exit phases by attack speed, makes the body heavy, swaps the crosshair and starts the animation.
 * FixedUpdate opens the flame window after the entry phase and spawns the flame effect once. Then,
 * at up to 25 ticks a second, it re-aims the effect while the authority fires a short-range bullet
 * and two random blasts around the body. The authority leaves after the entry, flame and exit
 * phases or when the special key is released, and OnExit removes the effect, fires a wide closing
 * blast and restores mass and crosshair.
 */
using EntityStates;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using R2API;
using RoR2.Projectile;
using RoR2.UI;

namespace Lemurian
{    

    public class ElderLemurianSpecial : BaseState
    {

        /// <summary>
        /// Static, so OnEnter's assignment from LemPrefabs.FlameEffect applies to every instance;
        /// DoFlameEffects instantiates it.
        /// </summary>
        public static GameObject flamethrowerEffectPrefab;
        public static GameObject impactEffectPrefab;
        public static float baseEntryDuration = 0.1f;                           //All base duration attributes for different attack phases
        public static float baseExitDuration = 0.15f;
        public static float baseFlamethrowerDuration = 1f;
        public static float maxDistance;
        public static float radius;
        public static float totalDamageCoefficient = 0.5f;      //Damage Coefficient
        public static float force = 20f;                        // Repulsion Force
        private float tickFrequency;                            // Ticks = blasts and firebullets fired
        public static string startAttackSoundString;            //SFX to start when entering phase
        public static string endAttackSoundString;             //SFX for when skill ends, sound is sucked into vortex
        public static float maxSpread;                          // How spread of the bullets are
        private float tickDamageCoefficient;
        /// <summary>
        /// Carries the time left over between flame ticks, so the 1/25-second spacing does not
        /// drift.
        /// </summary>
        private float flamethrowerStopwatch;
        private float stopwatch;
        private float entryDuration;
        private float exitDuration;
        private float flamethrowerDuration;
        /// <summary>
        /// True only inside the flame window. It gates both the one-time effect spawn and the
        /// per-tick attacks.
        /// </summary>
        private bool hasBegunFlamethrower;
        private ChildLocator childLocator;
        private Transform muzzleTransform;
        private GameObject flamethrowerEffectInstance;
        public static int igniter;
        private GameObject defaultCrosshairPrefab;                               //sets crosshair onto normal default
        private CrosshairUtils.OverrideRequest crosshairOverrideRequest;


        static public Vector3 positioner;                                               //Both of these are positions where bullets fire, one close, one far for 3D spread.
        static public Vector3 positioner2;



        public override void OnEnter()
        {
            
            
            base.OnEnter();
            this.crosshairOverrideRequest = CrosshairUtils.RequestOverrideForBody(base.characterBody, LemPrefabs.LemSpecialCh, CrosshairUtils.OverridePriority.Skill);
            this.stopwatch = 0f;
            this.entryDuration = ElderLemurianSpecial.baseEntryDuration / this.attackSpeedStat;
            this.exitDuration = ElderLemurianSpecial.baseExitDuration / this.attackSpeedStat;
            // The flame phase is fixed at 3 seconds and ignores attack speed, unlike entry and
            // exit. At attackSpeedStat 2 the whole skill lasts 0.05 + 3 + 0.075 = 3.125 seconds.
            this.flamethrowerDuration = 3f;                                                                          //FlamethrowerDura
            this.tickFrequency = 25f;                                                                                //TickFrequency
            base.characterBody.GetComponent<CharacterMotor>().mass = 1500f;                                          //Mass Heavier then Normal so don't knock back
            Transform modelTransform = base.GetModelTransform();

            if (modelTransform)     //Standard attack start procedure
            {
                this.childLocator = modelTransform.GetComponent<ChildLocator>();
                modelTransform.GetComponent<AimAnimator>().enabled = true;
            }
            this.tickDamageCoefficient = ElderLemurianSpecial.totalDamageCoefficient;
            this.defaultCrosshairPrefab = base.characterBody.defaultCrosshairPrefab;
            flamethrowerEffectPrefab = LemPrefabs.FlameEffect;
            // The gesture's playback is stretched over 6 seconds, twice the flame duration.
            base.PlayAnimation("Gesture, Additive", "FireMegaFireball", "FireMegaFireball.playbackRate", this.flamethrowerDuration * 2f, 0f);

        }

        public override void OnExit()
        {
            Ray aimRay = base.GetAimRay();
            Util.PlaySound(EntityStates.LemurianBruiserMonster.Flamebreath.endAttackSoundString, base.gameObject);    //These all handle how the effect ends, playing the sounds, spawning effects and then vacuuming
            if (this.flamethrowerEffectInstance)
            {
                // Destroying the effect here removes it whether the skill ends on time, on key
                // release or by interruption.
                EntityState.Destroy(this.flamethrowerEffectInstance.gameObject);
            }

            // Only the authority fires this closing blast: damageStat × 2.5 within radius 25 of
            // the body, no falloff, proc 1, never hitting the caster itself.
            if (base.isAuthority)
            {

                BlastAttack blastAttack = new BlastAttack();
                blastAttack.attacker = base.gameObject;
                blastAttack.inflictor = base.gameObject;
                blastAttack.baseDamage = this.damageStat * 2.5f;
                blastAttack.crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master);
                blastAttack.falloffModel = BlastAttack.FalloffModel.None;
                blastAttack.procCoefficient = 1f;
                blastAttack.radius = 25f;
                blastAttack.position = base.transform.position;
                blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
                blastAttack.teamIndex = base.teamComponent.teamIndex;
                blastAttack.Fire();


            }



            // The explosion effect uses scale 25, the same figure as the closing blast's radius.
            EffectManager.SpawnEffect(LemPrefabs.LemPrim2Explo, new EffectData
            {
                origin = base.gameObject.transform.position,
                scale = 25f                                                                                             //Handles Vacuum Explosion at End
            }, true);

            Util.PlaySound(EntityStates.GolemMonster.FireLaser.attackSoundString, base.gameObject);




            base.characterBody.GetComponent<CharacterMotor>().mass = 500f;                                               //returns normal crosshair, mass and animation state
            // Releasing the special's crosshair shows again the elder-form crosshair that
            // ElderLemurianMain requests.
            this.crosshairOverrideRequest.Dispose();
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Refreshing the aim timer every tick keeps it from running out while the state lasts.
            base.characterBody.SetAimTimer(0.25f);
            this.stopwatch += Time.fixedDeltaTime;
            // The window runs from entryDuration up to entryDuration + 3 seconds.
            // hasBegunFlamethrower turns true on its first tick and false on the first tick past
            // it.
            if (this.stopwatch >= this.entryDuration && this.stopwatch < this.entryDuration + this.flamethrowerDuration)
            {
                if (!this.hasBegunFlamethrower)                                                                                                                      //If skill isn't over, do flamethrow attack
                {
                    this.hasBegunFlamethrower = true;
                    Util.PlaySound(EntityStates.LemurianBruiserMonster.Flamebreath.startAttackSoundString, base.gameObject);                                        //Starts skill by playing sounds, creating effects
                    // DoFlameEffects sets muzzleTransform and flamethrowerEffectInstance, which
                    // every flame tick below reads.
                    if (this.childLocator)
                    {
                        DoFlameEffects();
                    }
                }
            }
            else if (this.stopwatch >= this.entryDuration + this.flamethrowerDuration && this.hasBegunFlamethrower)
            {
                this.hasBegunFlamethrower = false;
            }
            if (this.hasBegunFlamethrower)
            {
                this.flamethrowerStopwatch += Time.fixedDeltaTime;

                // With tickFrequency 25 a tick is due every 0.04 seconds. Subtracting rather than
                // zeroing keeps the remainder, and at most one tick fires per FixedUpdate however
                // much time has built up.
                if (this.flamethrowerStopwatch > 1f / this.tickFrequency)
                {
                    this.flamethrowerStopwatch -= 1f / this.tickFrequency; 
                    // Adding 0.1 on y before building the rotation tilts the flame a little above
                    // the aim direction.
                    this.flamethrowerEffectInstance.transform.localRotation = Util.QuaternionSafeLookRotation(base.GetAimRay().direction + new Vector3(0f, 0.1f, 0f));     //This ends up with the vortex following the cursor and what the cursor does
                    // The effect is placed one unit ahead of the mouth along the body's facing
                    // rather than along the aim direction.
                    this.flamethrowerEffectInstance.transform.position = this.muzzleTransform.position + base.characterMotor.characterDirection.forward * 1f;
                    FireFlame("MuzzleMouth");
                    // Both blasts run on the authority only; FireFlame makes the same check inside
                    // itself.
                    if (base.isAuthority)
                    {
                        FireExplosions();
                        FireExplosions2();
                    }
                }
            }

            // Only the authority ends on the timer, or early on releasing the special key; OnExit
            // still fires the closing blast.
            if (this.stopwatch >= this.flamethrowerDuration + this.entryDuration + this.exitDuration && base.isAuthority)      //Ends Skill
            {
                this.outer.SetNextStateToMain();
            }
            else if (base.inputBank.skill4.justReleased && base.isAuthority)
            {
                // justReleased is only true on the tick the special key comes up, so holding the
                // key lets the skill run until the timer ends it.
                this.outer.SetNextStateToMain();
            }

        }        
        protected void DoFlameEffects()
        {
            Ray aimRay = base.GetAimRay();                                                                                                                 //Starts the flame prefab, which is vfx thats mostly a shader repeating itself
            this.muzzleTransform = this.childLocator.FindChild("MuzzleMouth");
            // Parented to the body and spawned at aimOrigin facing the aim; flame ticks then move
            // it to the mouth.
            this.flamethrowerEffectInstance = UnityEngine.Object.Instantiate<GameObject>(ElderLemurianSpecial.flamethrowerEffectPrefab, base.characterBody.aimOrigin, Util.QuaternionSafeLookRotation(aimRay.direction), base.transform);
            this.flamethrowerEffectInstance.transform.localScale *= 1.5f;
            // Its particle systems are stretched to the 3-second flame duration, and OnExit
            // destroys the instance even if that time is cut short.
            this.flamethrowerEffectInstance.GetComponent<ScaleParticleSystemDuration>().newDuration = this.flamethrowerDuration;
        }

        protected void FireFlame(string muzzleString)                                                           //Fires the Back spread Bullets
        {
            if (base.isAuthority)
            {
                // Each authority tick fires one bullet from aimOrigin along the aim, with 1 to 5
                // degrees of spread, radius 1.5 and proc 0.25. It is stopped only by world
                // geometry and reaches 25 units. At 0.5 × damageStat per bullet and 25 ticks a
                // second, a full second of hits adds up to 12.5 × damageStat.
                BulletAttack bulletAttack = new BulletAttack
                {
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    minSpread = 1f,
                    maxSpread = 5f,
                    origin = base.characterBody.aimOrigin,
                    aimVector = base.GetAimRay().direction,
                    damage = this.damageStat * ElderLemurianSpecial.totalDamageCoefficient,
                    force = 10f,
                    muzzleName = muzzleString,
                    hitEffectPrefab = LemPrefabs.LemPrim2Explo,
                    isCrit = Util.CheckRoll(this.critStat, base.characterBody.master),
                    radius = 1.5f,
                    stopperMask = LayerIndex.world.mask,
                    falloffModel = BulletAttack.FalloffModel.None,

                };
                bulletAttack.procCoefficient = 0.25f;
                bulletAttack.maxDistance = 25f;
                bulletAttack.smartCollision = true;
                bulletAttack.Fire();
            }
        }

        /// <summary>
        /// Fires on the authority only. Radius 10, 1x damageStat, proc 0.75. positioner is static,
        /// so every instance of this state shares it, and it is only read again within this call.
        /// </summary>
        protected void FireExplosions()
        {
            // Subtracting the random vector puts the blast centre up to 25 units off the body on x
            // and z, either sign since the range is symmetric, and 0 to 2.5 units below it.
            positioner = base.gameObject.transform.position - new Vector3(Random.Range(-25f, 25f), Random.Range(0f, 2.5f), Random.Range(-25f, 25f));   //Position to fire blast 1
            BlastAttack blastAttack = new BlastAttack();
            blastAttack.attacker = base.gameObject;
            blastAttack.inflictor = base.gameObject;
            blastAttack.baseDamage = this.damageStat * 1f;
            blastAttack.crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master);
            blastAttack.falloffModel = BlastAttack.FalloffModel.None;
            blastAttack.procCoefficient = 0.75f;
            blastAttack.radius = 10f;
            blastAttack.position = positioner;
            blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
            blastAttack.teamIndex = base.teamComponent.teamIndex;
            blastAttack.Fire();

            // The effect is drawn at the blast point with scale 5, half the blast's radius of 10.
            EffectManager.SpawnEffect(LemPrefabs.LemPrim2Explo, new EffectData
            {
                origin = positioner,
                scale = 5f
            }, true);
        }

        protected void FireExplosions2()
        {
            // The second blast lands within 15 units on x and z and 2.5 to 10 units above the
            // body. Like positioner, positioner2 is static and shared by all instances.
            positioner2 = base.gameObject.transform.position + new Vector3(Random.Range(-15f, 15f), Random.Range(2.5f, 10f), Random.Range(-15f, 15f));   //Position to fire blast 2, further up
            BlastAttack blastAttack = new BlastAttack();
            blastAttack.attacker = base.gameObject;
            blastAttack.inflictor = base.gameObject;
            blastAttack.baseDamage = this.damageStat * 1f;
            blastAttack.crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master);
            blastAttack.falloffModel = BlastAttack.FalloffModel.None;
            blastAttack.procCoefficient = 0.75f;
            blastAttack.radius = 10f;
            blastAttack.position = positioner2;
            blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
            blastAttack.teamIndex = base.teamComponent.teamIndex;
            blastAttack.Fire();

            EffectManager.SpawnEffect(LemPrefabs.LemPrim2Explo, new EffectData
            {
                origin = positioner2,
                scale = 5f
            }, true);
        }


        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;                                                     //Only interrupted by higher priorities
        }


    }
}
