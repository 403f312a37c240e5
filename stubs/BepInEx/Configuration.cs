// Stands in for BepInEx.Configuration: a small working settings file (ConfigFile) in BepInEx's text
// format, its entries, and KeyboardShortcut. Types: bool, float, enums, KeyboardShortcut.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BepInEx.Configuration
{
    /// <summary>
    /// One settings file. An existing file is read on construction; what it holds waits as an
    /// orphan until an entry of that section and key is bound, which then takes the value. Every
    /// Bind and every change of a Value rewrites the file, orphans included.
    /// </summary>
    public class ConfigFile
    {
        private readonly Dictionary<ConfigDefinition, ConfigEntryBase> entries = new Dictionary<ConfigDefinition, ConfigEntryBase>();
        private readonly Dictionary<ConfigDefinition, string> orphans = new Dictionary<ConfigDefinition, string>();
        private readonly BepInPlugin owner;

        public ConfigFile(string configPath, bool saveOnInit, BepInPlugin ownerMetadata)
        {
            ConfigFilePath = configPath;
            owner = ownerMetadata;
            if (File.Exists(configPath)) Reload();
            else if (saveOnInit) Save();
        }

        public string ConfigFilePath { get; }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
            => Bind(new ConfigDefinition(section, key), defaultValue, new ConfigDescription(description));

        /// <summary>Binding a definition again returns the first entry; the new description is ignored.</summary>
        public ConfigEntry<T> Bind<T>(ConfigDefinition configDefinition, T defaultValue, ConfigDescription configDescription = null)
        {
            if (!TomlTypeConverter.CanConvert(typeof(T)))
                throw new ArgumentException("Type " + typeof(T) + " is not supported by the config system.");
            if (entries.TryGetValue(configDefinition, out var existing))
                return existing as ConfigEntry<T> ?? throw new InvalidOperationException(
                    configDefinition + " is already bound as " + existing.SettingType.Name + ".");

            var entry = new ConfigEntry<T>(this, configDefinition, defaultValue, configDescription ?? new ConfigDescription(""));
            entries[configDefinition] = entry;
            if (orphans.Remove(configDefinition, out var text)) entry.SetSerializedValue(text);
            Save();
            return entry;
        }

        private void Reload()
        {
            string section = "";
            foreach (string raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.Trim();
                if (line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2); continue; }
                string[] parts = line.Split('=', 2);
                if (parts.Length == 2) orphans[new ConfigDefinition(section, parts[0].Trim())] = parts[1].Trim();
            }
        }

        /// <summary>Writes every bound entry (with its description) and every orphan, by section.</summary>
        public void Save()
        {
            var all = entries.Select(e => (def: e.Key, entry: e.Value, text: e.Value.GetSerializedValue()))
                .Concat(orphans.Select(o => (def: o.Key, entry: (ConfigEntryBase)null, text: o.Value)));
            var sb = new StringBuilder();
            if (owner != null)
            {
                sb.Append("## Settings file was created by plugin ").Append(owner.Name).Append(" v").Append(owner.Version).Append('\n');
                sb.Append("## Plugin GUID: ").Append(owner.GUID).Append("\n\n");
            }
            foreach (var section in all.GroupBy(x => x.def.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                sb.Append('[').Append(section.Key).Append("]\n");
                foreach (var (def, entry, text) in section)
                {
                    sb.Append('\n');
                    entry?.WriteDescription(sb);
                    sb.Append(def.Key).Append(" = ").Append(text).Append('\n');
                }
                sb.Append('\n');
            }
            string dir = Path.GetDirectoryName(ConfigFilePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(ConfigFilePath, sb.ToString());
        }
    }

    /// <summary>Section and key of a setting; two with the same section and key are equal.</summary>
    public sealed record ConfigDefinition
    {
        public ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }

        public string Section { get; }
        public string Key { get; }
        public override string ToString() => Section + "." + Key;
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description)
        {
            Description = description ?? "";
        }

        public string Description { get; }
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, Type settingType, object defaultValue, ConfigDescription description)
        {
            ConfigFile = configFile;
            Definition = definition;
            SettingType = settingType;
            DefaultValue = defaultValue;
            Description = description;
        }

        public ConfigFile ConfigFile { get; }
        public ConfigDefinition Definition { get; }
        public ConfigDescription Description { get; }
        public Type SettingType { get; }
        public object DefaultValue { get; }
        public abstract object BoxedValue { get; set; }

        public string GetSerializedValue() => TomlTypeConverter.ToText(BoxedValue, SettingType);

        /// <summary>A text that does not parse is ignored, so the entry keeps its value.</summary>
        public void SetSerializedValue(string value)
        {
            try { BoxedValue = TomlTypeConverter.FromText(value, SettingType); }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                Console.Error.WriteLine("[Config] " + Definition + ": cannot read \"" + value + "\" as "
                    + SettingType.Name + "; keeping " + GetSerializedValue() + ".");
            }
        }

        internal void WriteDescription(StringBuilder sb)
        {
            if (Description.Description.Length > 0)
                sb.Append("## ").Append(Description.Description.Replace("\n", "\n## ")).Append('\n');
            sb.Append("# Setting type: ").Append(SettingType.Name).Append('\n');
            sb.Append("# Default value: ").Append(TomlTypeConverter.ToText(DefaultValue, SettingType)).Append('\n');
            if (SettingType.IsEnum)
                sb.Append("# Acceptable values: ").Append(string.Join(", ", Enum.GetNames(SettingType))).Append('\n');
        }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        internal ConfigEntry(ConfigFile configFile, ConfigDefinition definition, T defaultValue, ConfigDescription description)
            : base(configFile, definition, typeof(T), defaultValue, description)
        {
            value = defaultValue;
        }

        public T Value
        {
            get => value;
            // A new value is saved at once, but unlike BepInEx's ConfigEntry no SettingChanged
            // event is raised and no acceptable-value clamping happens, since ConfigDescription
            // here carries only text.
            set
            {
                if (Equals(this.value, value)) return;
                this.value = value;
                ConfigFile.Save();
            }
        }

        public override object BoxedValue
        {
            get => Value;
            set => Value = (T)value;
        }
    }

    /// <summary>A key, written by its name, e.g. "T". The plug-in binds only main keys.</summary>
    public struct KeyboardShortcut
    {
        public KeyboardShortcut(KeyCode mainKey) { MainKey = mainKey; }

        public KeyCode MainKey { get; }

        /// <summary>Throws FormatException on a name KeyCode does not have.</summary>
        internal static KeyboardShortcut Deserialize(string text) => new KeyboardShortcut((KeyCode)TomlTypeConverter.FromText(text, typeof(KeyCode)));

        public override string ToString() => MainKey.ToString();
    }

    /// <summary>Text form of each supported setting type; enums go by member name.</summary>
    internal static class TomlTypeConverter
    {
        /// <summary>
        /// BepInEx also converts int, string, double and more, so binding those types throws here
        /// but not there.
        /// </summary>
        private static readonly Dictionary<Type, (Func<object, string> ToText, Func<string, object> FromText)> Converters =
            new Dictionary<Type, (Func<object, string>, Func<string, object>)>
            {
                [typeof(bool)] = (v => (bool)v ? "true" : "false", s => bool.Parse(s)),
                [typeof(float)] = (v => ((float)v).ToString(CultureInfo.InvariantCulture),
                                   s => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture)),
                [typeof(KeyboardShortcut)] = (v => v.ToString(), s => KeyboardShortcut.Deserialize(s)),
            };

        public static bool CanConvert(Type type) => type.IsEnum || Converters.ContainsKey(type);

        public static string ToText(object value, Type type) => type.IsEnum ? value.ToString() : Converters[type].ToText(value);

        public static object FromText(string text, Type type)
        {
            if (!type.IsEnum) return Converters[type].FromText(text);
            string name = Enum.GetNames(type).FirstOrDefault(n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase))
                ?? throw new FormatException("\"" + text + "\" is not a member of " + type.Name + ".");
            return Enum.Parse(type, name);
        }
    }
}
