/*
 * Fires the elder form's primary: a charge followed by a burst of three fireballs fanned out in
 * yaw. OnEnter scales the charge time by attack speed and starts the charge sound, the animation
 * and a charge effect parented to the mouth muzzle. FixedUpdate waits until that charge time has
 * passed, then spends one fixed tick per fireball. Only the authority spawns projectiles, while
 * every peer counts shots and shows the flash. After the third shot the authority plays the
 * release animation and sound and returns to the main state, and OnExit removes any leftover
 * charge effect.
 */
using EntityStates;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using R2API;
using RoR2.Projectile;

namespace Lemurian
{
    public class ElderLemurianPrimary : BaseState
    {
        public static GameObject muzzleflashEffectPrefab;
        /// <summary>
        /// Sets both the shot count gate in FixedUpdate and the width of the yaw fan in FireBullet.
        /// </summary>
        public static int projectileCount = 3;
        public static float totalYawSpread = 12.5f;                             //This is how far apart fireballs do yaw spread
        public static float baseDuration = 0.65f;
        public static float baseFireDuration = 0.2f;
        public static float damageCoefficient = 2f;
        public static float projectileSpeed;
        public static float force = 10f;
        private float duration;
        private float fireDuration;
        private int projectilesFired;
        public static string attackString;
        public GameObject chargeInstance;

        public override void OnEnter()

        {
            base.OnEnter();
            // Both times shrink with attack speed. At attackSpeedStat 1.3 the charge lasts 0.5
            // seconds and fireDuration is about 0.154.
            this.duration = ElderLemurianPrimary.baseDuration / this.attackSpeedStat;
            this.fireDuration = ElderLemurianPrimary.baseFireDuration / this.attackSpeedStat;
            base.characterBody.SetAimTimer(this.duration);
            Transform modelTransform = base.GetModelTransform();

            RoR2.Util.PlayAttackSpeedSound(EntityStates.LemurianBruiserMonster.ChargeMegaFireball.attackString, this.gameObject, this.attackSpeedStat);    //Plays Charging Sound
            if (modelTransform)
            {
                ChildLocator childLocator = modelTransform.GetComponent<ChildLocator>();
                if (childLocator)
                {
                    Transform muzzleTransform = childLocator.FindChild("MuzzleMouth");      //Fires from Lemurian's MuzzleMouth
                    // The charge effect is only created when the mouth muzzle is found and the
                    // bruiser charge prefab is set; otherwise the attack goes on with no charge
                    // effect.
                    if (muzzleTransform && EntityStates.LemurianBruiserMonster.ChargeMegaFireball.chargeEffectPrefab)

                    {
                        this.chargeInstance = GameObject.Instantiate(EntityStates.LemurianMonster.ChargeFireball.chargeVfxPrefab, muzzleTransform.position, muzzleTransform.rotation);
                        this.chargeInstance.transform.parent = muzzleTransform;           //Forms Fireball at said Mouth
                        ScaleParticleSystemDuration durationScaler = this.chargeInstance.GetComponent<ScaleParticleSystemDuration>();
                        if (durationScaler)
                        {
                            durationScaler.newDuration = this.duration;                  //Delays Fireball Forming
                        }
                    }
                }
            }

            base.PlayCrossfade("Gesture, Additive", "ChargeMegaFireball", "ChargeMegaFireball.playbackRate", this.duration, 0.1f);  //Animations
        }

        public override void OnExit()
        {
            // Destroying the charge effect here clears it whether the state finishes normally or
            // is interrupted.
            if (this.chargeInstance)
            {
                EntityState.Destroy(this.chargeInstance);
            }
            base.OnExit();


        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            string muzzleString = "MuzzleMouth";
            int shotsDue = Mathf.FloorToInt((base.fixedAge / this.fireDuration) * (float)(projectileCount));      //Number of Fireballs fired
            // Once fixedAge reaches duration, shotsDue is already at least floor(3.25 * 3) = 9. The
            // count gate therefore never holds fire back, and the fireballs leave one per fixed
            // tick on three consecutive ticks.
            if (this.projectilesFired <= shotsDue && this.projectilesFired < projectileCount && base.fixedAge >= this.duration)
            {
                if (EntityStates.LemurianBruiserMonster.FireMegaFireball.muzzleflashEffectPrefab)
                {
                    EffectManager.SimpleMuzzleFlash(EntityStates.LemurianBruiserMonster.FireMegaFireball.muzzleflashEffectPrefab, this.gameObject, muzzleString, false);     //Muzzle Flash
                }
                Transform modelTransform = base.GetModelTransform();
                // Projectiles are spawned by the authority only, but the counter below advances on
                // every peer, so each peer shows three flashes.
                if (base.isAuthority)
                {
                    FireBullet();                   //Fires a single projectile
                }
                this.projectilesFired++;                                        //Stops after desired amount of projectiles fired
            }

            // This runs after the shot block in the same tick, so the third fireball and the
            // return to main happen together. fixedAge was already past duration when shooting
            // began, which keeps that part of the condition true.
            if (base.fixedAge >= this.duration && base.isAuthority && projectilesFired >= 3)                                                                                                   // Finish Check
            {
                base.PlayAnimation("Gesture, Additive", "FireMegaFireball", "FireMegaFireball.playbackRate", this.duration, 0f);                   // Animation
                Util.PlaySound(EntityStates.LemurianBruiserMonster.FireMegaFireball.attackString, this.gameObject);                                                 // Animation Sounds
                this.outer.SetNextStateToMain();                                                                                                                                                       //Returns to main state
            }
        }

        public void FireBullet()                                        //Firing a projectile
        {
            Ray aimRay = GetAimRay();
            float modifiedProjectileSpeed = EntityStates.LemurianBruiserMonster.FireMegaFireball.projectileSpeed;

            // With three shots this is floor(projectilesFired - 1) / 2 * 12.5 / 1.5. Shots 0, 1
            // and 2 get about -4.17, 0 and +4.17, passed to ApplySpread as extra yaw around the
            // aim direction.
            float yawOffset = (float)Mathf.FloorToInt(this.projectilesFired - ((float)(projectileCount - 1) / 2f)) / ((float)(projectileCount - 1)) * totalYawSpread / 1.5f;
            if (Util.CharacterRaycast(this.gameObject, aimRay, out RaycastHit hit, 1000f, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Ignore))
            {
                Vector3 velocity = hit.point - GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position;

                velocity = Util.ApplySpread(aimRay.direction, 0f, 0f, 1f, 1f, yawOffset, 0f);

                // Each fireball deals damageStat × 2, pushes with force 10, rolls crit on its own,
                // and takes the bruiser's FireMegaFireball speed as its speed override.
                ProjectileManager.instance.FireProjectile(Lemurian.SecProjectile1,                       //Fires the Projectile
                    GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position,
                    Util.QuaternionSafeLookRotation(velocity),
                    base.gameObject,
                    this.damageStat * damageCoefficient,
                    force,
                    Util.CheckRoll(this.critStat, base.characterBody.master),
                    DamageColorIndex.Default,
                    null,
                    modifiedProjectileSpeed);

            }
            else
            {
                // Used when the raycast against world and precise hurtboxes finds nothing within
                // 1000 units. The fireball still leaves along the fanned aim direction.
                Vector3 velocity = Util.ApplySpread(aimRay.direction, 0f, 0f, 1f, 1f, yawOffset, 0f); 
                ProjectileManager.instance.FireProjectile(Lemurian.SecProjectile1,
                    GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position,
                    Util.QuaternionSafeLookRotation(velocity),
                    base.gameObject,
                    this.damageStat * damageCoefficient,
                    force,
                    Util.CheckRoll(this.critStat, base.characterBody.master),
                    DamageColorIndex.Default,
                    null,
                    modifiedProjectileSpeed);
            }
        }


    /// <summary>
    /// Only states at PrioritySkill or higher can interrupt this one.
    /// </summary>
    public override InterruptPriority GetMinimumInterruptPriority()          //Priotizie the skill
    {
            return InterruptPriority.PrioritySkill;
        }

    }
}
