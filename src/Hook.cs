/*
 * Patches two game methods at startup so the buffs from Buffs change stats and hits by the mod's
 * survivors trigger extra effects. The stat patch lets the game compute stats first, then adds
 * armor and adjusts move speed for each active buff. The damage patch also runs the game's logic
 * first, then checks the attacker's baseNameToken. A Lemurian gains a timed FireBuff stack with a
 * matching overlay, and an Imp spawns a bleed-applying blast and heals from bleed damage. Each
 * HookSetup call adds another copy of both handlers.
 */
using RoR2;
using UnityEngine;
using R2API.Utils;

namespace Lemurian
{
    public static class Hook
    {
        internal static void HookSetup()
        {
            // orig runs first so these changes build on the freshly computed stats instead of
            // being overwritten by them. armor and moveSpeed are written through R2API's
            // reflection helper.
            On.RoR2.CharacterBody.RecalculateStats += (orig, self) =>
            {
                orig(self);
                // Armor bonuses add up: with ArmorBuff and HeavyArmorBuff both active, the body
                // gains 40 + 140 = 180 armor.
                if (self && self.GetBuffCount(Buffs.ArmorBuff) > 0)
                    self.SetPropertyValue("armor", self.armor + 40f);

                if (self && self.GetBuffCount(Buffs.ArmorBuff2) > 0)
                    self.SetPropertyValue("armor", self.armor + 25f);

                if (self && self.GetBuffCount(Buffs.HeavyArmorBuff) > 0)
                {
                    self.SetPropertyValue("armor", self.armor + 140f);
                    // Halving happens before the FireBuff bonus, so a speed of 7 with 4 fire
                    // stacks becomes 3.5 + 0.1 = 3.6.
                    self.SetPropertyValue("moveSpeed", self.moveSpeed * 0.5f);
                };

                if (self.HasBuff(Buffs.FireBuff))
                {
                    // Each stack adds a flat 0.025 to move speed, so 10 stacks give +0.25.
                    float buffCount = self.GetBuffCount(Buffs.FireBuff);
                    self.SetPropertyValue("moveSpeed", self.moveSpeed + buffCount * 0.025f);

                };
            };

            // The game's damage logic runs before these checks, so the hit has already been
            // applied when the extra effects start.
            On.RoR2.HealthComponent.TakeDamage += (orig, self, di) =>
            {
                orig(self, di);
                // Only hits with a proc coefficient strictly above 1 qualify; a coefficient of
                // exactly 1 grants nothing.
                if (di.inflictor != null && self != null && self.GetComponent<CharacterBody>() != null && di.attacker != null && di.attacker.GetComponent<CharacterBody>() != null && di.attacker.GetComponent<CharacterBody>().baseNameToken == "Lemurian_Survivor" && di.procCoefficient > 1f)
                {
                    // Crits give a 20 second stack and other hits a 15 second one. The overlay
                    // lasts as long as the stack it marks.
                    if (di.crit)
                    {
                        di.attacker.GetComponent<CharacterBody>().AddTimedBuff(Buffs.FireBuff, 20f);
                        var modelTransform = di.attacker.GetComponent<ModelLocator>().modelTransform;
                        if (modelTransform)
                        {
                            // The overlay is attached to the GameObject that holds the model's
                            // Animator, and that object's CharacterModel is the one it draws on.
                            TemporaryOverlayInstance temporaryOverlayInstance = TemporaryOverlayManager.AddOverlay(modelTransform.GetComponent<Animator>().gameObject);
                            temporaryOverlayInstance.duration = 20f;
                            temporaryOverlayInstance.destroyComponentOnEnd = true;
                            temporaryOverlayInstance.originalMaterial = LemPrefabs.FireBuffMat;
                            temporaryOverlayInstance.inspectorCharacterModel = modelTransform.GetComponent<Animator>().gameObject.GetComponent<CharacterModel>();
                            // Overlay alpha eases from 1 down to 0 over its lifetime.
                            temporaryOverlayInstance.alphaCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
                            temporaryOverlayInstance.animateShaderAlpha = true;
                        }
                    }
                    else if (!di.crit)
                    {
                        di.attacker.GetComponent<CharacterBody>().AddTimedBuff(Buffs.FireBuff, 15f);
                        var modelTransform = di.attacker.GetComponent<ModelLocator>().modelTransform;
                        if (modelTransform)
                        {
                            TemporaryOverlayInstance temporaryOverlayInstance = TemporaryOverlayManager.AddOverlay(modelTransform.GetComponent<Animator>().gameObject);
                            temporaryOverlayInstance.duration = 15f;
                            temporaryOverlayInstance.destroyComponentOnEnd = true;
                            temporaryOverlayInstance.originalMaterial = LemPrefabs.FireBuffMat;
                            temporaryOverlayInstance.inspectorCharacterModel = modelTransform.GetComponent<Animator>().gameObject.GetComponent<CharacterModel>();
                            temporaryOverlayInstance.alphaCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
                            temporaryOverlayInstance.animateShaderAlpha = true;
                        }
                    }
                }

                if (di.inflictor != null && self != null && self.GetComponent<CharacterBody>() != null && di.attacker != null && di.attacker.GetComponent<CharacterBody>() != null && di.attacker.GetComponent<CharacterBody>().baseNameToken == "Imp_Survivor" && di.procCoefficient > 1f)
                {
                    // The blast has no base damage and a radius of 1 around the hit point, so its
                    // effect comes from the BleedOnHit it applies. NeverHitSelf keeps the Imp out
                    // of it.
                    BlastAttack blastAttack = new BlastAttack();
                    blastAttack.attacker = di.attacker;
                    blastAttack.inflictor = di.inflictor;
                    blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
                    blastAttack.position = di.position;
                    blastAttack.procCoefficient = 0.4f;
                    blastAttack.baseDamage = 0;
                    blastAttack.radius = 1;
                    blastAttack.damageType = DamageType.BleedOnHit;
                    blastAttack.Fire();
                    di.attacker.GetComponent<CharacterBody>().AddTimedBuff(Buffs.BleedHealBuff, 1f);
                }

                // Bleed ticks credited to the Imp heal it for 5% of their damage, so a 20 damage
                // tick heals 1. The final true is passed to Heal as its nonRegen flag.
                if (di.inflictor != null && self != null && self.GetComponent<CharacterBody>() != null && di.attacker != null && di.attacker.GetComponent<CharacterBody>() != null && di.attacker.GetComponent<CharacterBody>().baseNameToken == "Imp_Survivor" && di.damageColorIndex == DamageColorIndex.Bleed)
                {
                    di.attacker.GetComponent<HealthComponent>().Heal(di.damage * 0.05f, di.procChainMask, true);
                }
            };
        }
    }
}
