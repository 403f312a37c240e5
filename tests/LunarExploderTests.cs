using System;
using System.Linq;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;

namespace Lemurian.Tests
{
    // The Lunar Exploder: its four skills, the low-health explosion with its cooldown, and the
    // options those read at use time.
    public class LunarExploderTests : GameTest
    {
        const string Me = "LunarExploder_Survivor";
        public LunarExploderTests(PluginFixture f) : base(f) { }

        static CharacterBody PickMe() => Pick(Me);
        static int Count(string start) => World.Lines.Count(l => l.StartsWith(start));

        // Sets a setting for the test's length and puts the old value back afterwards.

        [Fact]
        public void SetupRegistersTheFourFamiliesSkinsItemDisplaysAndTheAiMaster()
        {
            var pack = Game.Packs.Single();
            var body = LunarExploder.LunarExploderPrefab;
            var skills = body.GetComponent<SkillLocator>();
            foreach (var skill in new[] { skills.primary, skills.secondary, skills.utility, skills.special })
                Assert.Contains(skill.skillFamily, pack.skillFamilies);
            var model = body.GetComponent<ModelLocator>().modelTransform;
            Assert.Equal(10, model.GetComponent<ModelSkinController>().skins.Length);
            Assert.Equal(12, model.GetComponent<CharacterModel>().itemDisplayRuleSet.keyAssetRuleGroups.Length);
            Assert.Contains(pack.masterPrefabs, m => m.GetComponent<CharacterMaster>().bodyPrefab == body);
            Assert.False(pack.survivorDefs.Single(s => s.cachedName == Me).hidden);
        }

        // Held 0.75 s, the primary blasts where it aims (the enemy 10 ahead); the aim bubble shows
        // at 2.5 with the option on and at 0 with it off.
        [Theory, InlineData(true, 2.5f), InlineData(false, 0f)]
        public void PrimaryHeldBlastsWhereItAimsAndTheOptionSizesTheBubble(bool bubble, float scale) => With(Loader.LunarAimBubble, bubble, () =>
        {
            PickMe();
            Enemy(10);
            Game.SetButton("primary", true);
            Game.Wait(0.5f);
            var marker = World.Objects.Single(g => g.name == "Prefabs/LunDicator(Clone)");
            Assert.Equal(scale, marker.transform.localScale.x);
            Assert.False(Logged("blast"));
            Game.Wait(0.3f);
            Game.SetButton("primary", false);
            Game.Wait(0.2f);
            Assert.Equal(1, Count("blast LunarExploder_Survivor at (0, 2.5, 9.5) r 7.5 dmg 20 proc 1 Generic hits 1"));
            Assert.True(Logged("damage LunarExploder_Survivor -> LemurianBody 20 proc 1"));
        });

        // Aimed at open sky, it blasts at the marker at full range, not at the world's origin.
        [Fact]
        public void PrimaryAimedAtNothingBlastsAtTheMarker()
        {
            PickMe();
            Enemy(10).transform.position = new Vector3(5f, 0f, 0f);
            Use("primary", 0.8f, 0.2f);
            Assert.Equal(1, Count("blast"));
            Assert.True(Logged("blast LunarExploder_Survivor at (0, 1.5, 1000) r 7.5", "hits 0"));
        }

        [Fact]
        public void PrimaryReleasedBeforeItsHoldEndsFiresNothing()
        {
            PickMe();
            Enemy(10);
            Use("primary", 0.4f, 0.5f);
            Assert.True(Logged("state LunarExploder_Survivor Weapon: LunarPrimary -> Idle"));
            Assert.False(Logged("blast"));
            Assert.DoesNotContain(World.Objects, g => g.name == "Prefabs/LunDicator(Clone)");
        }

        // Blast and stun at its feet, a zone there that burns what stands in it, an upward push;
        // two charges, so a third press at once does nothing.
        [Fact]
        public void SecondaryBlastsAndBurnsAtItsFeetPushesUpAndHasTwoCharges()
        {
            var me = PickMe();
            var enemy = Enemy(1);
            Use("secondary", 0.05f, 0.5f);
            Assert.True(Logged("blast LunarExploder_Survivor", "r 10 dmg 50 proc 1 Stun1s hits 1"));
            Assert.True(Logged("stun LemurianBody"));
            Assert.True(Logged("projectile LunarExploder_Survivor fired Prefabs/Projectiles/LunarDot at (0, 0, 0)"));
            Assert.True(Logged("zone Prefabs/Projectiles/LunarDot hits LemurianBody"));
            Assert.True(me.transform.position.y > 3f);
            Use("secondary", 0.05f, 0.1f);
            Use("secondary", 0.05f, 0.1f);
            Assert.Equal(2, Count("blast LunarExploder_Survivor"));
            Assert.Equal(0, me.skillLocator.secondary.stock);
        }

        // Held, it marks the aimed point (the enemy 10 ahead); released, it jumps there and blasts,
        // pulls and nullifies the enemy and armors the user.
        [Fact]
        public void UtilityJumpsToTheMarkBlastsPullsNullifiesAndArmors()
        {
            var me = PickMe();
            var enemy = Enemy(10);
            Use("utility", 0.3f, 0.3f);
            Assert.True(Logged("blast LunarExploder_Survivor at (0, 2.5, 9.5) r 10 dmg 75 proc 1.01 BlightOnHit hits 1"));
            Assert.Equal(9.5f, me.transform.position.z, 1);
            Assert.True(enemy.transform.position.z < 9.9f);
            Assert.True(HasBuff(enemy, "Nullified"));
            Assert.True(HasBuff(me, "ArmorBuff2"));
            Assert.Equal(50f, me.armor);
        }

        // Nothing within reach of the mark: no pull, no armor.
        [Fact]
        public void UtilityWithNothingNearTheMarkGivesNoArmor()
        {
            var me = PickMe();
            Use("utility", 0.3f, 0.3f);
            Assert.True(Logged("blast LunarExploder_Survivor at (0, 1.5, 75)", "hits 0"));
            Assert.False(HasBuff(me, "ArmorBuff2"));
        }

        // Blast of 15x within 25 around it; each body found gets a burst, drawn with the black
        // explosion when the option is on (which also adds one big one) and LunGoDeath when off.
        [Theory, InlineData(true), InlineData(false)]
        public void SpecialBlastsAroundAndTheOptionAddsTheBlackExplosion(bool black) => With(Loader.LunarBlackExplo, black, () =>
        {
            PickMe();
            var near = Enemy(10);
            var far = Enemy(30);
            Use("special", 0.05f, 0.3f);
            Assert.True(Logged("blast LunarExploder_Survivor at (0, 1, 0) r 25 dmg 150 proc 1 Generic hits 1"));
            Assert.False(near.healthComponent.alive);
            Assert.Equal(100f, far.healthComponent.health, 0);
            Assert.Equal(black, Logged("effect VoidRaidCrabDeathExplosionEffect at (0, 0, 0) scale 25"));
            Assert.True(Logged(black ? "effect VoidRaidCrabDeathExplosionEffect at (0, 1, 10)" : "effect Prefabs/LunGoDeath at (0, 1, 10)"));
            Assert.DoesNotContain(World.Objects, g => g.name.StartsWith("VoidRaidCrabDeathExplosionEffect"));
        });

        // At low health it charges for 2 s, then lays a zone on and cripples every body of another
        // team within 100.
        [Fact]
        public void LowHealthChargesThenBurnsAndCripplesTheBodiesAround()
        {
            var me = PickMe();
            var near = Enemy(10);
            var far = Enemy(120);
            Game.SetHealth(0.2f);
            Game.Wait(1.9f);
            Assert.False(HasBuff(me, "ExplodeBuff"));
            Assert.False(HasBuff(near, "Cripple"));
            Game.Wait(0.2f);
            Assert.True(HasBuff(me, "ExplodeBuff"));
            Assert.True(HasBuff(near, "Cripple"));
            Assert.False(HasBuff(far, "Cripple"));
            Assert.Equal(1, Count("projectile LunarExploder_Survivor fired Prefabs/Projectiles/LunarDot at (0, 0, 10)"));
            Game.Wait(0.5f);
            Assert.True(near.healthComponent.health < 100f);
        }

        // ExplodeBuff blocks a new charge for 60 s; once it ends, low health sets it off again.
        [Fact]
        public void ExplodeBuffBlocksTheNextExplosionFor60Seconds()
        {
            var me = PickMe();
            Game.SetHealth(0.2f);
            Game.Wait(2.1f);
            Assert.Equal(1, Count("buff LunarExploder_Survivor +ExplodeBuff"));
            Game.SetHealth(0.2f);
            Game.Wait(5f);
            Assert.Equal(1, Count("buff LunarExploder_Survivor +ExplodeBuff"));
            Game.Wait(55f);
            Assert.False(HasBuff(me, "ExplodeBuff"));
            Game.SetHealth(0.2f);
            Game.Wait(2.1f);
            Assert.Equal(2, Count("buff LunarExploder_Survivor +ExplodeBuff"));
        }

        // While sprinting, the animator's sprint flag stays off unless the option is on.
        [Theory, InlineData(false), InlineData(true)]
        public void SprintAnimationFollowsTheOption(bool enabled) => With(LunarExploder.sprintingenabled, enabled, () =>
        {
            var me = PickMe();
            Game.SetButton("sprint", true);
            Game.Wait(0.1f);
            Assert.True(me.isSprinting);
            Assert.Equal(enabled, me.modelLocator.modelTransform.GetComponent<Animator>().GetBool("isSprinting"));
        });
    }
}
