/*
 * Channels a short fire breath in front of the caster as three blasts that step outward along the
 * aim ray. A stopwatch advanced in FixedUpdate fires the first blast at 40% of the duration, the
 * second at 70% and the third at 100%, and each stage waits on the flag the previous one sets.
 * Each FireNovaBomb method writes the shared explodamage and position fields before its detonate
 * method builds a BlastAttack from them. While the state runs the body keeps a short armor buff,
 * and releasing the primary input ends it early. A hit with the third blast grants a brief
 * regeneration buff.
 */
using System;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.AddressableAssets;
using EntityStates;
using BepInEx;
using BepInEx.Configuration;
using KinematicCharacterController;
using System.Security;
using System.Security.Permissions;
using UnityEngine.Networking;
using RoR2.Networking;
using MonoMod.Cil;
using RoR2.CharacterAI;
using UnityEngine.Events;
using EntityStates.LemurianMonster;

namespace Lemurian {
    public class Primary2 : BaseState
    {
        private float duration;
         public static GameObject crosshairOverridePrefab;
        private float stopwatch;
        private bool hasFiredBomb;

        private Transform muzzleTransform;
        [SerializeField]
        public GameObject muzzleflashEffectPrefab;
        private string muzzleString;
        public float explodamage;
        public Vector3 position;
        public bool hasFiredBomb2;
        public GameObject chargeVfxInstance;

        public override void OnEnter()
        {
            base.OnEnter();
            this.stopwatch = 0f;
            // At 1.0 attack speed the duration is 0.75 s, so blasts land at 0.3 s, 0.525 s and
            // 0.75 s. At 1.5 attack speed all three times shrink by a third.
            this.duration = 0.75f / this.attackSpeedStat;
            this.muzzleString = "MuzzleMouth";
            // Keeps the character turned toward its aim for the whole channel.
            base.characterBody.SetAimTimer(this.duration);
            Transform modelTransform = base.GetModelTransform();
            if (modelTransform)
            {
                ChildLocator component = modelTransform.GetComponent<ChildLocator>();
                if (component)
                {
                    Transform transform = component.FindChild("MuzzleMouth");
                    if (transform && ChargeFireball.chargeVfxPrefab)
                    {
                        this.chargeVfxInstance = UnityEngine.Object.Instantiate<GameObject>(ChargeFireball.chargeVfxPrefab, transform.position, transform.rotation);
                        this.chargeVfxInstance.transform.parent = transform;
                    }
                }
            }

        }
        public override void Update()
        {
            base.Update();
        }
        public override void OnExit()
        {
            if (this.chargeVfxInstance)
            {
                EntityState.Destroy(this.chargeVfxInstance);
            }
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Re-applied every tick for 0.1 s, so the armor lasts only while the state keeps
            // running and drops off shortly after it ends.
            base.characterBody.AddTimedBuff(Buffs.ArmorBuff, 0.1f);
            this.stopwatch += Time.fixedDeltaTime;
            // The three checks run in order within one tick, so if a single stopwatch step crosses
            // more than one threshold, more than one blast goes out in that tick.
            if (!this.hasFiredBomb && this.stopwatch >= this.duration * 0.4f)
            {
                base.PlayAnimation("Gesture", "FireFireball", "FireFireball.playbackRate", this.duration);
                Util.PlaySound(FireFireball.attackString, base.gameObject);
                this.FireNovaBomb();
            }

            // hasFiredBomb2 keeps this stage to a single shot, and the third stage waits on it
            // rather than on hasFiredBomb.
            if (this.hasFiredBomb && this.hasFiredBomb2 == false && this.stopwatch >= this.duration * 0.7f)
            {
                base.PlayAnimation("Gesture", "FireFireball", "FireFireball.playbackRate", this.duration);
                Util.PlaySound(FireFireball.attackString, base.gameObject);
                this.FireNovaBomb2();
            }
            // The third blast and the request to return to main happen together. Apart from this
            // branch, the state ends only through the release check below.
            if (this.hasFiredBomb2 && this.stopwatch >= this.duration)
            {
                base.PlayAnimation("Gesture", "FireFireball", "FireFireball.playbackRate", this.duration);
                Util.PlaySound(FireFireball.attackString, base.gameObject);
                this.FireNovaBomb3();
                this.outer.SetNextStateToMain();
            }
            // Releasing the primary button ends the channel on the authority, skipping any blasts
            // not yet fired.
            if (base.isAuthority && base.inputBank.skill1.justReleased)
            {
                if (base.isAuthority == true)
                {
                    this.outer.SetNextStateToMain();
                }
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Needs an interrupt of PrioritySkill or higher to cut the channel short.
            return InterruptPriority.PrioritySkill;
        }
        private void FireNovaBomb()
        {
            // The flag is set before the authority check, so every peer advances through the
            // stages and plays the same sounds and animations. Only the authority spawns the
            // effect and deals damage.
            this.hasFiredBomb = true;
            if (base.isAuthority)
            {
                
                
                Ray aimRay = base.GetAimRay();
                // The first blast is centred 2.5 units along the aim ray and the later ones at 5
                // and 7.5, so the three step forward.
                Vector3 blastCenter = aimRay.origin + 2.5f * aimRay.direction;
                explodamage = 1.5f;
                // detonate reads explodamage and position from these fields, so they must be
                // written before it is called.
                position = blastCenter;
                EffectManager.SpawnEffect(RoR2.LegacyResourcesAPI.Load<GameObject>("prefabs/effects/omnieffect/OmniExplosionVFXLemurianBruiserFireballImpact"), new EffectData
                {
                    origin = blastCenter,
                    scale = 2.5f * (1f + base.characterBody.GetBuffCount(Buffs.FireBuff) / 100f)
                }, true);
                this.detonate();
            }
        }

        protected BlastAttack.Result detonate()
        {
            // Deals 1.5 times the damage stat with no falloff. Crit is rolled from the body's crit
            // chance, and ignite from a percent chance equal to the FireBuff stack count. The
            // radius grows 1% per stack from 2.5, so 100 stacks double it to 5.
            return new BlastAttack
            {
                attacker = base.gameObject,
                inflictor = base.gameObject,
                baseDamage = this.damageStat * explodamage,
                crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                damageType = Util.CheckRoll(base.characterBody.GetBuffCount(Buffs.FireBuff), base.characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic,
                falloffModel = BlastAttack.FalloffModel.None,
                procCoefficient = 1.01f,
                radius = 2.5f * (1f + base.characterBody.GetBuffCount(Buffs.FireBuff) / 100f),
                position = position,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                teamIndex = base.teamComponent.teamIndex
            }.Fire();
        }


        private void FireNovaBomb2()
        {
            this.hasFiredBomb2 = true;
            if (base.isAuthority)
            {


                Ray aimRay = base.GetAimRay();
                Vector3 blastCenter = aimRay.origin + 5f * aimRay.direction;
                explodamage = 1.5f;
                position = blastCenter;
                EffectManager.SpawnEffect(RoR2.LegacyResourcesAPI.Load<GameObject>("prefabs/effects/omnieffect/OmniExplosionVFXLemurianBruiserFireballImpact"), new EffectData
                {
                    origin = blastCenter,
                    scale = 2.5f * (1f + base.characterBody.GetBuffCount(Buffs.FireBuff) / 100f)
                }, true);
                this.detonate2();
            }
        }

        /// <summary>
        /// Builds the same blast as detonate. Only the position written by its caller differs.
        /// </summary>
        protected BlastAttack.Result detonate2()
        {
            return new BlastAttack
            {
                attacker = base.gameObject,
                inflictor = base.gameObject,
                baseDamage = this.damageStat * explodamage,
                crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                damageType = Util.CheckRoll((float)base.characterBody.GetBuffCount(Buffs.FireBuff), base.characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic,
                falloffModel = BlastAttack.FalloffModel.None,
                procCoefficient = 1.01f,
                radius = 2.5f * (1f + base.characterBody.GetBuffCount(Buffs.FireBuff) / 100f),
                position = position,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                teamIndex = base.teamComponent.teamIndex
            }.Fire();
        }

        private void FireNovaBomb3()
        {
            this.hasFiredBomb = true;
            if (base.isAuthority)
            {


                Ray aimRay = base.GetAimRay();
                Vector3 blastCenter = aimRay.origin + 7.5f * aimRay.direction;
                explodamage = 1.5f;
                position = blastCenter;
                EffectManager.SpawnEffect(RoR2.LegacyResourcesAPI.Load<GameObject>("prefabs/effects/omnieffect/OmniExplosionVFXLemurianBruiserFireballImpact"), new EffectData
                {
                    origin = blastCenter,
                    scale = 2.5f * (1f + base.characterBody.GetBuffCount(Buffs.FireBuff) / 100f)
                }, true);
                // The blast result's hitCount decides the reward: one or more hits grants
                // CrocoRegen for 0.5 s through AddTimedBuffAuthority.
                if (this.detonate3().hitCount >= 1)
                {
                    base.characterBody.AddTimedBuffAuthority(RoR2Content.Buffs.CrocoRegen.buffIndex, 0.5f);
                }
            }
        }

        protected BlastAttack.Result detonate3()
        {
            return new BlastAttack
            {
                attacker = base.gameObject,
                inflictor = base.gameObject,
                baseDamage = this.damageStat * explodamage,
                crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                damageType = Util.CheckRoll(base.characterBody.GetBuffCount(Buffs.FireBuff) + 15f, base.characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic,
                falloffModel = BlastAttack.FalloffModel.None,
                procCoefficient = 1.01f,
                radius = 2.5f * (1f + base.characterBody.GetBuffCount(Buffs.FireBuff) / 100f),
                position = position,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                teamIndex = base.teamComponent.teamIndex
            }.Fire();
        }
    }
}
