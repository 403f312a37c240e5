/*
 * Adds stat and on-hit behaviour through two game hooks. After the game recalculates a body's
 * stats, a stats hook adds flat armor for each armor buff the body has and extra move speed for
 * each FireBuff stack. After damage is applied, a damage hook checks the attacker's baseNameToken.
 * A Lemurian_Survivor attacker gets a timed FireBuff and a fire overlay, and an Imp_Survivor
 * attacker fires a small blast and may heal. Each call to HookSetup subscribes both handlers
 * again, and Loader.Awake calls it once.
 */
using UnityEngine;
using RoR2;
using BepInEx;
using R2API.Utils;
using R2API;

namespace Lemurian
{
    public static class Hook
    {
        internal static void HookSetup()
        {
            On.RoR2.CharacterBody.RecalculateStats += (orig, self) =>
            {
                // The original runs first so that the game's own recalculation sets armor and
                // moveSpeed. The additions below then stack on top instead of being overwritten.
                orig(self);

                // Only the buff's presence matters, not its stack count. The three armor checks
                // add up, so ArmorBuff plus HeavyArmorBuff gives 40 + 140 = 180 extra armor.
                if (self && self.GetBuffCount(Buffs.ArmorBuff) > 0)
                {
                    // Writes the property by name through the R2API reflection helper rather than
                    // through a plain assignment.
                    self.SetPropertyValue("armor", self.armor + 40f);
                }

                if (self && self.GetBuffCount(Buffs.ArmorBuff2) > 0)
                {
                    self.SetPropertyValue("armor", self.armor + 25f);
                }

                if (self && self.GetBuffCount(Buffs.HeavyArmorBuff) > 0)
                {
                    self.SetPropertyValue("armor", self.armor + 140f);
                }

                // Unlike armor, speed scales per stack: 4 FireBuff stacks add 4 × 0.05 = 0.2 to
                // moveSpeed.
                if (self.HasBuff(Buffs.FireBuff))
                {
                    var buffCount = self.GetBuffCount(Buffs.FireBuff);
                    self.SetPropertyValue("moveSpeed", self.moveSpeed + (buffCount * 0.05f));
                }
            };

            On.RoR2.HealthComponent.TakeDamage += (orig, self, di) =>
            {
                // The original damage is applied before the extra effects, so each effect reads
                // the same DamageInfo after the hit has landed.
                orig(self, di);

                if (di.inflictor != null && self != null && self.GetComponent<CharacterBody>() != null)
                {
                    if (di.attacker != null && di.attacker.GetComponent<CharacterBody>() != null)
                    {
                        if (di.attacker.GetComponent<CharacterBody>().baseNameToken == "Lemurian_Survivor")
                        {
                            // Only hits whose procCoefficient is strictly above 1 trigger this, so
                            // a coefficient of exactly 1 does nothing.
                            if (di.procCoefficient > 1f)
                            {
                                // Duration grows with the attacker's level: at level 10 with the
                                // default bonus of 0.25, it is 15 + 10 × 0.25 = 17.5 seconds.
                                di.attacker.GetComponent<CharacterBody>().AddTimedBuff(Buffs.FireBuff, 15f + (di.attacker.GetComponent<CharacterBody>().level * Lemurian.FireBuffDurationBonus.Value));

                                Transform modelTransform = di.attacker.GetComponent<ModelLocator>().modelTransform;

                                if (modelTransform)
                                {
                                    modelTransform.GetComponent<AimAnimator>().enabled = true;
                                    // The overlay fades its alpha from 1 to 0 over 2.5 seconds and
                                    // then removes its own component.
                                    TemporaryOverlay temporaryOverlay = modelTransform.gameObject.AddComponent<TemporaryOverlay>();
                                    temporaryOverlay.duration = 2.5f;
                                    temporaryOverlay.animateShaderAlpha = true;
                                    temporaryOverlay.alphaCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
                                    temporaryOverlay.destroyComponentOnEnd = true;
                                    temporaryOverlay.originalMaterial = LegacyResourcesAPI.Load<Material>("Materials/matOnFire");
                                    temporaryOverlay.AddToCharacerModel(modelTransform.GetComponent<CharacterModel>());
                                }
                            }
                        }
                        else if (di.attacker.GetComponent<CharacterBody>().baseNameToken == "Imp_Survivor")
                        {
                                if (di.procCoefficient > 1f)
                                {
                                    // The blast deals zero base damage within a radius of 1 around
                                    // the hit point. It carries the WeakOnHit damage type and a
                                    // proc coefficient of 0.4, and never hits the attacker.
                                    BlastAttack blastAttack = new BlastAttack();
                                    blastAttack.attacker = di.attacker;
                                    blastAttack.inflictor = di.inflictor;
                                    blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
                                    blastAttack.position = di.position;
                                    blastAttack.procCoefficient = 0.4f;
                                    blastAttack.baseDamage = 0f;
                                    blastAttack.radius = 1f;
                                    blastAttack.damageType = DamageType.WeakOnHit;
                                    blastAttack.Fire();
                                }
                            
                            // This check is separate from the procCoefficient check, so any Imp
                            // hit tagged with the Item damage color heals the attacker by 5% of
                            // the damage: 200 damage heals 10.
                            if (di.damageColorIndex == DamageColorIndex.Item)
                            {
                                di.attacker.GetComponent<HealthComponent>().Heal(di.damage * 0.05f, di.procChainMask, true);
                            }
                        }
                    }
                }
            };
        }
    }
}
