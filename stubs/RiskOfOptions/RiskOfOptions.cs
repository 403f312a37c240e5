// Stands in for the options-menu plug-in (RiskOfOptions): the options and the mod icon it is given
// are kept in a list the host can print; there is no menu.
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;
using UnityEngine;

namespace RiskOfOptions
{
    public static class ModSettingsManager
    {
        private static readonly List<BaseOption> options = new List<BaseOption>();

        /// <summary>Every option added, in order.</summary>
        public static IReadOnlyList<BaseOption> Options => options;

        /// <summary>The last icon set, or null.</summary>
        public static Sprite ModIcon { get; private set; }

        public static void AddOption(BaseOption option) => options.Add(option ?? throw new ArgumentNullException(nameof(option)));

        public static void SetModIcon(Sprite iconSprite) => ModIcon = iconSprite;
    }
}

namespace RiskOfOptions.Options
{
    /// <summary>One menu entry for a bound setting.</summary>
    public abstract class BaseOption
    {
        private readonly ConfigEntryBase entry;
        private readonly BaseOptionConfig config;

        protected BaseOption(string kind, ConfigEntryBase entry, BaseOptionConfig config)
        {
            Kind = kind;
            this.entry = entry ?? throw new ArgumentNullException(nameof(entry), "The setting is not bound yet.");
            this.config = config ?? new BaseOptionConfig();
        }

        /// <summary>"checkbox", "keybind" or "choice".</summary>
        public string Kind { get; }
        public string Section => entry.Definition.Section;
        public string Key => entry.Definition.Key;
        public bool RestartRequired => config.restartRequired;
    }

    public class CheckBoxOption : BaseOption
    {
        public CheckBoxOption(ConfigEntry<bool> configEntry) : this(configEntry, null) { }
        public CheckBoxOption(ConfigEntry<bool> configEntry, CheckBoxConfig config) : base("checkbox", configEntry, config) { }
    }

    public class KeyBindOption : BaseOption
    {
        public KeyBindOption(ConfigEntry<KeyboardShortcut> configEntry) : base("keybind", configEntry, null) { }
    }

    /// <summary>A choice among the members of an enum setting.</summary>
    public class ChoiceOption : BaseOption
    {
        public ChoiceOption(ConfigEntryBase configEntry) : base("choice", configEntry, null) { }
    }
}

namespace RiskOfOptions.OptionConfigs
{
    public class BaseOptionConfig
    {
        public bool restartRequired;
    }

    public class CheckBoxConfig : BaseOptionConfig { }
}
