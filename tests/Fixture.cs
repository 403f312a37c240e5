using System;
using System.IO;
using System.Linq;
using BepInEx;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lemurian.Tests
{
    // Loads the plug-in once per test run, as the host does: a fresh settings folder, the plug-in
    // created and woken, the content packs loaded and the load event raised.
    public class PluginFixture
    {
        public PluginFixture()
        {
            Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "lemurian-tests-" + Guid.NewGuid().ToString("N"));
            World.Output = null;
            var plugin = new GameObject("BepInEx").AddComponent<Loader>();
            plugin.Awake();
            Game.LoadContent();
        }
    }

    [CollectionDefinition("plugin")]
    public class PluginCollection : ICollectionFixture<PluginFixture> { }

    [Collection("plugin")]
    public abstract class GameTest
    {
        protected GameTest(PluginFixture fixture) { World.Clear(); }

        protected static RoR2.CharacterBody Pick(string survivor, params (string slot, int variant)[] loadout)
        {
            foreach (var slot in Game.Slots) Game.SetLoadout(slot, 0);
            foreach (var (slot, variant) in loadout) Game.SetLoadout(slot, variant);
            return Game.Pick(Game.FindSurvivor(survivor));
        }

        protected static RoR2.CharacterBody Enemy(float distance = 10f)
            => Game.SpawnEnemy(Game.FindBodyPrefab("LemurianBody"), distance);

        // Holds a button for the given time, then releases it and lets the given time pass.
        protected static void Use(string slot, float hold = 0.1f, float after = 1f)
        {
            Game.SetButton(slot, true);
            Game.Wait(hold);
            Game.SetButton(slot, false);
            Game.Wait(after);
        }

        protected static bool HasBuff(RoR2.CharacterBody body, string name) => body.BuffDefs.Any(d => d.name == name);

        // Runs with a setting changed as the options menu would change it, then puts it back.
        protected static void With<T>(BepInEx.Configuration.ConfigEntry<T> entry, T value, Action run)
        {
            var old = entry.Value;
            entry.Value = value;
            try { run(); } finally { entry.Value = old; }
        }

        protected static bool Logged(string start, string contains = "") => World.Lines.Any(l => l.StartsWith(start) && l.Contains(contains));
    }
}
