/*
 * Checks that plugin start-up leaves exactly one content pack holding four survivors in this
 * order, with the Elder hidden, plus a Lemurian language string and eight buffs.
 */
using System.Linq;
using RoR2;
using StandIn;
using Xunit;

namespace Lemurian.Tests
{
    public class StartTests : GameTest
    {
        public StartTests(PluginFixture f) : base(f) { }

        [Fact]
        public void AwakeRegistersTheThreeSurvivorsAndTheHiddenElder()
        {
            var pack = Game.Packs.Single();
            var names = pack.survivorDefs.Select(s => s.cachedName).ToList();
            // The order matters, since Assert.Equal compares the two sequences element by element.
            Assert.Equal(new[] { "Lemurian_Survivor", "ElderLemurian_Survivor", "Imp_Survivor", "LunarExploder_Survivor" }, names);
            Assert.True(pack.survivorDefs.Single(s => s.cachedName == "ElderLemurian_Survivor").hidden);
            Assert.Equal("Lemurian", Language.GetString("Lemurian_Survivor"));
            Assert.Equal(8, pack.buffDefs.Count);
        }
    }
}
