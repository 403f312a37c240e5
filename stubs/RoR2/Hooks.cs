// Stand-in for the hook library's generated `On.` events for the two game methods the plug-in
// hooks. A hook receives the original method (or the next hook) and calls it itself; the game
// method runs the chain, the last hook added running first.
using System;
using System.Collections.Generic;

namespace On.RoR2
{
    public static class CharacterBody
    {
        public delegate void orig_RecalculateStats(global::RoR2.CharacterBody self);
        public delegate void hook_RecalculateStats(orig_RecalculateStats orig, global::RoR2.CharacterBody self);
        static readonly List<hook_RecalculateStats> hooks = new List<hook_RecalculateStats>();
        public static event hook_RecalculateStats RecalculateStats
        {
            add { hooks.Add(value); global::RoR2.CharacterBody.ResetHooks(); }
            remove { hooks.Remove(value); global::RoR2.CharacterBody.ResetHooks(); }
        }
        internal static orig_RecalculateStats Wrap(orig_RecalculateStats orig)
        {
            foreach (var h in hooks) { var next = orig; var hook = h; orig = self => hook(next, self); }
            return orig;
        }
    }

    public static class HealthComponent
    {
        public delegate void orig_TakeDamage(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
        public delegate void hook_TakeDamage(orig_TakeDamage orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
        static readonly List<hook_TakeDamage> hooks = new List<hook_TakeDamage>();
        public static event hook_TakeDamage TakeDamage
        {
            add { hooks.Add(value); global::RoR2.HealthComponent.ResetHooks(); }
            remove { hooks.Remove(value); global::RoR2.HealthComponent.ResetHooks(); }
        }
        internal static orig_TakeDamage Wrap(orig_TakeDamage orig)
        {
            foreach (var h in hooks) { var next = orig; var hook = h; orig = (self, di) => hook(next, self, di); }
            return orig;
        }
    }
}
