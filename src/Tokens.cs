/*
 * Fills the game's language table with display text for both survivors, calling R2API's
 * LanguageAPI.Add once per token with no language argument. Everything happens in one static
 * method with no return value, so its only effect is the registered key and text pairs. The
 * Lemurian block comes first, then the Imp block. Each block runs through keywords, the passive,
 * then skills from primary to special. Beyond that grouping, the order of the calls carries no
 * meaning.
 */
using R2API;

namespace Lemurian
{
    /// <summary>
    /// Language tokens that the skill, passive, body and survivor defs name and that no setup
    /// method registers itself. The survivor descriptions, the Elder, the Lunar Exploder and the
    /// skin tokens are registered by their own setup code. It reads Imp.switchKey, so it must run
    /// after ReadConfig.
    /// </summary>
    internal static class Tokens
    {
        /// <summary>
        /// Every value here is a fixed literal except KEYWORD_PrimSwitch, so the figures in these
        /// texts (damage percents, stack rates, radii, durations) never follow the skill code: a
        /// changed coefficient elsewhere needs the matching text edited by hand.
        /// </summary>
        internal static void RegisterLanguageTokens()
        {
            // Lemurian
            LanguageAPI.Add("Lemurian_Survivor", "Lemurian");
            LanguageAPI.Add("LEMURIAN_ENDING", "..and so he left, leaving behind his raging flames.");

            // Keyword keys must match the keywordTokens arrays in the skill setup methods, or the
            // tooltip shows the raw key.
            LanguageAPI.Add("IgniteKeyword", "Gain 1 Fire Buff stack for every enemy hit. <style=cIsUtility>Fire Buff stacks</style> increase your ignite chance. (1 Stack = +1%)");
            LanguageAPI.Add("Prim2Keyword", "Hitting an enemy with the 3rd blast grants a small health regeneration buff.");
            // The <style=cIsUtility> tags are rich-text markup that the game shows in colour; each
            // is closed by </style>, so only the phrase inside is coloured.
            LanguageAPI.Add("Prim3Keyword", "Every half second you gain a <style=cIsUtility>Fire Buff stack</style> when hitting an enemy. Intervall gets shortened by attack speed.");
            LanguageAPI.Add("Sec1Keyword", "Has horizontal spread.");
            // As written, every 15 stacks add one ball: 45 stacks promise 3 extra, and no stack
            // count goes past 10 balls.
            LanguageAPI.Add("Sec2Keyword", "Shoot more balls the more <style=cIsUtility>Fire Buff stacks</style> you have. (15 stacks = +1 ball, up to max 10 balls.");
            LanguageAPI.Add("Sec3Keyword", "Explodes with a 10m radius.");
            LanguageAPI.Add("Sec3Keyword2", "Holds two base charges.");
            // As written, 15 ticks over 3s is one tick every 0.2s, and 15 × 50% comes to 750% per
            // use.
            LanguageAPI.Add("Util1Keyword", "Every tick does 50% damage for 15 ticks in 3s.");
            LanguageAPI.Add("Util2Keyword", "Takes 2s to charge which gets reduced by attackspeed.");
            // As written, 20 stacks give 50 + 20 / 2 = 60 ticks.
            LanguageAPI.Add("Special1Keyword", "Base tick count (50 ticks) increases by +1 tick for every 2 <style=cIsUtility>Fire Buff stacks</style>.");
            // As written, 30 stacks give a 20 + 3 = 23m radius and 30% more damage.
            LanguageAPI.Add("Special2Keyword", "20m base radius. Has a 2s charge duration that is reduced by attack speed. Damage and radius increase by 0.1m and 1% damage for every <style=cIsUtility>Fire Buff stack</style>.");

            LanguageAPI.Add("PASSIVE_NAME", "Fire Boy");
            LanguageAPI.Add("PASSIVE_DESCRIPTION", "Use your abilities to gain Lemurian's <style=cIsUtility>Fire Buff</style>. Hitting enemies increases your stack count and the chance to ignite enemies.");
            // Two literals joined with +, so this is one token value; the line break exists only
            // in the source.
            LanguageAPI.Add("PassiveKeyword", "Special skills profit of these <style=cIsUtility>Fire Buff stacks</style>, while every other skill increases the stack count when hitting enemies. " +
                "Every stack increases your movement speed. Duration per stack 15s + 0.1s/lvl) ");

            // Each skill has a _NAME and a _DESCRIPTION key with the same prefix; both keys of a
            // pair must change together with the def fields that name them.
            LanguageAPI.Add("Primary1_NAME", "Fireball");
            LanguageAPI.Add("Primary1_DESCRIPTION", "Shoot a fireball that deals <style=cIsDamage>175% damage</style>.");

            LanguageAPI.Add("Primary2_NAME", "Fire Roar");
            LanguageAPI.Add("Primary2_DESCRIPTION", "Fire 3 explosions in front of you, dealing <style=cIsDamage>150% damage</style> each.");

            LanguageAPI.Add("Primary3_NAME", "Laser");
            LanguageAPI.Add("Primary3_DESCRIPTION", "Fire a consistent laser that deals <style=cIsDamage>60% damage</style> each tick.");

            LanguageAPI.Add("Secondary1_NAME", "Fireballs");
            LanguageAPI.Add("Secondary1_DESCRIPTION", "Fire 5 fireballs that deal <style=cIsDamage>300% damage</style> each.");

            LanguageAPI.Add("Secondary2_NAME", "Flame Burst");
            LanguageAPI.Add("Secondary2_DESCRIPTION", "Fire rapid fireballs that deal <style=cIsDamage>200% damage</style> each.");

            LanguageAPI.Add("Secondary3_NAME", "Exploding Fire Ball");
            LanguageAPI.Add("Secondary3_DESCRIPTION", "Fire an exploding fire ball that deals <style=cIsDamage>500% damage</style>.");

            LanguageAPI.Add("Util1_NAME", "Fiery Leap");
            LanguageAPI.Add("Util1_DESCRIPTION", "Leap to the enemy and and burn the ground on impact for 3s. The impact blast does <style=cIsDamage>500% damage</style>.");

            LanguageAPI.Add("Util2_NAME", "Detonation");
            LanguageAPI.Add("Util2_DESCRIPTION", "Cast an explosion that deals <style=cIsDamage>1250% damage</style> inside the aimsphere.");

            LanguageAPI.Add("Special1_NAME", "Flamebreath");
            LanguageAPI.Add("Special1_DESCRIPTION", "Fire a flamebreath that deals <style=cIsDamage>50% damage</style> per tick for 2.5 seconds.");

            LanguageAPI.Add("Special2_NAME", "Explosion");
            LanguageAPI.Add("Special2_DESCRIPTION", "Explode and deal <style=cIsDamage>2500% damage</style>.");

            // Imp
            LanguageAPI.Add("Imp_Survivor", "Imp");

            //KEYWORDS
            LanguageAPI.Add("KEYWORD_ImpBleed", "Inflict bleeding on hits, that deals <style=cIsDamage>5x20% damage</style> in 1,3s.");
            // The key shown here is whatever was bound at load time, as in Imp_Description.
            LanguageAPI.Add("KEYWORD_PrimSwitch", "Press " + Imp.switchKey.Value.MainKey + " to switch between distance or melee primary skill.");

            LanguageAPI.Add("KEYWORD_Release", "When releasing the button before fully charging, you fire the void spikes. When charged (2s base duration - 0,5s min duration) you will automatically fire a piercing laser.");
            // The Imp's keyword keys start with KEYWORD_, while Lemurian's end in Keyword; a new
            // key must equal whatever string the skill def lists, whichever scheme that follows.
            LanguageAPI.Add("KEYWORD_Slashbuff", "Gain a buff, that increases the damage of the next Double Slash for 25%.");
            LanguageAPI.Add("KEYWORD_Aimdir", "You can teleport into any direction you're aiming.");
            LanguageAPI.Add("KEYWORD_Blink", "After reappearing, you gain a short movement speed increase.");
            LanguageAPI.Add("KEYWORD_Shadow", "You are only able to teleport on the ground, but you can teleport through enemies.");
            LanguageAPI.Add("KEYWORD_Special1", "Increased jump power while moving in Red Plane.");
            LanguageAPI.Add("KEYWORD_Switch", "Holding down the skill button will teleport you to the Red Plane. When just quickly pressing skill button and instantly releasing, you will instead start the Pound attack.");

            //Skills
            //passive
            LanguageAPI.Add("BleedPassive_NAME", "Bleed");
            // As written, 5x20% is five times 20%, 100% per bleed in all.
            LanguageAPI.Add("BleedPassive_DESCRIPTION", "Every attack inflicts bleed that will deal <style=cIsDamage>5x20% damage</style>. Heal 5% of bleeding damage inflicted on enemies.");
            //primary
            LanguageAPI.Add("PrimBleed1_NAME", "Void Spikes");
            // Two spikes at 70% come to 140% per throw.
            LanguageAPI.Add("PrimBleed1_DESCRIPTION", "Throw two Void Spikes, dealing <style=cIsDamage>2x70% damage</style>.");
            LanguageAPI.Add("PrimBleed2_NAME", "Void Claws");
            LanguageAPI.Add("PrimBleed2_DESCRIPTION", "Rend your enemies with sharp claws, dealing <style=cIsDamage>2x120% damage</style>.");
            //secondary
            LanguageAPI.Add("SecBleed1_NAME", "Void Burst");
            // As written, the burst totals 5 × 70% = 350% and the charged laser 5 × 105% = 525%.
            LanguageAPI.Add("SecBleed1_DESCRIPTION", "Fire a burst of Void Spikes dealing <style=cIsDamage>5x70% damage</style> or charge a piercing laser that deals <style=cIsDamage>5x105% damage</style>.");
            //utility
            LanguageAPI.Add("UtilBleed1_NAME", "Blink");
            LanguageAPI.Add("UtilBleed1_DESCRIPTION", "Teleport forward, while leaving a Void Spike behind. Stun enemies and deal <style=cIsDamage>100% damage</style> when reappearing.");
            LanguageAPI.Add("UtilBleed2_NAME", "Shadow Blink");
            LanguageAPI.Add("UtilBleed2_DESCRIPTION", "Teleport forward, while leaving a Void Spike behind. Stun enemies and deal <style=cIsDamage>100% damage</style> when reappearing.");
            //special
            LanguageAPI.Add("BleedSpecial1_NAME", "Red Plane");
            // One description covers both outcomes: the smash at 5 × 150% = 750% and the return
            // flash at 1000%; KEYWORD_Switch tells which button use gives which.
            LanguageAPI.Add("BleedSpecial1_DESCRIPTION", "Angrily smash your claws against the ground, dealing <style=cIsDamage>5x150% damage</style> or temporarily return to the Red Plane for 2,5 seconds and reappear in a brilliant flash of red, dealing <style=cIsDamage>1000% damage</style>.");
        }
    }
}
