// Stand-in for the game's content catalogues (RoR2.RoR2Content, RoR2.DLC1Content, RoR2.DLC2Content):
// only the item, equipment and buff defs that src/ reads, each made once and named after its field.
namespace RoR2
{
    internal static class ContentStandIn
    {
        /// <summary>
        /// Defs are made when their containing class is first touched, so they exist before any
        /// content load, unlike the game, whose fields stay unset until its content packs are
        /// loaded; here each def gets only its name and whatever the setup sets.
        /// </summary>
        internal static T Make<T>(string name, System.Action<T> setup = null) where T : UnityEngine.ScriptableObject, new()
        {
            var def = UnityEngine.ScriptableObject.CreateInstance<T>();
            def.name = name;
            setup?.Invoke(def);
            return def;
        }
    }

    public static class RoR2Content
    {
        public static class Items
        {
            public static ItemDef ArmorPlate = ContentStandIn.Make<ItemDef>("ArmorPlate");
            public static ItemDef ArmorReductionOnHit = ContentStandIn.Make<ItemDef>("ArmorReductionOnHit");
            public static ItemDef AttackSpeedOnCrit = ContentStandIn.Make<ItemDef>("AttackSpeedOnCrit");
            public static ItemDef AutoCastEquipment = ContentStandIn.Make<ItemDef>("AutoCastEquipment");
            public static ItemDef BarrierOnKill = ContentStandIn.Make<ItemDef>("BarrierOnKill");
            public static ItemDef BarrierOnOverHeal = ContentStandIn.Make<ItemDef>("BarrierOnOverHeal");
            public static ItemDef Bear = ContentStandIn.Make<ItemDef>("Bear");
            public static ItemDef Behemoth = ContentStandIn.Make<ItemDef>("Behemoth");
            public static ItemDef BleedOnHit = ContentStandIn.Make<ItemDef>("BleedOnHit");
            public static ItemDef BonusGoldPackOnKill = ContentStandIn.Make<ItemDef>("BonusGoldPackOnKill");
            public static ItemDef BounceNearby = ContentStandIn.Make<ItemDef>("BounceNearby");
            public static ItemDef ChainLightning = ContentStandIn.Make<ItemDef>("ChainLightning");
            public static ItemDef CritGlasses = ContentStandIn.Make<ItemDef>("CritGlasses");
            public static ItemDef Dagger = ContentStandIn.Make<ItemDef>("Dagger");
            public static ItemDef DeathMark = ContentStandIn.Make<ItemDef>("DeathMark");
            public static ItemDef ExecuteLowHealthElite = ContentStandIn.Make<ItemDef>("ExecuteLowHealthElite");
            public static ItemDef ExplodeOnDeath = ContentStandIn.Make<ItemDef>("ExplodeOnDeath");
            public static ItemDef Feather = ContentStandIn.Make<ItemDef>("Feather");
            public static ItemDef FireRing = ContentStandIn.Make<ItemDef>("FireRing");
            public static ItemDef FlatHealth = ContentStandIn.Make<ItemDef>("FlatHealth");
            public static ItemDef GhostOnKill = ContentStandIn.Make<ItemDef>("GhostOnKill");
            public static ItemDef HealOnCrit = ContentStandIn.Make<ItemDef>("HealOnCrit");
            public static ItemDef HealWhileSafe = ContentStandIn.Make<ItemDef>("HealWhileSafe");
            public static ItemDef Hoof = ContentStandIn.Make<ItemDef>("Hoof");
            public static ItemDef IceRing = ContentStandIn.Make<ItemDef>("IceRing");
            public static ItemDef IgniteOnKill = ContentStandIn.Make<ItemDef>("IgniteOnKill");
            public static ItemDef IncreaseHealing = ContentStandIn.Make<ItemDef>("IncreaseHealing");
            public static ItemDef JumpBoost = ContentStandIn.Make<ItemDef>("JumpBoost");
            public static ItemDef Missile = ContentStandIn.Make<ItemDef>("Missile");
            public static ItemDef Mushroom = ContentStandIn.Make<ItemDef>("Mushroom");
            public static ItemDef NovaOnHeal = ContentStandIn.Make<ItemDef>("NovaOnHeal");
            public static ItemDef NovaOnLowHealth = ContentStandIn.Make<ItemDef>("NovaOnLowHealth");
            public static ItemDef SecondarySkillMagazine = ContentStandIn.Make<ItemDef>("SecondarySkillMagazine");
            public static ItemDef Seed = ContentStandIn.Make<ItemDef>("Seed");
            public static ItemDef ShockNearby = ContentStandIn.Make<ItemDef>("ShockNearby");
            public static ItemDef SlowOnHit = ContentStandIn.Make<ItemDef>("SlowOnHit");
            public static ItemDef SprintArmor = ContentStandIn.Make<ItemDef>("SprintArmor");
            public static ItemDef Squid = ContentStandIn.Make<ItemDef>("Squid");
            public static ItemDef Syringe = ContentStandIn.Make<ItemDef>("Syringe");
            public static ItemDef UtilitySkillMagazine = ContentStandIn.Make<ItemDef>("UtilitySkillMagazine");
        }
        public static class Equipment
        {
            public static EquipmentDef AffixBlue = ContentStandIn.Make<EquipmentDef>("AffixBlue");
            public static EquipmentDef AffixHaunted = ContentStandIn.Make<EquipmentDef>("AffixHaunted");
            public static EquipmentDef AffixLunar = ContentStandIn.Make<EquipmentDef>("AffixLunar");
            public static EquipmentDef AffixPoison = ContentStandIn.Make<EquipmentDef>("AffixPoison");
            public static EquipmentDef AffixRed = ContentStandIn.Make<EquipmentDef>("AffixRed");
            public static EquipmentDef AffixWhite = ContentStandIn.Make<EquipmentDef>("AffixWhite");
            public static EquipmentDef Blackhole = ContentStandIn.Make<EquipmentDef>("Blackhole");
            public static EquipmentDef CommandMissile = ContentStandIn.Make<EquipmentDef>("CommandMissile");
            public static EquipmentDef GoldGat = ContentStandIn.Make<EquipmentDef>("GoldGat");
            public static EquipmentDef Jetpack = ContentStandIn.Make<EquipmentDef>("Jetpack");
        }
        public static class Buffs
        {
            public static BuffDef AffixRed = ContentStandIn.Make<BuffDef>("AffixRed", b => { b.canStack = false; b.isDebuff = false; });
            public static BuffDef CloakSpeed = ContentStandIn.Make<BuffDef>("CloakSpeed", b => { b.canStack = false; b.isDebuff = false; });
            public static BuffDef Cripple = ContentStandIn.Make<BuffDef>("Cripple", b => { b.canStack = false; b.isDebuff = true; });
            public static BuffDef Nullified = ContentStandIn.Make<BuffDef>("Nullified", b => { b.canStack = false; b.isDebuff = true; });
        }
    }

    public static class DLC1Content
    {
        public static class Equipment
        {
            public static EquipmentDef EliteVoidEquipment = ContentStandIn.Make<EquipmentDef>("EliteVoidEquipment");
        }
    }

    public static class DLC2Content
    {
        public static class Equipment
        {
            public static EquipmentDef EliteAurelioniteEquipment = ContentStandIn.Make<EquipmentDef>("EliteAurelioniteEquipment");
            public static EquipmentDef EliteBeadEquipment = ContentStandIn.Make<EquipmentDef>("EliteBeadEquipment");
        }
    }
}
