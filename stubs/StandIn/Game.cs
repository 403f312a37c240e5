// The stand-in game's own part, as the host drives it: loading the content packs and raising the
// load event, a run, the player's survivor and loadout, enemies, the player's buttons and keys,
// time, levels, loops, and a read-out of the bodies. Not part of any real API.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;

namespace StandIn
{
    public static class Game
    {
        public static readonly string[] Slots = { "primary", "secondary", "utility", "special" };
        static CharacterMaster player;
        static readonly Dictionary<string, int> loadout = new Dictionary<string, int>();
        static int skin;

        public static IEnumerable<ContentPack> Packs => ContentManager.loadedPacks;
        public static CharacterBody Player => player ? player.GetBody() : null;

        public static void LoadContent()
        {
            ContentManager.LoadContent();
            RoR2Application.RaiseOnLoad();
            if (!Run.instance) Run.instance = new GameObject("Run").AddComponent<Run>();
            if (!SceneInfo.instance) SceneInfo.instance = new GameObject("SceneInfo").AddComponent<SceneInfo>();
        }

        public static SurvivorDef FindSurvivor(string name)
            => Packs.SelectMany(p => p.survivorDefs).FirstOrDefault(s => string.Equals(s.cachedName, name, StringComparison.OrdinalIgnoreCase));

        public static CharacterBody Pick(SurvivorDef survivor)
        {
            if (player) { if (player.GetBodyObject()) UnityEngine.Object.Destroy(player.GetBodyObject()); UnityEngine.Object.Destroy(player.gameObject); }
            player = new GameObject("PlayerMaster").AddComponent<CharacterMaster>();
            player.teamIndex = TeamIndex.Player;
            player.bodyPrefab = survivor.bodyPrefab;
            player.skinIndex = skin;
            foreach (var pair in loadout) player.loadout[pair.Key] = pair.Value;
            World.Add(player.gameObject);
            var body = player.Respawn(Vector3.zero, Quaternion.identity);
            // The player enters the first stage in the body's preferred drop pod.
            if (body.preferredPodPrefab) World.Log($"pod {body.preferredPodPrefab.name} brings {body.name}");
            return body;
        }

        public static void SetLoadout(string slot, int variant)
        {
            loadout[slot] = variant;
            if (player) player.loadout[slot] = variant;
            var body = Player;
            var skill = body ? typeof(SkillLocator).GetField(slot).GetValue(body.skillLocator) as GenericSkill : null;
            if (skill && variant < skill.skillFamily.variants.Length) skill.SetBaseSkill(skill.skillFamily.variants[variant].skillDef);
        }

        public static void SetSkin(int index)
        {
            skin = index;
            if (player) player.skinIndex = index;
            var model = Player ? Player.modelLocator.modelTransform : null;
            if (model) model.GetComponent<ModelSkinController>().ApplySkin(index);
        }

        // An enemy stands the given distance in front of the player, facing it.
        public static CharacterBody SpawnEnemy(GameObject bodyPrefab, float distance)
        {
            var origin = Player ? Player.transform : null;
            var position = origin ? origin.position + origin.forward * distance : new Vector3(0, 0, distance);
            var master = new GameObject(bodyPrefab.name + "Master").AddComponent<CharacterMaster>();
            master.teamIndex = TeamIndex.Monster;
            master.bodyPrefab = bodyPrefab;
            World.Add(master.gameObject);
            return master.SpawnBody(position, Quaternion.LookRotation(origin ? origin.position - position : Vector3.back));
        }

        public static GameObject FindBodyPrefab(string name)
            => Packs.SelectMany(p => p.bodyPrefabs).FirstOrDefault(b => string.Equals(b.name, name, StringComparison.OrdinalIgnoreCase))
               ?? (name.EndsWith("Body", StringComparison.OrdinalIgnoreCase) ? Assets.Load<GameObject>(name) : null);

        public static void SetButton(string slot, bool down)
        {
            var input = Player ? Player.inputBank : null;
            if (!input) return;
            switch (slot)
            {
                case "primary": input.skill1.down = down; break;
                case "secondary": input.skill2.down = down; break;
                case "utility": input.skill3.down = down; break;
                case "special": input.skill4.down = down; break;
                case "sprint": input.sprint.down = down; break;
            }
        }

        public static void PressKey(KeyCode key)
        {
            World.PressKey(key);
            World.Step();
        }

        public static void Wait(float seconds) => World.Run(seconds);

        public static void SetLevel(float level)
        {
            if (player) player.level = level;
            foreach (var body in World.Bodies()) if (body.master == player) body.SetLevel(level);
        }

        public static void ClearLoop()
        {
            Run.instance.loopClearCount++;
            World.Log($"loop cleared ({Run.instance.loopClearCount})");
            // A loop is cleared by going on to the next stage, where the player's body is made anew.
            if (player && player.GetBody()) player.Respawn(Player.transform.position, Player.transform.rotation);
        }

        public static void SetHealth(float fraction)
        {
            if (Player) { Player.healthComponent.SetHealthFraction(fraction); World.Log($"health {Player.name} {Player.healthComponent.health:0.##}/{Player.healthComponent.fullHealth:0.##}"); }
        }

        public static IEnumerable<string> Show()
        {
            foreach (var b in World.Bodies())
            {
                var team = TeamComponent.GetObjectTeam(b.gameObject);
                yield return $"{b.name} ({Language.GetString(b.baseNameToken)}) team {team} level {b.level:0.##} health {b.healthComponent.health:0.##}/{b.healthComponent.fullHealth:0.##} armor {b.armor:0.##} damage {b.damage:0.##} move speed {b.moveSpeed:0.##} at {b.transform.position}";
                var buffs = b.BuffDefs.Select(d => $"{d.name} x{b.GetBuffCount(d)}").ToList();
                yield return "  buffs: " + (buffs.Count > 0 ? string.Join(", ", buffs) : "none");
                foreach (var m in b.GetComponents<EntityStateMachine>())
                    yield return $"  state {m.customName}: {m.state?.GetType().Name ?? "-"}";
                foreach (var s in b.skillLocator.allSkills.Where(s => s.skillDef))
                    yield return $"  skill {s.SlotName}: {Language.GetString(s.skillDef.skillNameToken)} stock {s.stock} cooldown {s.cooldownRemaining:0.##}";
                var model = b.modelLocator ? b.modelLocator.modelTransform : null;
                if (!model) continue;
                var cm = model.GetComponent<CharacterModel>();
                if (cm) yield return "  materials: " + string.Join(", ", cm.baseRendererInfos.Select(r => r.defaultMaterial ? r.defaultMaterial.name : "-"));
                var animator = model.GetComponent<Animator>();
                if (animator && animator.Bools.Any()) yield return "  animator: " + string.Join(", ", animator.Bools.Select(p => $"{p.Key} {p.Value}"));
                var displays = model.gameObject.SelfAndDescendants().Where(g => g.name.EndsWith("(Clone)")).Select(g => g.name).ToList();
                yield return "  displays: " + (displays.Count > 0 ? string.Join(", ", displays) : "none");
            }
            // The other objects in the scene (indicators, zones, effect instances...), alike ones counted.
            var others = World.Objects.Where(g => !World.Has<CharacterBody>(g) && !World.Has<CharacterMaster>(g))
                .GroupBy(g => $"{g.name} at {g.transform.position} scale {g.transform.localScale}").ToList();
            if (others.Count > 0) yield return "objects: " + string.Join(", ", others.Select(o => o.Key + (o.Count() > 1 ? $" x{o.Count()}" : "")));
        }
    }
}
