// The host: does BepInEx's part (settings folder, loaded plug-ins, creating the plug-in and calling
// Awake) and the game's part (content packs, the load event), prints what got registered, then
// reads player commands from standard input, one a line (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using RiskOfOptions;
using RoR2;
using StandIn;
using UnityEngine;

static class Program
{
    /// <summary>
    /// Options come in pairs, and all setup waits until every pair is read, so an unknown or
    /// unpaired option ends the run before anything is created.
    /// </summary>
    static void Main(string[] args)
    {
        for (int i = 0; i < args.Length; i += 2)
        {
            // With an odd count the last option has no value: '--config' alone gives i = 0 and i +
            // 1 = Length = 1.
            if (i + 1 == args.Length) { Console.WriteLine($"option {args[i]} needs a value"); return; }
            // A later --config replaces an earlier one; each --with is keyed by its own value, so
            // repeating one keeps a single entry.
            if (args[i] == "--config") Paths.ConfigPath = Path.GetFullPath(args[i + 1]);
            else if (args[i] == "--with") Chainloader.PluginInfos[args[i + 1]] = new PluginInfo { Location = args[i + 1] };
            else { Console.WriteLine($"unknown option {args[i]}"); return; }
        }
        Directory.CreateDirectory(Paths.ConfigPath);

        var plugin = new GameObject("BepInEx").AddComponent<Lemurian.Loader>();
        // Registered before Awake, next to any --with entries; a --with value equal to this GUID
        // is overwritten here.
        Chainloader.PluginInfos[plugin.Info.Metadata.GUID] = plugin.Info;
        plugin.Awake();
        // Content loads after Awake, so whatever Awake set up is in place for the load event.
        Game.LoadContent();
        PrintRegistered();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Only spaces separate words; blank lines and lines whose first word starts with # are
            // skipped without echo.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            // A missing word or an unparsable number skips just that line; any other exception
            // ends Main.
            try { Command(words); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine($"cannot read '{line.Trim()}'"); }
        }
    }

    /// <summary>
    /// Invariant culture keeps '.' as the decimal point whatever the machine's locale.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Command(string[] w)
    {
        switch (w[0])
        {
            // The when guard runs first, so an unknown slot falls to default and a bare 'loadout'
            // throws inside the guard; the cast cuts '1.9' to variant 1.
            case "loadout" when Game.Slots.Contains(w[1]): Game.SetLoadout(w[1], (int)Number(w[2])); break;
            case "skin": Game.SetSkin((int)Number(w[1])); break;
            case "pick":
                var survivor = Game.FindSurvivor(w[1]);
                // Tested by its bool conversion, so a name that finds nothing only prints a
                // message.
                if (survivor) Game.Pick(survivor); else Console.WriteLine($"unknown survivor {w[1]}");
                break;
            case "enemy":
                var prefab = Game.FindBodyPrefab(w[1]);
                if (prefab) Game.SpawnEnemy(prefab, Number(w[2])); else Console.WriteLine($"unknown body {w[1]}");
                break;
            case "hold": Game.SetButton(w[1], true); break;
            case "release": Game.SetButton(w[1], false); break;
            case "key":
                // Names match case-insensitively, and Enum.TryParse also takes a plain number,
                // even one KeyCode does not name.
                if (Enum.TryParse<KeyCode>(w[1], true, out var key)) Game.PressKey(key); else Console.WriteLine($"unknown key {w[1]}");
                break;
            case "wait": Game.Wait(Number(w[1])); break;
            case "level": Game.SetLevel(Number(w[1])); break;
            case "loop": Game.ClearLoop(); break;
            case "health": Game.SetHealth(Number(w[1])); break;
            case "show": foreach (var s in Game.Show()) Console.WriteLine(s); break;
            default: Console.WriteLine($"unknown command {string.Join(' ', w)}"); break;
        }
    }

    static string Text(string token) => Language.GetString(token);
    /// <summary>
    /// Flattens to one line and cuts past 150 characters, so a 200-character text prints as 150
    /// plus '...'; null prints empty.
    /// </summary>
    static string Short(string text)
    {
        text = (text ?? "").Replace("\r", "").Replace('\n', ' ');
        return text.Length > 150 ? text.Substring(0, 150) + "..." : text;
    }

    /// <summary>
    /// The indices printed for variants and skins are the numbers that 'loadout' and 'skin' take.
    /// </summary>
    static void PrintRegistered()
    {
        foreach (var pack in Game.Packs)
        {
            Console.WriteLine($"content pack {pack.identifier}");
            foreach (var s in pack.survivorDefs)
            {
                var body = s.bodyPrefab.GetComponent<CharacterBody>();
                Console.WriteLine($"survivor {s.cachedName}: {Text(body.baseNameToken)}{(s.hidden ? " (hidden)" : "")} - {Short(Text(s.descriptionToken))}");
                var skills = body.GetComponent<SkillLocator>();
                if (skills.passiveSkill.enabled) Console.WriteLine($"  passive: {Text(skills.passiveSkill.skillNameToken)}");
                foreach (var slot in Game.Slots)
                {
                    // Slot names are read as SkillLocator field names by reflection, so Game.Slots
                    // must hold exact public field names.
                    var skill = (GenericSkill)typeof(SkillLocator).GetField(slot).GetValue(skills);
                    Console.WriteLine($"  {slot}: " + string.Join(" | ", skill.skillFamily.variants.Select((v, i) => $"{i} {Text(v.skillDef.skillNameToken)}")));
                }
                var model = body.GetComponent<ModelLocator>().modelTransform;
                var skins = model.GetComponent<ModelSkinController>().skins;
                Console.WriteLine($"  skins: " + string.Join(" | ", skins.Select((k, i) => $"{i} {Text(k.nameToken)}")));
                var rules = model.GetComponent<CharacterModel>().itemDisplayRuleSet;
                // A model with no display rule set prints 0.
                Console.WriteLine($"  item display rules: {(rules ? rules.keyAssetRuleGroups.Length : 0)}");
            }
            Console.WriteLine("buffs: " + string.Join(", ", pack.buffDefs.Select(b => b.name)));
            Console.WriteLine("projectiles: " + string.Join(", ", pack.projectilePrefabs.Select(p => p.name)));
            Console.WriteLine("effects: " + string.Join(", ", pack.effectDefs.Select(e => e.prefabName)));
            Console.WriteLine($"entity states: {pack.entityStateTypes.Count}, skills: {pack.skillDefs.Count}, skill families: {pack.skillFamilies.Count}, masters: {pack.masterPrefabs.Count}");
        }
        if (ModSettingsManager.ModIcon) Console.WriteLine($"options menu icon: {ModSettingsManager.ModIcon.name}");
        foreach (var o in ModSettingsManager.Options)
            Console.WriteLine($"option {o.Kind} [{o.Section}] {o.Key}{(o.RestartRequired ? " (restart required)" : "")}");
    }
}
