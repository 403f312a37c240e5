using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;

namespace Lemurian.Tests
{
    // The Imp: its six skills, the primary switch key, the bleed hook, and its registration.
    public class ImpTests : GameTest
    {
        public ImpTests(PluginFixture f) : base(f) { }

        static int Count(string start, string contains = "") => World.Lines.Count(l => l.StartsWith(start) && l.Contains(contains));
        static string Primary(CharacterBody imp) => imp.skillLocator.primary.skillDef.skillNameToken;

        [Fact]
        public void VoidSpikesThrowTwoSpikesThatHitTheEnemy()
        {
            Pick("Imp_Survivor");
            Enemy(10);
            Use("primary");
            Assert.Equal(2, Count("projectile Imp_Survivor fired Prefabs/Projectiles/VoidSpikeProjectile", "dmg 7.5 proc 1.01"));
            Assert.Equal(2, Count("damage Imp_Survivor -> LemurianBody 7.5 proc 1.01"));
            // The spike's blast carries the spike's proc 1.01, so each hit also bleeds.
            Assert.Equal(2, Count("blast Imp_Survivor", "BleedOnHit hits 1"));
        }

        [Fact]
        public void VoidClawsSlashTwiceForTwelveEach()
        {
            Pick("Imp_Survivor", ("primary", 1));
            Enemy(3);
            Use("primary");
            Assert.True(Logged("state Imp_Survivor Weapon: Idle -> BleedMelee"));
            Assert.Equal(2, Count("overlap Imp_Survivor hit LemurianBody", "dmg 12 proc 1.01"));
        }

        // The blink's SlashBuff (5 s) raises the next double slash by 25% and is used up by it;
        // once it has run out, the slash is plain.
        [Theory]
        [InlineData(0.5f, "dmg 15 ")]
        [InlineData(5.5f, "dmg 12 ")]
        public void SlashBuffRaisesOnlyTheNextDoubleSlash(float wait, string firstSlash)
        {
            var imp = Pick("Imp_Survivor", ("primary", 1));
            Enemy(20);
            Use("utility", 0.1f, wait);
            Use("primary");
            Assert.False(HasBuff(imp, "SlashBuff"));
            Use("primary");
            var slashes = World.Lines.Where(l => l.StartsWith("overlap Imp_Survivor hit LemurianBody")).ToList();
            Assert.Equal(4, slashes.Count);
            Assert.All(slashes.Take(2), l => Assert.Contains(firstSlash, l));
            Assert.All(slashes.Skip(2), l => Assert.Contains("dmg 12 ", l));
        }

        // Released early: five spikes. Held to the charge (2 s at attack speed 1): the five-bullet
        // laser. Either way the 5 s cooldown then blocks a second use.
        [Theory]
        [InlineData(0.1f, "projectile Imp_Survivor fired", "bullet Imp_Survivor")]
        [InlineData(2.2f, "bullet Imp_Survivor", "projectile Imp_Survivor fired")]
        public void VoidBurstFiresSpikesOnReleaseOrTheLaserWhenCharged(float hold, string fired, string notFired)
        {
            Pick("Imp_Survivor");
            Enemy(5);
            Use("secondary", hold, 1f);
            Use("secondary", hold, 1f);
            Assert.Equal(1, Count("state Imp_Survivor Weapon: Idle -> BleedSec"));
            Assert.Equal(5, Count(fired));
            Assert.False(Logged(notFired));
        }

        // Two stocks: the third press within the 4 s recharge does nothing. The stun blast has
        // proc 1, so the bleed hook (proc above 1 only) leaves it alone.
        [Fact]
        public void BlinkTeleportsStunsAndGrantsItsBuffs()
        {
            var imp = Pick("Imp_Survivor");
            Enemy(20);
            Use("utility", 0.1f, 0.5f);
            Assert.True(Logged("blast Imp_Survivor", "r 5 dmg 10 proc 1 Stun1s hits 1"));
            Assert.True(Logged("stun LemurianBody"));
            Assert.Equal(17.6f, imp.transform.position.z, 1);
            Assert.True(HasBuff(imp, "SlashBuff") && HasBuff(imp, "CloakSpeed"));
            var model = imp.modelLocator.modelTransform;
            Assert.Equal(0, model.GetComponent<CharacterModel>().invisibilityCount);
            Assert.Equal(0, model.GetComponent<HurtBoxGroup>().hurtBoxesDeactivatorCounter);
            Assert.False(Logged("blast Imp_Survivor", "BleedOnHit"));
            Use("utility", 0.1f, 0.5f);
            Use("utility", 0.1f, 0.5f);
            Assert.Equal(2, Count("state Imp_Survivor Weapon: Idle -> BleedUtil"));
        }

        // Shadow Blink keeps to the ground: aimed upward, it still dashes level the flat distance
        // ahead (2.2 x move speed 8), past the enemy on the way, and stuns where it reappears.
        [Fact]
        public void ShadowBlinkKeepsToTheGround()
        {
            var imp = Pick("Imp_Survivor", ("utility", 1));
            Enemy(10);
            imp.inputBank.aimDirection = new Vector3(0f, 0.6f, 0.8f);
            Use("utility", 0.1f, 0.5f);
            Assert.True(Logged("state Imp_Survivor Weapon: Idle -> BleedUtil2"));
            Assert.True(Logged("blast Imp_Survivor at (0, 0, 16.13) r 5 dmg 10 proc 1 Stun1s"));
            Assert.Equal(new Vector3(0f, 0f, 17.6f), imp.transform.position);
            Assert.True(HasBuff(imp, "SlashBuff") && HasBuff(imp, "CloakSpeed"));
        }

        // A tap (released before 1.25 s) pounds five times for 2x; holding ends in one 10x slam,
        // on release after 1.25 s or by itself at 2.5 s.
        [Theory]
        [InlineData(0.05f, 5, "dmg 20 ")]
        [InlineData(1.5f, 1, "dmg 100 ")]
        [InlineData(3f, 1, "dmg 100 ")]
        public void RedPlanePoundsOnATapAndSlamsWhenHeld(float hold, int blasts, string damage)
        {
            var imp = Pick("Imp_Survivor");
            Enemy(5);
            Use("special", hold, 2f);
            Assert.Equal(blasts, Count("blast Imp_Survivor at (0, 0, 0) r 7.5", damage + "proc 1.01 Generic hits 1"));
            Assert.Equal(blasts, Count("blast Imp_Survivor at (0, 0, 0) r 7.5"));
            Assert.True(Logged("state Imp_Survivor Weapon: BleedSpecial -> Idle"));
            Assert.Equal(0, imp.modelLocator.modelTransform.GetComponent<CharacterModel>().invisibilityCount);
        }

        [Fact]
        public void SwitchKeySwapsThePrimaryBothWays()
        {
            var imp = Pick("Imp_Survivor");
            Game.PressKey(KeyCode.T);
            Assert.Equal("PrimBleed2_NAME", Primary(imp));
            Use("primary");
            Assert.True(Logged("state Imp_Survivor Weapon: Idle -> BleedMelee"));
            Game.PressKey(KeyCode.T);
            Assert.Equal("PrimBleed1_NAME", Primary(imp));
            Use("primary");
            Assert.True(Logged("state Imp_Survivor Weapon: Idle -> BleedDistance"));
        }

        // The key is read at each press, so a changed setting applies at once.
        [Fact]
        public void SwitchKeyFollowsTheSetting()
        {
            var old = Imp.switchKey.Value;
            try
            {
                Imp.switchKey.Value = new KeyboardShortcut(KeyCode.Y);
                var imp = Pick("Imp_Survivor");
                Game.PressKey(KeyCode.T);
                Assert.Equal("PrimBleed1_NAME", Primary(imp));
                Game.PressKey(KeyCode.Y);
                Assert.Equal("PrimBleed2_NAME", Primary(imp));
            }
            finally { Imp.switchKey.Value = old; }
        }

        // A claw hit (proc 1.01) brings the 0-damage bleed blast at the hit point and a 1 s
        // BleedHealBuff; each 2-damage bleed tick credited to the Imp heals it by 5%, 0.1.
        [Fact]
        public void ImpHitAboveProcOneBleedsAndTheBleedHealsTheImp()
        {
            var imp = Pick("Imp_Survivor", ("primary", 1));
            Enemy(3);
            Game.SetHealth(0.5f);
            Use("primary", 0.1f, 0.3f);
            Assert.Equal(2, Count("blast Imp_Survivor at (0, 1, 3) r 1 dmg 0 proc 0.4 BleedOnHit hits 1"));
            Assert.True(Logged("dot LemurianBody Bleed"));
            Assert.True(HasBuff(imp, "BleedHealBuff"));
            Game.Wait(1.5f);
            Assert.True(Logged("damage Imp_Survivor -> LemurianBody 2 proc 0 Generic Bleed"));
            Assert.True(Logged("heal Imp_Survivor 0.1 "));
            Assert.False(HasBuff(imp, "BleedHealBuff"));
        }

        // "Imp Enabled" is read once at setup; the fixture's settings file has the default (true),
        // so the survivor is shown. Its nine skins and twelve item display rule groups are on the
        // body's model, and a chosen skin is applied at spawn.
        [Fact]
        public void EnabledImpIsShownWithItsSkinsAndItemDisplays()
        {
            Assert.Contains("Imp Enabled = true", File.ReadAllText(Path.Combine(Paths.ConfigPath, "com.Lanvalix.Lemurian.cfg")));
            var def = Game.FindSurvivor("Imp_Survivor");
            Assert.False(def.hidden);
            var model = def.bodyPrefab.GetComponent<ModelLocator>().modelTransform;
            Assert.Equal(9, model.GetComponent<ModelSkinController>().skins.Length);
            Assert.Equal(12, model.GetComponent<CharacterModel>().itemDisplayRuleSet.keyAssetRuleGroups.Length);
            try
            {
                Game.SetSkin(2);
                Pick("Imp_Survivor");
                Assert.True(Logged("skin mdlImp Imp_Lunar_SKIN (matNewt)"));
            }
            finally { Game.SetSkin(0); }
        }
    }
}
