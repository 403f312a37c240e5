// Stand-in for R2API, the modding library: language tokens (stored and read back through the
// game's Language), prefab clones, skin icons, reflection helpers and the plug-in attributes.
using System;
using System.Reflection;
using RoR2;
using UnityEngine;

namespace R2API
{
    public static class LanguageAPI
    {
        public static void Add(string key, string value) => Language.strings[key] = value;
    }

    public static class PrefabAPI
    {
        // A clone that is a prefab: it does not join the scene.
        public static GameObject InstantiateClone(this GameObject g, string nameToSet) => InstantiateClone(g, nameToSet, true);
        public static GameObject InstantiateClone(this GameObject g, string nameToSet, bool registerNetwork)
        {
            var clone = g.CloneTree();
            clone.name = nameToSet;
            return clone;
        }
    }

    public static class Skins
    {
        public static Sprite CreateSkinIcon(Color top, Color right, Color bottom, Color left)
            => new Sprite { name = $"skinIcon {top} {right} {bottom} {left}" };
    }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel { NoNeedForSync, EveryoneMustHaveMod }
    public enum VersionStrictness { DifferentModVersionsAreOk, EveryoneNeedSameModVersion }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public class NetworkCompatibility : Attribute
    {
        public NetworkCompatibility(CompatibilityLevel compatibility = CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness versionStrictness = VersionStrictness.EveryoneNeedSameModVersion) { }
    }

    // Reads and writes fields and properties by name, private ones included, up the type chain.
    public static class Reflection
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static FieldInfo Field(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
                if (t.GetField(name, All | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
            throw new MissingFieldException(name);
        }
        static PropertyInfo Property(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
                if (t.GetProperty(name, All | BindingFlags.DeclaredOnly) is PropertyInfo p) return p;
            throw new MissingMemberException(name);
        }
        public static void SetFieldValue<TValue>(this object instance, string fieldName, TValue value) => Field(instance.GetType(), fieldName).SetValue(instance, value);
        public static void SetPropertyValue<TValue>(this object instance, string propName, TValue value) => Property(instance.GetType(), propName).SetValue(instance, value);
    }
}
