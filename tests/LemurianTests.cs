/*
 * Tests drive the Lemurian survivor inside the test host and check the results in the host's log
 * or on the body itself. Each test picks the body with a loadout through Lem and may place a foe
 * with Enemy. It then presses a skill for a hold time and waits, either through Use or through
 * Game.SetButton and Game.Wait. Expected texts are substrings matched with Contains, so a trailing
 * space or a longer number is often what tells two cases apart. Options are changed only inside
 * With, and the skin test sets skin 0 again at its end.
 */
using System;
using System.Linq;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;

namespace Lemurian.Tests
{
    // The Lemurian survivor as the host drives it: each skill, the stat and damage hooks, horns,
    // drop pod, skins and item displays; then the rules they rest on.
    public class LemurianTests : GameTest
    {
        public LemurianTests(PluginFixture f) : base(f) { }

        // Picks the Lemurian with the given loadout; crits are turned off on this body so that
        // damage and buff times do not depend on a roll.
        static CharacterBody Lem(params (string, int)[] loadout)
        {
            var body = Pick("Lemurian_Survivor", loadout);
            body.baseCrit = 0f;
            // The crit stat is derived from baseCrit only when stats are recomputed, so without
            // this call the body would keep the crit chance it was picked with.
            body.RecalculateStats();
            return body;
        }

        // Each text appears in the log, in this order.
        static void InOrder(params string[] texts)
        {
            int at = 0;
            foreach (var t in texts)
            {
                // Each search starts one line past the previous match, so a repeated text needs
                // that many separate lines; the five "SecFlameProjectile1 at" entries demand five
                // projectile lines in turn. The start index never exceeds the line count, so
                // FindIndex returns -1 rather than throwing.
                at = World.Lines.FindIndex(at, l => l.Contains(t));
                Assert.True(at >= 0, $"'{t}' not logged in order:\n" + string.Join("\n", World.Lines));
                at++;
            }
        }

        /// <summary>
        /// Searches every content pack; First throws if no buff has the name, and where two packs
        /// share a name the earlier pack wins.
        /// </summary>
        static BuffDef Buff(string name) => Game.Packs.SelectMany(p => p.buffDefs).First(b => b.name == name);

        /// <summary>
        /// Counts lines, not occurrences, and matches substrings, so "15 proc" counts blasts with a
        /// proc of 1 and of 1.01 alike.
        /// </summary>
        static int Count(string text) => World.Lines.Count(l => l.Contains(text));


        /// <summary>
        /// After the slot and variant come the foe's distance, the seconds the button is held, the
        /// seconds waited after release, and then the log texts in order. In the second row, three
        /// blasts step 2 units forward (2.8, 4.8, 6.8) with radii 2.5, 3.25 and 4.02. The FireBuff
        /// follows only the proc 1.01 one, and the trailing space in "proc 1 " keeps it from
        /// matching "proc 1.01".
        /// </summary>
        [Theory]
        [InlineData("primary", 0, 20f, 0.1f, 1f, "fired Prefabs/Projectiles/PrimFlameProjectile", "PrimFlameProjectile hit LemurianBody", "+FireBuff (1)")]
        [InlineData("primary", 1, 5f, 0.8f, 0.2f, "at (0, 1.65, 2.8) r 2.5 dmg 15 proc 1 ", "at (0, 1.65, 4.8) r 3.25 dmg 15 proc 1.01", "+FireBuff (1)", "at (0, 1.65, 6.8) r 4.02 dmg 15 proc 1 ")]
        [InlineData("primary", 2, 20f, 0.6f, 0.2f, "Idle -> Primary3", "at (0, 0, 20) r 3.5 dmg 7 proc 0.75", "at (0, 0, 20) r 2 dmg 0 proc 1.01", "Primary3 -> Idle")]
        [InlineData("secondary", 0, 20f, 0.1f, 1.5f, "SecFlameProjectile1 at", "SecFlameProjectile1 at", "SecFlameProjectile1 at", "SecFlameProjectile1 at", "SecFlameProjectile1 at", "r 2.5 dmg 30 proc 1.01", "+FireBuff (1)")]
        [InlineData("secondary", 1, 20f, 0.1f, 1.5f, "SecFlameProjectile2 at", "SecFlameProjectile2 at", "r 4 dmg 20 proc 1.01", "SecFlameProjectile2 at", "SecFlameProjectile2 at", "SecFlameProjectile2 at", "Secondary2 -> Idle")]
        [InlineData("secondary", 2, 20f, 0.3f, 1f, "Idle -> Secondary3", "fired Prefabs/Projectiles/SecFlameProjectile3", "r 10 dmg 50 proc 1.01", "+FireBuff (1)")]
        [InlineData("utility", 0, 10f, 0.1f, 3f, "Idle -> Utility1", "effect Prefabs/LemJumpUtil1", "fired Prefabs/Projectiles/UtilFlameProjectile ", "r 12.5 dmg 50 proc 1.01", "zone Prefabs/Projectiles/UtilFlameProjectile hits LemurianBody")]
        [InlineData("utility", 1, 10f, 1f, 0.5f, "Idle -> Utility2", "r 5.5 dmg 125 proc 1.01 IgniteOnHit hits 1", "Utility2 -> Idle")]
        [InlineData("special", 0, 10f, 1f, 0.1f, "Idle -> Special1", "+HeavyArmorBuff", "bullet Lemurian_Survivor from (0, 1.65, 0.8) dmg 5 proc 0.4", "-> LemurianBody 5 proc 0.4")]
        [InlineData("special", 1, 10f, 0.1f, 2.5f, "Idle -> Special2Charge", "+HeavyArmorBuff", "Special2Charge -> Idle", "Idle -> Special2Explosion", "at (0, 0, 0) r 20 dmg 250 proc 1 IgniteOnHit hits 1")]
        public void EachSkillGivesItsResult(string slot, int variant, float distance, float hold, float after, params string[] expected)
        {
            // The tuple selects that slot's variant by index; the other slots keep their defaults.
            Lem((slot, variant));
            Enemy(distance);
            Use(slot, hold, after);
            InOrder(expected);
        }

        /// <summary>
        /// With aim assist on, the blast moves to the foe 1 unit off the aim line and hits it. With
        /// it off, the blast lands on the aim line at z 250.8, far past the foe, and hits nothing.
        /// </summary>
        [Theory]
        [InlineData(true, "at (1, 0, 60) r 3.5 dmg 7 proc 0.75 Generic hits 1")]
        [InlineData(false, "at (0, 1.65, 250.8) r 3.5 dmg 7 proc 0.75 Generic hits 0")]
        public void LaserAimAssistLocksOntoAFoeNearTheCrosshair(bool on, string blast) => With(Loader.aimAssist, on, () =>
        {
            Lem(("primary", 2));
            // Enemy's result is moved, so the foe no longer sits on the forward line where Enemy
            // placed it.
            Enemy(60f).transform.position = new Vector3(1f, 0f, 60f);
            Use("primary", 0.4f, 0.1f);
            Assert.True(Logged("blast Lemurian_Survivor", blast));
        });

        // An ally nearer the crosshair is passed over for the foe.
        [Fact]
        public void LaserAimAssistLocksOntoFoesOnly() => With(Loader.aimAssist, true, () =>
        {
            Lem(("primary", 2));
            // This body sits on the aim line at 30 and is nearer the crosshair than the foe, but
            // its team is now Player.
            Enemy(30f).GetComponent<TeamComponent>().teamIndex = TeamIndex.Player;
            Enemy(60f).transform.position = new Vector3(2f, 0f, 60f);
            Use("primary", 0.4f, 0.1f);
            Assert.True(Logged("blast Lemurian_Survivor", "at (2, 0, 60) r 3.5 dmg 7 proc 0.75 Generic hits 1"));
            // No blast lands where the ally stands.
            Assert.False(Logged("blast Lemurian_Survivor", "at (0, 0, 30)"));
        });

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ExplosionZoomRequestsTheCameraOnlyWhenOn(bool on) => With(Loader.ExploZoom, on, () =>
        {
            Lem(("special", 1));
            Use("special", 0.1f, 2.5f);
            // The request and its release come as a pair, so when the option is off neither is
            // logged, while the blast below still goes off.
            Assert.Equal(on, Logged("camera Lemurian_Survivor aim Aura requested"));
            Assert.Equal(on, Logged("camera Lemurian_Survivor aim Aura released"));
            Assert.True(Logged("blast Lemurian_Survivor", "r 20"));
        });

        [Fact]
        public void StatHookAddsArmorAndSpeedForTheBuffs()
        {
            var body = Lem(("primary", 1), ("special", 1));
            Enemy(5f);
            // The button is held rather than used through Use, so the armor can be read while the
            // skill is still running.
            Game.SetButton("primary", true);
            Game.Wait(0.7f);
            Assert.Equal(50f, body.armor);            // ArmorBuff +40
            Game.SetButton("primary", false);
            Game.Wait(0.5f);
            Assert.Equal(10f, body.armor);            // lapsed with the skill
            Assert.Equal(1, body.GetBuffCount(Buff("FireBuff")));   // from the proc 1.01 blast
            // A single FireBuff stack adds 0.025 to the base move speed of 7.
            Assert.Equal(7f + 0.025f, body.moveSpeed, 3);
            Use("special", 0.1f, 0.5f);
            Assert.Equal(150f, body.armor);           // HeavyArmorBuff +140
            // Speed falls to 3.5 while the heavy-armor skill runs; the FireBuff stack's 0.025
            // still comes on top of it.
            Assert.Equal(3.5f + 0.025f, body.moveSpeed, 3);
        }

        [Theory]
        [InlineData(100f, "FireBuff for 20s")]
        [InlineData(0f, "FireBuff for 15s")]
        public void AFireHitGivesATimedStackAndOverlay(float crit, string buff)
        {
            var body = Lem();
            // This overrides the zero crit that Lem set, so the 100 case crits every hit.
            body.baseCrit = crit;
            body.RecalculateStats();
            Enemy(20f);
            Use("primary", 0.1f, 0.5f);
            // A critical fire hit makes the stack last 20 s instead of 15 s, and the burning
            // overlay is put on the model after the stack.
            InOrder("PrimFlameProjectile hit LemurianBody", "+FireBuff (1)", buff, "overlay mdlLemurian");
        }

        [Fact]
        public void OnlyHitsAboveProcOneGiveStacksAndEachStackExpiresOnItsOwn()
        {
            var body = Lem(("primary", 1));
            Enemy(5f);
            Use("primary", 0.8f, 0.1f);                // blasts at proc 1, 1.01 and 1
            // All three blasts hit the foe, but only the proc 1.01 blast adds a stack.
            Assert.Equal(3, Count("-> LemurianBody 15 proc"));
            Assert.Equal(1, body.GetBuffCount(Buff("FireBuff")));
            Game.Wait(5f);
            Use("primary", 0.8f, 0.1f);
            // The first Use takes 0.9 s, so the second stack is added between about 5.9 s and 6.7
            // s, while the first stack dates from before 0.8 s.
            Assert.Equal(2, body.GetBuffCount(Buff("FireBuff")));
            Game.Wait(10f);
            // At 16.8 s the first stack, at most 15 s old, has ended, but the second has not. A
            // timer shared by both and reset by the second stack would still show 2 here.
            Assert.Equal(1, body.GetBuffCount(Buff("FireBuff")));
            Game.Wait(6f);
            // At 22.8 s the second stack's 15 s are also over.
            Assert.Equal(0, body.GetBuffCount(Buff("FireBuff")));
            Assert.Equal(7f, body.moveSpeed);
        }

        [Theory]
        [InlineData(Loader.HornChoser.Fire, "DisplayAffixRed")]
        [InlineData(Loader.HornChoser.Ice, "DisplayAffixWhite")]
        [InlineData(Loader.HornChoser.Thunder, "DisplayAffixBlue")]
        [InlineData(Loader.HornChoser.Haunted, "DisplayAffixHaunted")]
        [InlineData(Loader.HornChoser.Poison, "DisplayAffixPoison")]
        [InlineData(Loader.HornChoser.Gold, "DisplayEliteAurelioniteEquipment")]
        [InlineData(Loader.HornChoser.Lunar, "DisplayAffixLunar")]
        [InlineData(Loader.HornChoser.Void, "DisplayEliteVoidEquipment")]
        [InlineData(Loader.HornChoser.Bead, "DisplayEliteBeadEquipment")]
        [InlineData(Loader.HornChoser.Antler, "DisplayEliteEarthEquipment")]
        public void TheChosenHornsAreAttachedOnSpawn(Loader.HornChoser choice, string display)
            => With(Loader.Hornchoser, choice, () => Assert.Equal(new[] { display + "(Clone)" }, Displays(Lem())));

        [Fact]
        public void NoHornsWithEliteHornsOff() => With(Loader.EliteHorns, false, () => Assert.Empty(Displays(Lem())));

        /// <summary>
        /// Unity names instantiated copies with "(Clone)", so only spawned displays are kept and
        /// the model's own bones are left out.
        /// </summary>
        static string[] Displays(CharacterBody body)
            => body.modelLocator.modelTransform.GetComponentsInChildren<Transform>().Select(t => t.name).Where(n => n.EndsWith("(Clone)")).ToArray();

        [Fact]
        public void TheBodyComesInThePluginsDropPod()
        {
            // This checks the prefab's field; the log line below checks that the pod is actually
            // used when the body spawns.
            Assert.Same(LemPrefabs.LemPodprefab, Lemurian.myCharacter.GetComponent<CharacterBody>().preferredPodPrefab);
            Lem();
            Assert.True(Logged("pod LemPodPrefab brings Lemurian_Survivor"));
        }

        [Fact]
        public void TenSkinsAreRegisteredAndTheChosenOnesMaterialShows()
        {
            var skins = Lemurian.myCharacter.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>().skins;
            Assert.Equal(10, skins.Length);
            try
            {
                var body = Lem();
                for (int i = 0; i < skins.Length; i++)
                {
                    // The material is read again after each switch, so this checks the live model
                    // and not just the registered skin data.
                    Game.SetSkin(i);
                    var shown = body.modelLocator.modelTransform.GetComponent<CharacterModel>().baseRendererInfos[0].defaultMaterial;
                    Assert.Same(skins[i].skinDefParams.rendererInfos[0].defaultMaterial, shown);
                }
                // With ten different materials, the per-skin check cannot pass just by every skin
                // sharing one material.
                Assert.Equal(10, skins.Select(s => s.skinDefParams.rendererInfos[0].defaultMaterial.name).Distinct().Count());
            }
            finally { Game.SetSkin(0); }
        }

        [Fact]
        public void TheItemDisplayRuleSetIsFilledOnLoad()
        {
            var rules = Lemurian.myCharacter.GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().itemDisplayRuleSet;
            Assert.Equal("idrsLemurian", rules.name);
            // 54 is the number of key-asset rule groups expected in idrsLemurian.
            Assert.Equal(54, rules.keyAssetRuleGroups.Length);
            Assert.NotEmpty(rules.FindDisplayRuleGroup(RoR2Content.Equipment.AffixRed).rules);
        }

        [Fact]
        public void TwoStockThrowsThenNoneUntilEachRechargesInThreeSeconds()
        {
            // The secondary variant 2 throw has two stocks, so the third use finds none and fires
            // nothing.
            var body = Lem(("secondary", 2));
            Use("secondary", 0.2f, 0.2f);
            Use("secondary", 0.2f, 0.2f);
            Use("secondary", 0.2f, 0.2f);
            Assert.Equal(2, Count("fired Prefabs/Projectiles/SecFlameProjectile3"));
            Assert.Equal(0, body.skillLocator.secondary.stock);
            Game.Wait(3f);
            // Stocks come back one at a time, each 3 s after the one before.
            Assert.Equal(1, body.skillLocator.secondary.stock);
            Game.Wait(3f);
            Assert.Equal(2, body.skillLocator.secondary.stock);
        }

        [Theory]
        [InlineData("utility", 1, 7f)]       // 7.5 s from the end of the held skill
        [InlineData("special", 0, 7.5f)]     // 10 s from activation
        public void CooldownStartsWhereTheSkillSays(string slot, int variant, float left)
        {
            var body = Lem((slot, variant));
            // Hold 2 s plus 0.5 s after gives 2.5 s from activation and 0.5 s from release. So the
            // utility should have 7.5 − 0.5 = 7 s left and the special 10 − 2.5 = 7.5 s, each
            // checked to within 0.1 s.
            Use(slot, 2f, 0.5f);
            var skill = slot == "utility" ? body.skillLocator.utility : body.skillLocator.special;
            Assert.Equal(0, skill.stock);
            Assert.InRange(skill.cooldownRemaining, left - 0.1f, left + 0.1f);
        }

        [Theory]
        [InlineData("primary", 1, 0.5f, "r 2.5 ", "r 3.25")]          // the blasts not reached are skipped
        [InlineData("utility", 1, 0.5f, "r 3.25 dmg 125", "r 10 ")]   // the blast has the radius reached
        [InlineData("utility", 1, 3f, "r 10 dmg 125", null)]          // which stops growing at 10
        public void ReleasingTheButtonEndsTheSkill(string slot, int variant, float hold, string blast, string never)
        {
            Lem((slot, variant));
            Enemy(5f);
            Use(slot, hold, 1f);
            Assert.True(Logged("blast Lemurian_Survivor", blast));
            if (never != null) Assert.False(Logged("blast Lemurian_Survivor", never));
        }

        [Fact]
        public void ReleasingTheBreathEndsItEarly()
        {
            var body = Lem(("special", 0));
            Enemy(10f);
            Use("special", 0.5f, 1f);
            // If the state change is never logged, FindIndex gives -1 and Skip(-1) keeps the whole
            // log, so the bullet check then covers every line.
            int end = World.Lines.FindIndex(l => l.Contains("Special1 -> Idle"));
            // Half a second of breath gives between 6 and 9 bullets.
            Assert.InRange(Count("bullet Lemurian_Survivor"), 6, 9);
            Assert.DoesNotContain(World.Lines.Skip(end), l => l.StartsWith("bullet"));
            // The armor buff granted by the breath is removed when it ends early.
            Assert.Equal(0, body.GetBuffCount(Buff("HeavyArmorBuff")));
            // The flame's effect goes with the breath, and no copy of it is left in the scene.
            Assert.DoesNotContain(World.Objects, g => g.name.StartsWith("Prefabs/SpecialFlame"));
        }

        // A skill that shows its own crosshair gives it back when it ends, so only the main
        // state's request is left.
        [Theory]
        [InlineData("primary", 2)]
        [InlineData("special", 0)]
        public void ASkillsCrosshairIsReleasedWhenItEnds(string slot, int variant)
        {
            Lem((slot, variant));
            Use(slot, 0.5f, 1f);
            var crosshairs = World.Lines.Where(l => l.StartsWith("crosshair Lemurian_Survivor")).ToList();
            // Requests minus releases must be 1: every request the skill makes is released, and
            // only the main state's request is left.
            Assert.Equal(1, crosshairs.Count(l => l.EndsWith("requested")) - crosshairs.Count(l => l.EndsWith("released")));
        }

        [Fact]
        public void TheThrowLeavesOnlyWhenReleased()
        {
            Lem(("secondary", 2));
            Game.SetButton("secondary", true);
            Game.Wait(1f);
            // No projectile is fired while the throw is held, even after a full second.
            Assert.False(Logged("projectile"));
            Game.SetButton("secondary", false);
            Game.Wait(0.1f);
            Assert.True(Logged("projectile Lemurian_Survivor fired Prefabs/Projectiles/SecFlameProjectile3"));
        }
    }
}
