/*
 * Aims and triggers a ground-targeted blast whose size grows while the skill is held. OnEnter
 * creates an area indicator and a charge effect. Every frame, Update grows the radius from the
 * held time and attack speed and moves both objects to where the aim meets world or enemy
 * geometry, or to the maximum distance. Releasing the skill on the authority spawns the effects
 * and fires a blast at the indicator with the current radius, then returns to main; OnExit removes
 * both objects.
 */
using EntityStates;
using RoR2;
using RoR2.Networking;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace Lemurian
{
    public class Utility2 : BaseState
    {
        /// <summary>
        /// Reach of both aim raycasts and of the fallback placement.
        /// </summary>
        private float maxDistance = 75f;
        /// <summary>
        /// Multiplier applied to the damage stat.
        /// </summary>
        private float bombDamage = 12.5f;
        private Ray aimRay;
        private GameObject aimSphere;
        /// <summary>
        /// Serves as both the indicator scale and the blast radius, from 1 to 10.
        /// </summary>
        public float radius;
        /// <summary>
        /// Advanced in FixedUpdate and read in Update to size the radius.
        /// </summary>
        public float stopWatch;
        public Vector3 cameraPivot;
        public bool explode;
        public GameObject chargeVfxInstance;
        private CameraTargetParams.AimRequest aimRequest;
        public override void OnEnter()
        {
            base.OnEnter();
            this.explode = false;
            this.aimSphere = UnityEngine.Object.Instantiate<GameObject>(LemPrefabs.LemDicator);

            Ray aimRay = base.GetAimRay();
            Vector3 chargeInstancePosition = aimRay.origin + this.maxDistance * aimRay.direction;

            Transform modelTransform = base.GetModelTransform();
            if (modelTransform)
            {
                ChildLocator childLocator = modelTransform.GetComponent<ChildLocator>();
                if (childLocator)
                {
                    Transform chest = childLocator.FindChild("Chest");
                    if (chest && LemPrefabs.LemExploCharge)
                    {
                        // Created at maximum distance along the aim and then parented to the
                        // chest; updateAreaIndicator moves it every frame.
                        this.chargeVfxInstance = Object.Instantiate(LemPrefabs.LemExploCharge, chargeInstancePosition, chest.rotation);

                        Transform particleChild = this.chargeVfxInstance.transform.Find("MoonMesh/GlowParticles");
                        particleChild.transform.localScale = new Vector3(5f, 5f, 5f);

                        this.chargeVfxInstance.transform.parent = chest;
                    }
                }
            }
        }
        public override void Update()
        {
            base.Update();
            updateAreaIndicator();
        }
        public override void OnExit()
        {
            if (base.isAuthority)
            {
                Util.PlaySound(EntityStates.GolemMonster.FireLaser.attackSoundString, base.gameObject);
            }
            Destroy(this.aimSphere.gameObject);
            if (this.chargeVfxInstance)
            {
                Destroy(this.chargeVfxInstance);
            }
            this.aimRequest?.Dispose();
            base.OnExit();
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            base.characterBody.SetAimTimer(0.25f);
            this.stopWatch += Time.fixedDeltaTime;
            // Only the authority reads the release, and the blast fires in the same step the
            // release is seen.
            if (base.isAuthority && this.inputBank.skill3.justReleased)
            {
                explodeeffect();

                detonate();
                this.outer.SetNextStateToMain();
            }
        }
        private void updateAreaIndicator()
        {
            float cappedAttackSpeed;
            // Attack speed above 4 adds no more growth speed.
            if(this.attackSpeedStat > 4f)
            {
                cappedAttackSpeed = 4f;
            }
            else
            {
                cappedAttackSpeed = this.attackSpeedStat;
            }
            // Full radius is reached when stopWatch × 0.5 × speed reaches 1: after 2 s at attack
            // speed 1, or 0.5 s at 4. At attack speed 1 after 1 s the clamp gives 0.5 and the
            // remap gives 5.5.
            this.radius = Util.Remap(Mathf.Clamp01(this.stopWatch * 0.5f * cappedAttackSpeed), 0f, 1f, 1f, 10f);
            if (base.isAuthority)
            {
                // Scale is set only on the authority; the positions below are set on every side.
                this.aimSphere.transform.localScale = new Vector3(this.radius, this.radius, this.radius);
            }
            this.aimRay = base.GetAimRay();
            // The second ray starts 2 units higher and one unit along the aim.
            this.aimRay.origin = base.GetAimRay().origin + 2 * Vector3.up + aimRay.direction;
            if (Physics.Raycast(base.GetAimRay(), out var firstHit, this.maxDistance, (int)LayerIndex.world.mask | (int)LayerIndex.enemyBody.mask))
            {
                // Tilts the raised ray down by 2 divided by the first hit distance so it aims near
                // the same point; a hit 20 units away lowers the y component by 0.1, and Unity
                // normalizes a ray's direction when it is set.
                this.aimRay.direction = base.GetAimRay().direction - 2 * Vector3.up / firstHit.distance;
                if (Physics.Raycast(this.aimRay, out var hit, this.maxDistance, (int)LayerIndex.world.mask | (int)LayerIndex.enemyBody.mask))
                {
                    // Raised one unit above the hit point.
                    this.aimSphere.transform.position = hit.point + 1 * Vector3.up;
                    this.aimSphere.transform.up = hit.normal;
                    this.aimSphere.transform.forward = -this.aimRay.direction;

                    this.chargeVfxInstance.transform.position = hit.point + 1 * Vector3.up;
                    this.chargeVfxInstance.GetComponent<ScaleParticleSystemDuration>().newDuration = 5;
                    this.chargeVfxInstance.transform.localScale = new Vector3(this.radius, this.radius, this.radius);
                    return;
                }
            }
            // Reached when either raycast misses within maxDistance.
            var fallbackRay = base.GetAimRay();

            // Ensure the pallet spawns above the players crosshair
            Vector3 fallbackPosition = fallbackRay.origin + this.maxDistance * fallbackRay.direction + 1 * Vector3.up;
            this.aimSphere.transform.position = fallbackPosition;

            this.aimSphere.transform.up = Vector3.up;
            this.aimSphere.transform.forward = -this.aimRay.direction;

            this.chargeVfxInstance.transform.position = fallbackPosition;
            this.chargeVfxInstance.GetComponent<ScaleParticleSystemDuration>().newDuration = 5;
            this.chargeVfxInstance.transform.localScale = new Vector3(this.radius, this.radius, this.radius);

        }
        /// <summary>
        /// Uses the indicator's position and radius at the moment of release, so the damage lands
        /// where the sphere showed.
        /// </summary>
        protected BlastAttack.Result detonate()
        {
            BlastAttack blastAttack = new BlastAttack
            {
                attacker = base.gameObject,
                inflictor = base.gameObject,
                teamIndex = TeamComponent.GetObjectTeam(base.gameObject),
                baseDamage = this.damageStat * this.bombDamage,
                procCoefficient = 1.01f,
                damageType = DamageType.IgniteOnHit,
                crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                position = this.aimSphere.transform.position,
                radius = this.radius,
                falloffModel = BlastAttack.FalloffModel.None,
                attackerFiltering = AttackerFiltering.Default
            };

            return blastAttack.Fire();
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Only Death-priority interrupts can end the aiming; otherwise releasing the skill
            // ends it.
            return InterruptPriority.Death;
        }
        public void explodeeffect()
        {
            // This outer effect is drawn 2.5 wider than the blast radius.
            EffectManager.SpawnEffect(LemPrefabs.LemJumpUtil2, new EffectData
            {
                origin = this.aimSphere.transform.position,
                scale = this.radius + 2.5f
            }, true);
            EffectManager.SpawnEffect(LemPrefabs.LemExploUtil1, new EffectData
            {
                origin = this.aimSphere.transform.position,
                scale = this.radius
            }, true);
            EffectManager.SpawnEffect(LemPrefabs.LemExploSpecial2Magma, new EffectData
            {
                origin = this.aimSphere.transform.position,
                scale = this.radius
            }, true);
        }
    }
}
