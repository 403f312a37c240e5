/*
 * Drives the game through the base-class helpers (pick a survivor, clear loops, press keys, wait)
 * and checks the Lemurian's transformation into the Elder and back. Results are read from two
 * places: the current state of the body's "Body" state machine, and the World.Lines log, which
 * records blasts, respawns, buffs and projectiles. ReadyLemurian and Elder build on each other to
 * set up a transformable Lemurian or an already-switched Elder. Lemurian.lastSwitchLoopCount is
 * static and survives between tests, so each test first makes sure an unused loop clear exists, or
 * spends one.
 */
using System.Linq;
using BepInEx.Configuration;
using EntityStates;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;

namespace Lemurian.Tests
{
    // The Lemurian's transformation into the Elder Lemurian (issue #5): the ready buff after a loop
    // clear, the key, the Switch state, the Elder body and its four skills, the way back.
    public class TransformationTests : GameTest
    {
        public TransformationTests(PluginFixture f) : base(f) { }

        /// <summary>
        /// Returns the current state of the first state machine named "Body"; the Elder's skills
        /// run on a separate "Weapon" machine.
        /// </summary>
        static EntityState BodyState(CharacterBody body) => body.GetComponents<EntityStateMachine>().First(m => m.customName == "Body").state;
        /// <summary>
        /// Counts log lines that start with the given prefix and contain the fragment; an empty
        /// fragment counts every line with that prefix.
        /// </summary>
        static int Count(string start, string contains) => World.Lines.Count(l => l.StartsWith(start) && l.Contains(contains));

        // Lemurian.lastSwitchLoopCount is never reset, so loops are cleared until one is
        // left that the Lemurian has not transformed in yet.
        static CharacterBody ReadyLemurian()
        {
            // Each ClearLoop must raise Run.instance.loopClearCount, or the while loop below never
            // ends.
            Pick("Lemurian_Survivor");
            while (Lemurian.lastSwitchLoopCount >= Run.instance.loopClearCount) Game.ClearLoop();
            return Game.Player;
        }

        /// <summary>
        /// The 0.2 s wait lets the Switch state finish the respawn. Clearing the log afterwards
        /// means later counts see only what the test itself does as the Elder.
        /// </summary>
        static CharacterBody Elder()
        {
            ReadyLemurian();
            Game.PressKey(KeyCode.T);
            Game.Wait(0.2f);
            World.Lines.Clear();
            return Game.Player;
        }

        /// <summary>
        /// Single() throws unless each skill family has exactly one variant, so this also checks
        /// that every Elder slot has exactly one skill.
        /// </summary>
        [Fact]
        public void ElderAndSwitchAreRegisteredWithTheirSkills()
        {
            var pack = Game.Packs.Single();
            var survivor = Game.FindSurvivor("ElderLemurian_Survivor");
            Assert.True(survivor.hidden);
            Assert.Contains(survivor.bodyPrefab, pack.bodyPrefabs);
            Assert.NotNull(survivor.bodyPrefab.GetComponent<Horns.ApplyElderHorns>());
            foreach (var type in new[] { typeof(Switch), typeof(ElderLemurianMain), typeof(ElderLemurianPrimary),
                typeof(ElderLemurianSecondary), typeof(ElderLemurianUtility), typeof(ElderLemurianSpecial) })
                Assert.Contains(type, pack.entityStateTypes);
            foreach (var skill in survivor.bodyPrefab.GetComponent<SkillLocator>().allSkills)
            {
                Assert.Contains(skill.skillFamily, pack.skillFamilies);
                Assert.Contains(skill.skillFamily.variants.Single().skillDef, pack.skillDefs);
            }
        }

        [Fact]
        public void KeyDoesNothingWithoutTheTransformBuff()
        {
            // A loop clear not yet used is spent first, so the Lemurian starts as before a loop clear.
            if (Lemurian.lastSwitchLoopCount < Run.instance.loopClearCount) Elder();
            World.Clear();
            var body = Pick("Lemurian_Survivor");
            Assert.False(HasBuff(body, "TransformBuff"));
            Game.PressKey(KeyCode.T);
            Game.Wait(0.5f);
            // The same body instance means no respawn happened.
            Assert.Same(body, Game.Player);
            Assert.IsType<LemurianMain>(BodyState(body));
            Assert.False(Logged("respawn PlayerMaster as ElderLemurian_Survivor"));
        }

        [Fact]
        public void AfterALoopClearTheKeyTurnsTheLemurianIntoTheElder()
        {
            var lemurian = ReadyLemurian();
            Assert.True(HasBuff(lemurian, "TransformBuff"));
            var enemy = Enemy(10f);
            Game.PressKey(KeyCode.T);
            // Right after the key press the body is already in Switch, and the loop clear is
            // marked as spent before the respawn completes.
            Assert.IsType<Switch>(BodyState(lemurian));
            Assert.Equal(Run.instance.loopClearCount, Lemurian.lastSwitchLoopCount);
            Game.Wait(0.2f);

            // The switch blast has radius 25, so the enemy placed at distance 10 is inside it;
            // exactly one hit is expected.
            Assert.True(Logged("blast Lemurian_Survivor", "r 25 dmg 1 proc 0 Generic hits 1"));
            Assert.True(Logged("effect Prefabs/LemSwitchEffect"));
            Assert.True(Logged("respawn PlayerMaster as ElderLemurian_Survivor"));
            // A nonzero enemy velocity shows that the blast pushed it.
            Assert.True(enemy.GetComponent<CharacterMotor>().velocity.magnitude > 0f);
            var elder = Game.Player;
            Assert.Equal("ElderLemurian_Survivor", elder.baseNameToken);
            Assert.IsType<ElderLemurianMain>(BodyState(elder));
            Assert.True(HasBuff(elder, "TransformBuff") && HasBuff(elder, "AffixRed"));
            Assert.True(Logged("overlay mdlLemurianBruiser"));
            // The Elder's stats derive from the Lemurian's config values. For example, a base
            // health of 110 gives 220, and a jump power of 20 gives 25.
            Assert.Equal(Lemurian.baseHealth.Value * 2f, elder.maxHealth);
            Assert.Equal(Lemurian.baseArmor.Value * 2f, elder.armor);
            Assert.Equal(Lemurian.baseJumpPower.Value * 1.25f, elder.baseJumpPower);
            Assert.Contains(Game.Show(), l => l.StartsWith("  displays:") && l.Contains("DisplayAffixRed(Clone)"));
        }

        [Fact]
        public void TheKeySetInTheSettingsIsTheOneThatTransforms()
        {
            // switchKey is static config shared with the other tests, so the old value is restored
            // in finally even if an assert fails.
            var old = Lemurian.switchKey.Value;
            try
            {
                Lemurian.switchKey.Value = new KeyboardShortcut(KeyCode.Y);
                var lemurian = ReadyLemurian();
                Game.PressKey(KeyCode.T);
                Game.Wait(0.2f);
                Assert.Same(lemurian, Game.Player);
                Game.PressKey(KeyCode.Y);
                Game.Wait(0.2f);
                Assert.Equal("ElderLemurian_Survivor", Game.Player.baseNameToken);
            }
            finally { Lemurian.switchKey.Value = old; }
        }

        [Fact]
        public void TheElderTurnsBackAfterThirtySecondsPlusAFifthOfItsLevel()
        {
            ReadyLemurian();
            Game.SetLevel(10);
            Game.PressKey(KeyCode.T);
            Game.Wait(0.2f);
            var elder = Game.Player;
            // At level 10 the duration is 30 + 10 / 5 = 32 s.
            Assert.True(Logged("buff ElderLemurian_Survivor TransformBuff for 32s"));
            // 0.2 + 31.5 = 31.7 s, still under 32, so the Elder must remain.
            Game.Wait(31.5f);
            Assert.Same(elder, Game.Player);

            // 32.7 s is past the buff's end, so the Elder must have switched back.
            Game.Wait(1f);
            var lemurian = Game.Player;
            Assert.Equal("Lemurian_Survivor", lemurian.baseNameToken);
            Assert.True(Logged("state ElderLemurian_Survivor Body: ElderLemurianMain -> Switch"));
            Assert.True(Logged("respawn PlayerMaster as Lemurian_Survivor"));
            // Once a loop: the Lemurian that comes back has no buff, and the key does nothing.
            Assert.False(HasBuff(lemurian, "TransformBuff"));
            Game.PressKey(KeyCode.T);
            Game.Wait(0.2f);
            Assert.Same(lemurian, Game.Player);
        }

        [Theory]
        [InlineData("primary", "SecFlameProjectile1", 2f, 3)]
        [InlineData("secondary", "ElderSecProjectile", 2.5f, 6)]
        [InlineData("utility", "ElderUtilProjectile", 1.75f, 1)]
        public void ElderProjectileSkillsFireTheirProjectiles(string slot, string projectile, float coefficient, int count)
        {
            var elder = Elder();
            Enemy(20f);
            Use(slot, 0.1f, 1.5f);
            // Damage is formatted with "0.##" and followed by a space so that, for example, "dmg
            // 24 " cannot match "dmg 24.5". An Elder damage of 12 with coefficient 2.5 gives "dmg
            // 30 ".
            Assert.Equal(count, Count("projectile ElderLemurian_Survivor fired Prefabs/Projectiles/" + projectile, $"dmg {elder.damage * coefficient:0.##} "));
            Assert.True(Logged("damage ElderLemurian_Survivor -> LemurianBody"));
            // The primary's charge effect on the mouth goes with the skill.
            Assert.DoesNotContain(World.Objects, g => g.name.StartsWith("ChargeLemurianFireballEffect"));
        }

        [Fact]
        public void ElderSpecialBurnsForThreeSecondsAndEndsWithABigBlast()
        {
            var elder = Elder();
            Enemy(10f);
            Use("special", 3.5f, 0.5f);
            // Each burn tick is a bullet at half damage and proc 0.25. The 70 to 76 range allows a
            // few ticks either way over the three seconds.
            int ticks = Count("bullet ElderLemurian_Survivor", $"dmg {elder.damage * 0.5f:0.##} proc 0.25");
            Assert.InRange(ticks, 70, 76);
            Assert.True(Logged("bullet ElderLemurian_Survivor", "hit LemurianBody"));
            // Every tick also sets off two small radius-10 blasts at full damage.
            Assert.Equal(2 * ticks, Count("blast ElderLemurian_Survivor", $"r 10 dmg {elder.damage:0.##} proc 0.75"));
            // The closing blast is single, radius 25, at 2.5 times damage with proc 1.
            Assert.Equal(1, Count("blast ElderLemurian_Survivor", $"r 25 dmg {elder.damage * 2.5f:0.##} proc 1"));
            Assert.Equal(500f, elder.GetComponent<CharacterMotor>().mass);
        }

        [Fact]
        public void ReleasingTheElderSpecialEndsItAtOnceWithItsBlast()
        {
            var elder = Elder();
            Use("special", 0.5f, 0.5f);
            // A half-second hold gives only a handful of ticks, counted here from every bullet
            // line.
            Assert.InRange(Count("bullet ElderLemurian_Survivor", ""), 5, 13);
            Assert.Equal(1, Count("blast ElderLemurian_Survivor", "r 25"));
            // Releasing the skill sends the Weapon machine back to Idle.
            Assert.True(Logged("state ElderLemurian_Survivor Weapon: ElderLemurianSpecial -> Idle"));
        }
    }
}
