/*
 * Charges and then releases a blast around the body that grows with the fire buff. Special2Charge
 * holds the body heavy and armored for two seconds divided by attack speed, shows charge effects
 * and a ground indicator sized by the fire buff count, and optionally zooms the camera; whenever
 * it exits it queues Special2Explosion on the same state machine. Special2Explosion, on the
 * authority, spawns the blast effects and fires one blast at the body's position in its first
 * fixed update, then asks for the main state. The indicator scale, one effect's scale and the
 * blast radius all add the fire buff count divided by ten to a base of 20 or 25.
 */
using EntityStates;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;

namespace Lemurian
{
    public class Special2Charge : BaseState
{
        public static float baseDuration = 2f;
        private float duration;
        public static GameObject chargingEffectPrefab;
        public static GameObject areaIndicatorPrefab;
        public static string chargingSoundString;
        private float stopwatch;
        private GameObject chargeEffectInstance;
        public int chargeEffect;
        private GameObject aimSphere;
        public GameObject chargeInstance;
        private CameraTargetParams.AimRequest aimRequest;
        public override void OnEnter()
        {
            base.OnEnter();
            this.stopwatch = 0f;
            // At attack speed 2 the charge lasts 1 s.
            this.duration = baseDuration / this.attackSpeedStat;
            Util.PlaySound(TeleportOutController.tpOutSoundString, base.gameObject);
            // The armor buff lasts as long as the charge.
            base.characterBody.AddTimedBuff(Buffs.HeavyArmorBuff, baseDuration / this.attackSpeedStat);
            this.chargeEffectInstance = UnityEngine.Object.Instantiate<GameObject>(LemPrefabs.LemExploSpecial2Charge, base.transform.position, base.transform.rotation, base.transform);
            // Not parented; FixedUpdate moves it onto the body every step.
            this.aimSphere = UnityEngine.Object.Instantiate<GameObject>(LemPrefabs.LemDicator);
            base.characterBody.GetComponent<CharacterMotor>().mass = 1500;
            // The camera zoom is requested only when the ExploZoom config option is on, and OnExit
            // disposes it only if it was requested.
            if (base.cameraTargetParams && Loader.ExploZoom.Value)
            {
                this.aimRequest = base.cameraTargetParams.RequestAimType(CameraTargetParams.AimType.Aura);
            }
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
                        this.chargeInstance.transform.localScale *= 0.75f;
                    }
                }
            }
        }
        public override void OnExit()
        {
            base.OnExit();
            base.characterBody.GetComponent<CharacterMotor>().mass = 150;
            if (this.chargeEffectInstance)
            {
                EntityState.Destroy(this.chargeEffectInstance);
            }
            if (this.aimSphere)
            {
                EntityState.Destroy(this.aimSphere.gameObject);
            }
            if (this.chargeInstance)
            {
                EntityState.Destroy(this.chargeInstance);
            }
            if (this.aimRequest != null)
            {
                this.aimRequest.Dispose();
            }
            // Runs on every exit, including one caused by an interrupt, so an interrupted charge
            // also queues the explosion.
            this.outer.SetNextState(new Special2Explosion());
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Integer division: 25 fire buff stacks give a bonus of 2, not 2.5, matching the blast
            // radius computed the same way.
            float radiusBonus = base.characterBody.GetBuffCount(Buffs.FireBuff) / 10;
            this.aimSphere.transform.position = base.characterBody.transform.position;
            this.aimSphere.transform.localScale = new Vector3(20f + radiusBonus, 20f + radiusBonus, 20f + radiusBonus);
            // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed step, so this counts
            // physics time.
            this.stopwatch += Time.deltaTime;
            if (this.stopwatch >= this.duration && base.isAuthority)
            {
                // Ending the charge runs OnExit, which then queues Special2Explosion.
                this.outer.SetNextStateToMain();
            }
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Pain-priority interrupts and stronger ones can cut the charge short.
            return InterruptPriority.Pain;
        }
    }
public class Special2Explosion : BaseState
    {
        public static float baseDuration = 10f;
        public static float damageCoefficient = 25f;
        public static float force = 0f;

        public override void OnEnter()
        {
            base.OnEnter();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Only the authority spawns effects and deals damage; every side requests the main
            // state in this same first update.
            if (base.isAuthority)
            {
                explodeEffects();
                detonateAuthority();
            }
            this.outer.SetNextStateToMain();
        }
        public override void OnExit()
        {
            base.OnExit();
        }
        private void explodeEffects()
        {
            EffectManager.SpawnEffect(LemPrefabs.LemJumpUtil2, new EffectData
            {
                origin = base.transform.position,
                scale = 20f
            }, true);
            EffectManager.SpawnEffect(LemPrefabs.LemExploUtil1, new EffectData
            {
                origin = base.transform.position,
                scale = 25f + base.characterBody.GetBuffCount(Buffs.FireBuff) / 10
            }, true);
            EffectManager.SpawnEffect(LemPrefabs.LemJumpUtil1, new EffectData
            {
                origin = base.transform.position,
                scale = 15f
            }, true);
            EffectManager.SpawnEffect(LemPrefabs.LemExploSpecial2Magma, new EffectData
            {
                origin = base.transform.position,
                scale = 20f
            }, true);
            // This last effect is spawned locally only, while the four above are sent over the
            // network.
            EffectManager.SpawnEffect(LemPrefabs.LemJumpUtil1, new EffectData
            {
                origin = base.transform.position,
                scale = 22.5f
            }, false);
            Util.PlaySound(EntityStates.GolemMonster.FireLaser.attackSoundString, base.gameObject);
            Util.PlaySound(EntityStates.GolemMonster.FireLaser.attackSoundString, base.gameObject);
        }
        protected BlastAttack.Result detonateAuthority()
        {
            // Damage gains 1% per fire buff stack, computed in float, so 40 stacks give damageStat
            // × 25 × 1.4; the radius uses the same integer bonus as the indicator, so the blast
            // matches the sphere shown while charging.
            BlastAttack blastAttack = new BlastAttack
            {
                attacker = base.gameObject,
                inflictor = base.gameObject,
                teamIndex = TeamComponent.GetObjectTeam(base.gameObject),
                baseDamage = damageStat * damageCoefficient * (1 + ((float)base.characterBody.GetBuffCount(Buffs.FireBuff) / 100)),
                crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                baseForce = 0f,
                procCoefficient = 1f,
                damageType = DamageType.IgniteOnHit,
                position = base.transform.position,
                radius = 20f + base.characterBody.GetBuffCount(Buffs.FireBuff) / 10,
                falloffModel = BlastAttack.FalloffModel.None,
                attackerFiltering = AttackerFiltering.Default
            };
            return blastAttack.Fire();
        }
    }
}
