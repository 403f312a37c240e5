/*
 * Runs a short fire combo of three blasts that step outward along the aim ray, each wider than the
 * last. OnEnter sets a duration scaled by attack speed and attaches a charge effect at the mouth.
 * FixedUpdate advances a stopwatch and fires the blasts at 60%, 80% and 100% of that duration. The
 * hasFiredBomb flags chain the blasts so each waits for the one before. Each step resolves damage
 * through Detonate, which reads the explodamage field that step has just set. Releasing the
 * primary button ends the state early, and the user gains a short armor buff on every tick while
 * it runs.
 */
using System;
using RoR2;
using UnityEngine;
using EntityStates;
using RoR2.Projectile;
using UnityEngine.AddressableAssets;

namespace Lemurian
{
    public class Primary2 : BaseState
    {
        private float duration;
        private Transform muzzleTransform;
        public GameObject muzzleflashEffectPrefab;
        /// <summary>
        /// Seconds since entry, advanced in FixedUpdate; all three blast timings are measured
        /// against it.
        /// </summary>
        private float stopwatch;
        /// <summary>
        /// Set by the first blast and required by the second, so the blasts can only go off in
        /// order.
        /// </summary>
        private bool hasFiredBomb;
        private string muzzleString;
        /// <summary>
        /// Damage multiplier read by Detonate; each blast sets it to 1.5 just before detonating.
        /// </summary>
        public float explodamage;
        public Vector3 position;
        public float radius;
        /// <summary>
        /// Set by the second blast; the final blast and the state's normal exit both wait on it.
        /// </summary>
        public bool hasFiredBomb2;
        public GameObject chargeVfxInstance;
        /// <summary>
        /// True once the first blast has played the release animation, so OnExit does not play it a
        /// second time.
        /// </summary>
        public bool fired;
        public override void OnEnter()
        {
            base.OnEnter();
            this.stopwatch = 0f;
            // At 1 attack speed this is 0.75 seconds, putting the blasts at 0.45, 0.6 and 0.75
            // seconds; at 1.5 attack speed it is 0.5, giving 0.3, 0.4 and 0.5.
            this.duration = 0.75f / this.attackSpeedStat;
            this.muzzleString = "MuzzleMouth";
            // Keeps the body facing its aim for the whole combo.
            base.characterBody.SetAimTimer(this.duration);
            this.fired = false;
            Transform modelTransform = base.GetModelTransform();
            if (modelTransform)
            {
                ChildLocator childLocator = modelTransform.GetComponent<ChildLocator>();
                if (childLocator)
                {
                    Transform muzzle = childLocator.FindChild("MuzzleMouth");
                    if (muzzle)
                    {
                        if (LemPrefabs.LemFireCharge)
                        {
                            this.chargeVfxInstance = UnityEngine.Object.Instantiate<GameObject>(LemPrefabs.LemFireCharge, muzzle.position, muzzle.rotation);
                            this.chargeVfxInstance.transform.parent = muzzle;
                        }
                    }
                }
            }

            Util.PlaySound(EntityStates.LemurianMonster.FireFireball.attackString, base.gameObject);

            Util.PlayAttackSpeedSound(EntityStates.LemurianMonster.ChargeFireball.attackString, base.gameObject, this.attackSpeedStat);
            base.PlayAnimation("Gesture", Animator.StringToHash("ChargeFireball"), Animator.StringToHash("ChargeFireball.playbackRate"), this.duration);
        }

        public override void Update()
        {
            base.Update();
        }

        public override void OnExit()
        {
            if (chargeVfxInstance)
            {
                EntityState.Destroy(chargeVfxInstance);
            }
            // Leaving before the first blast, by an early release or an interrupt, still plays the
            // release animation.
            if (!this.fired) base.PlayAnimation("Gesture", "FireFireball", "FireFireball.playbackRate", this.duration, 0f);
            base.OnExit();
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The 0.1 second buff is renewed every tick, so the armor lasts only slightly past the
            // state's end.
            base.characterBody.AddTimedBuff(Buffs.ArmorBuff, 0.1f);
            this.stopwatch += Time.fixedDeltaTime;
            // The first blast goes off once 60% of the duration has passed; the flag it sets stops
            // it from repeating.
            if (!this.hasFiredBomb && this.stopwatch >= this.duration * 0.6f)
            {
                base.PlayAnimation("Gesture", "FireFireball", "FireFireball.playbackRate", this.duration, 0f);
                this.fired = true;
                this.FireNovaBomb();
            }

            // The second blast needs the first to have fired and 80% of the duration to have
            // passed.
            if (this.hasFiredBomb && !this.hasFiredBomb2 && this.stopwatch >= this.duration * 0.8f)
            {
                this.FireNovaBomb2();
            }

            // The last blast fires at the full duration, after which the state returns to main.
            if (this.hasFiredBomb2 && this.stopwatch >= this.duration)
            {
                this.FireNovaBomb3();
                this.outer.SetNextStateToMain();
            }
            // Releasing the primary button on the authority ends the state at once, skipping any
            // blast not yet due.
            if (base.isAuthority && base.inputBank.skill1.justReleased && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // PrioritySkill means only interrupts of PrioritySkill level or higher can cut the
            // combo short.
            return InterruptPriority.PrioritySkill;
        }

        private void FireNovaBomb()
        {
            this.hasFiredBomb = true;
            // Ignite is rolled separately for each blast, with FireBuff stacks as the percent
            // chance, so the three blasts can differ.
            DamageType rolledDamageType = Util.CheckRoll(characterBody.GetBuffCount(Buffs.FireBuff), characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic;
            // Only the authority runs the blast and spawns the effect, which the true flag passed
            // to SpawnEffect sends to other clients.
            if (base.isAuthority)
            {
                Ray aimRay = base.GetAimRay();
                // The first blast sits two units out along the aim ray.
                Vector3 blastCenter = aimRay.origin + 2f * aimRay.direction;
                this.explodamage = 1.5f;
                this.position = blastCenter;
                // The radius grows by 1% for each 2.5 FireBuff stacks: 50 stacks give a factor of
                // 1.2, so 2.5 becomes 3, while the effect's scale stays at 2.5.
                this.radius = 2.5f * (1f + characterBody.GetBuffCount(Buffs.FireBuff) / 250f);
                EffectManager.SpawnEffect(LemPrefabs.LemPrim2Explo, new EffectData
                {
                    origin = blastCenter,
                    scale = 2.5f
                }, true);
                // Hitting at least one target while airborne gives a small upward hop of 3.5;
                // grounded hits give none.
                if (Detonate(this.radius, 1, this.position, rolledDamageType).hitCount >= 1)
                {
                    if (base.characterMotor && !base.characterMotor.isGrounded)
                    {
                        base.SmallHop(base.characterMotor, 3.5f);
                    }
                }
            }
        }
        private void FireNovaBomb2()
        {
            this.hasFiredBomb2 = true;
            DamageType rolledDamageType = Util.CheckRoll(characterBody.GetBuffCount(Buffs.FireBuff), characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic;
            if (base.isAuthority)
            {
                Ray aimRay = base.GetAimRay();
                // Four units out, twice the first blast's distance, so the blasts walk forward.
                Vector3 blastCenter = aimRay.origin + 4f * aimRay.direction;
                this.explodamage = 1.5f;
                this.position = blastCenter;
                // Same stack scaling as the first blast: 3.25 becomes 3.9 at 50 stacks.
                this.radius = 3.25f * (1f + characterBody.GetBuffCount(Buffs.FireBuff) / 250f);
                EffectManager.SpawnEffect(LemPrefabs.LemPrim2Explo, new EffectData
                {
                    origin = blastCenter,
                    scale = 3.25f
                }, true);
                // Proc coefficient 1.01, against 1 for the other two blasts.
                if (Detonate(this.radius, 1.01f, this.position, rolledDamageType).hitCount >= 1)
                {
                    if (base.characterMotor && !base.characterMotor.isGrounded)
                    {
                        base.SmallHop(base.characterMotor, 4f);
                    }
                }
            }
        }

        private void FireNovaBomb3()
        {
            this.hasFiredBomb = true;
            DamageType rolledDamageType = Util.CheckRoll(characterBody.GetBuffCount(Buffs.FireBuff), characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic;
            if (base.isAuthority)
            {
                Ray aimRay = base.GetAimRay();
                // Six units out, the farthest of the three.
                Vector3 blastCenter = aimRay.origin + 6f * aimRay.direction;
                this.explodamage = 1.5f;
                this.position = blastCenter;
                // The widest radius, 4, scaled the same way: 4.8 at 50 stacks.
                this.radius = 4f * (1f + characterBody.GetBuffCount(Buffs.FireBuff) / 250f);
                EffectManager.SpawnEffect(LemPrefabs.LemPrim2Explo, new EffectData
                {
                    origin = blastCenter,
                    scale = 4f
                }, true);
                if (Detonate(this.radius, 1f, this.position, rolledDamageType).hitCount >= 1)
                {
                    if (base.characterMotor && !base.characterMotor.isGrounded)
                    {
                        // A hit here gives the largest airborne hop of the three, 4.25.
                        base.SmallHop(base.characterMotor, 4.25f);
                    }
                }
            }
        }

        /// <summary>
        /// Fires one blast at the given point for damageStat × explodamage with no falloff, so
        /// every target inside the radius takes full damage. It returns the result whose hitCount
        /// the callers check. Crit is rolled fresh for each blast from the body's crit chance, and
        /// the user's own body is never hit.
        /// </summary>
        protected BlastAttack.Result Detonate(float radius, float procCoefficient, Vector3 position, DamageType damageType)
        {
            return new BlastAttack
            {
                attacker = base.gameObject,
                inflictor = base.gameObject,
                baseDamage = this.damageStat * this.explodamage,
                crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                damageType = new DamageTypeCombo()
                {
                    damageType = damageType,
                    damageSource = DamageSource.Primary
                },
                falloffModel = BlastAttack.FalloffModel.None,
                procCoefficient = procCoefficient,
                radius = radius,
                position = position,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                teamIndex = base.teamComponent.teamIndex
            }.Fire();
        }
    }
}
