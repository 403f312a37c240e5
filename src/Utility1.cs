/*
 * Performs a leap that ends in a blast on landing. OnEnter launches the body along the aim using
 * Croco leap values, swaps in a new air control, blocks fall damage and attaches a chest effect;
 * the authority also listens for movement hits. FixedUpdate on the authority steers by input. Once
 * the minimum leap time has passed and the body is on stable ground or has hit something, it plays
 * the impact, fires two projectiles and the blast, pushes the body back and returns to main.
 * OnExit restores air control and fall damage and removes the effect.
 */
using EntityStates;
using EntityStates.Croco;
using KinematicCharacterController;
using RoR2;
using RoR2.Networking;
using RoR2.Projectile;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Lemurian
{
    public class Utility1 : BaseCharacterMain
{
    public static float minimumDuration;

    public static float blastRadius;

    public static float blastProcCoefficient;

    public float blastDamageCoefficient;

    public float blastForce;

    public static string leapSoundString;

    public GameObject blastImpactEffectPrefab;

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

    /// <summary>
    /// Air control held before the leap, put back by OnExit.
    /// </summary>
    private float previousAirControl;

    protected bool isCritAuthority;

        public GameObject chargeInstance;

    /// <summary>
    /// Set by OnMovementHit, so a collision in mid-air counts as a landing.
    /// </summary>
    private bool detonateNextFrame;

    public override void OnEnter()
    {
        base.OnEnter();
        // The previous air control is saved so OnExit can restore it.
        this.previousAirControl = base.characterMotor.airControl;
        base.characterMotor.airControl = Utility1.airControl;
        Vector3 aimDirection = base.GetAimRay().direction;
        if (base.isAuthority)
        {
            base.characterBody.isSprinting = true;
            // Keeps the launch from pointing lower than the Croco minimum.
            aimDirection.y = Mathf.Max(aimDirection.y, EntityStates.Croco.BaseLeap.minimumY);
            Vector3 alongAim = aimDirection.normalized * 3f * this.moveSpeedStat;
            Vector3 upward = Vector3.up * 1.25f * EntityStates.Croco.BaseLeap.upwardVelocity;
            Vector3 forward = new Vector3(aimDirection.x, 0f, aimDirection.z).normalized * EntityStates.Croco.BaseLeap.forwardVelocity;
            // Ungrounded first so the motor takes the launch velocity instead of staying on the
            // ground.
            base.characterMotor.Motor.ForceUnground();
            // Dividing the sum by 1.25 cancels the 1.25 on the upward term, which ends at exactly
            // upwardVelocity, while the aim term becomes 2.4 × move speed, for example 16.8 at
            // move speed 7.
            base.characterMotor.velocity = (alongAim + upward + forward) / 1.25f;
            this.isCritAuthority = base.RollCrit();
        }
        // The flag is set on every side, and OnExit clears it on every side.
        base.characterBody.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;
        base.GetModelTransform().GetComponent<AimAnimator>().enabled = true;
        Util.PlaySound(EntityStates.Croco.BaseLeap.leapSoundString, base.gameObject);
        base.characterDirection.moveVector = aimDirection;
        if (base.isAuthority)
        {
            // Subscribed only on the authority, where the landing check runs; OnExit unsubscribes
            // on the same side.
            base.characterMotor.onMovementHit += this.OnMovementHit;
        }
        Util.PlaySound(EntityStates.Croco.BaseLeap.soundLoopStartEvent, base.gameObject);

            Transform modelTransform = base.GetModelTransform();
            if (modelTransform)
            {
                ChildLocator childLocator = modelTransform.GetComponent<ChildLocator>();
                if (childLocator)
                {
                    Transform chest = childLocator.FindChild("Chest");
                    if (chest && LemPrefabs.LemExploCharge)
                    {
                        this.chargeInstance = UnityEngine.Object.Instantiate<GameObject>(LemPrefabs.LemExploCharge, chest.position, chest.rotation);
                        this.chargeInstance.transform.parent = chest;
                        this.chargeInstance.transform.localScale *= 0.7f;
                    }
                }
            }
        }

    public override void OnExit()
    {
        Util.PlaySound(EntityStates.Croco.BaseLeap.soundLoopStopEvent, base.gameObject);
        if (base.isAuthority)
        {
            base.characterMotor.onMovementHit -= this.OnMovementHit;
        }
        if (base.isAuthority)
        {
           this.detonateNextFrame = true;
        }
        base.characterBody.bodyFlags &= ~CharacterBody.BodyFlags.IgnoreFallDamage;
        base.characterMotor.airControl = this.previousAirControl;
        base.characterBody.isSprinting = true;
        int layerIndex = base.modelAnimator.GetLayerIndex("Impact");
        if (layerIndex >= 0)
        {
            // Applied only when the model has an Impact layer.
            base.modelAnimator.SetLayerWeight(layerIndex, 2f);
        }

            if (this.chargeInstance)
            {
                Destroy(this.chargeInstance);
            }

            base.OnExit();
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (base.isAuthority && base.characterMotor)
        {
            base.characterMotor.moveDirection = this.inputBank.moveVector;
            // fixedAge must first reach Croco's minimum leap duration, so touching ground right
            // after launch does not end the leap.
            bool hasLanded = base.fixedAge >= EntityStates.Croco.BaseLeap.minimumDuration && (this.detonateNextFrame || base.characterMotor.Motor.GroundingStatus.IsStableOnGround);
            if (hasLanded)
            {
                // On landing, the order is sound and effect, then the projectiles, then the blast,
                // then a push opposite the steering input before main is requested.
                this.DoImpactAuthority();
                DropAcidPoolAuthority();
                DetonateAuthority();


                // With no move input the move direction is zero and no push is applied.
                base.characterMotor.ApplyForce(base.characterMotor.moveDirection * -1200f, false, false);
                this.outer.SetNextStateToMain();
            }
        }
    }

    public override InterruptPriority GetMinimumInterruptPriority()
    {
        return InterruptPriority.PrioritySkill;
    }

    private void OnMovementHit(ref CharacterMotor.MovementHitInfo movementHitInfo)
    {
        this.detonateNextFrame = true;
    }

    protected virtual void DoImpactAuthority()
    {
        if (EntityStates.Croco.BaseLeap.landingSound)
        {
            EffectManager.SimpleSoundEffect(EntityStates.Croco.BaseLeap.landingSound.index, base.characterBody.footPosition, true);
        }
            EffectManager.SpawnEffect(LemPrefabs.LemJumpUtil1, new EffectData
            {
                origin = base.transform.position,
                scale = 7.5f
            }, true);
        }
    protected BlastAttack.Result DetonateAuthority()
    {

            Vector3 position = base.characterBody.footPosition;
        // Centered on the feet. The ignite chance in percent equals the fire buff count, so 30
        // stacks give 30%. The negative base force pulls hit targets toward the landing point.
        BlastAttack blastAttack = new BlastAttack
        {
            attacker = base.gameObject,
            inflictor = base.gameObject,
                baseDamage = this.damageStat * 5f,
            crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                damageType = Util.CheckRoll(base.characterBody.GetBuffCount(Buffs.FireBuff), base.characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic,
                falloffModel = BlastAttack.FalloffModel.None,
                procCoefficient = 1.01f,
                radius = 12.5f,
                baseForce = -1750f,
                position = position,
            attackerFiltering = AttackerFiltering.Default,
                impactEffect = EffectCatalog.FindEffectIndexFromPrefab(LemPrefabs.LemJumpUtil2),
            teamIndex = base.teamComponent.teamIndex
        };
        return blastAttack.Fire();
    }
        protected void DropAcidPoolAuthority()
        {
            // Both projectiles spawn at the body with its rotation; only the first carries the
            // damage stat and a crit roll, and the second has no damage.
            ProjectileManager.instance.FireProjectile(Lemurian.UtilProjectile, base.transform.position, base.characterBody.transform.rotation, base.gameObject, this.damageStat, 0f, Util.CheckRoll(base.characterBody.crit, base.characterBody.master));
            ProjectileManager.instance.FireProjectile(Lemurian.UtilFlameDot, base.transform.position, base.characterBody.transform.rotation, base.gameObject, 0f, 0f, false);
        }
    }
}
