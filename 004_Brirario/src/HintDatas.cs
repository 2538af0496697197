/*
 * Holds a fixed table of hints and picks a random one that the player has already reached,
 * returning its localized text. Each hint carries a tier, a minimum mission level, a kind (general
 * or guild war) and a text key. GetRandomHint filters the table by kind and by the player's
 * current mission level in the hint's tier, then picks one entry uniformly and asks it for display
 * text. GetText tries localization first and falls back to the stored text.
 */
using System.Collections.Generic;
using UnityEngine;

public class HintDatas
{
    /// <summary>
    /// One table entry. The level is the lowest mission level in the given tier at which the hint
    /// can be shown.
    /// </summary>
    public class Hint
    {
        public eTier tier { get; set; }
        public eType type { get; set; }
        public int level { get; set; }
        public string text { get; set; }

        public enum eType
        {
            genreal,
            guildwar
        }

        /// <summary>
        /// Holds the most recent localization result. Each GetText call overwrites it, so it has no
        /// meaning between calls.
        /// </summary>
        string tempText = string.Empty;
        /// <summary>
        /// When Localize gives null or an empty string, the raw text is returned instead. This lets
        /// the guild-war entries, whose text is already a full English sentence, still show
        /// something.
        /// </summary>
        public string GetText()
        {
            tempText = Localization.Localize(text);
            return tempText != null && tempText != string.Empty ? tempText : text;
        }
    }

    /// <summary>
    /// Every entry uses tier1, so only tier1 progress decides which hints are available. The
    /// general entries store localization keys. The guild-war entries store sentences and all
    /// require level 1.
    /// </summary>
    static List<Hint> hints = new List<Hint>()
    {
        new Hint {tier = eTier.tier1, level = 5, type = Hint.eType.genreal, text = "HINT_kill_to_beast"},
        new Hint {tier = eTier.tier1, level = 0, type = Hint.eType.genreal, text = "HINT_missions"},
        new Hint {tier = eTier.tier1, level = 0, type = Hint.eType.genreal, text = "HINT_cash_reward"},
        new Hint {tier = eTier.tier1, level = 0, type = Hint.eType.genreal, text = "HINT_upgrade"},
        new Hint {tier = eTier.tier1, level = 2, type = Hint.eType.genreal, text = "HINT_customize"},
        new Hint {tier = eTier.tier1, level = 50, type = Hint.eType.genreal, text = "HINT_shotgun"},
        new Hint {tier = eTier.tier1, level = 0, type = Hint.eType.genreal, text = "HINT_free_reward"},
        new Hint {tier = eTier.tier1, level = 3, type = Hint.eType.genreal, text = "HINT_different_cars"},
        new Hint {tier = eTier.tier1, level = 3, type = Hint.eType.genreal, text = "HINT_parts"},
        new Hint {tier = eTier.tier1, level = 10, type = Hint.eType.genreal, text = "HINT_follow_zipzap"},
        new Hint {tier = eTier.tier1, level = 0, type = Hint.eType.genreal, text = "HINT_recommendation"},
        new Hint {tier = eTier.tier1, level = 2, type = Hint.eType.genreal, text = "HINT_recommendation_2"},
        new Hint {tier = eTier.tier1, level = 0, type = Hint.eType.genreal, text = "HINT_handling"},
        new Hint {tier = eTier.tier1, level = 0, type = Hint.eType.genreal, text = "HINT_hit_zombies"},
        new Hint {tier = eTier.tier1, level = 4, type = Hint.eType.genreal, text = "HINT_shoot"},
        new Hint {tier = eTier.tier1, level = 0, type = Hint.eType.genreal, text = "HINT_iq"},
        new Hint {tier = eTier.tier1, level = 2, type = Hint.eType.genreal, text = "HINT_combo"},
        new Hint {tier = eTier.tier1, level = 4, type = Hint.eType.genreal, text = "HINT_weapon"},
        new Hint {tier = eTier.tier1, level = 2, type = Hint.eType.genreal, text = "HINT_achievements"},
        new Hint {tier = eTier.tier1, level = 2, type = Hint.eType.genreal, text = "HINT_challenges"},
        new Hint {tier = eTier.tier1, level = 10, type = Hint.eType.genreal, text = "HINT_endurance"},
        new Hint {tier = eTier.tier1, level = 6, type = Hint.eType.genreal, text = "HINT_explore"},

        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "Try to capture the Stronghold as quickly as you can at the beginning of the War to give your guild an instant Attack Bonus!"},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "The Stronghold gives Attack Bonus to the guild that owns it. The bonus increases as time passes."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "Capturing the Stronghold can turn the tide of the War. It's good to always have a winning plan and every member of your guild should stick to it."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "Defending is as important as attacking. If you lose your Camp you can't attack anyone until it is reconstructed."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "When a Camp is destroyed its Defenders can't attack until it is fully reconstructed. Repair your Camp often to avoid it."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "Guild War events are always during the weekends. It's good to collect all of the items you may need during the weekdays."}, 
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "There are two ways to win a War; get more War Points before the time runs out or destroy all of your opponent's Camps."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "The fastest way to end a War is to destroy all the opposing Camps but be aware that Camps are being reconstructed over time."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "The more Battles you win consecutively, the more War Points you get."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "The arsenal of the Defenders are hidden at the beginning of the War and it becomes visible to everyone just after its being attacked for the first time."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "Fight as many individual Battles as you can to contribute to your guild's War Points however it's wise to always check your opponent's arsenal before an attack to avoid any unpleasant surprises."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "Don't be fouled by an opponent who has low HP or AP. Their sockets might be full of high level items which increase their winning odds."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "You lower your winning chance if you leave one of your sockets empty."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "Increase your winning chance by installing high level socketable items into all of the sockets of your car and gun."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "The game can notify you when a War starts. Go to Settings > Notifications to enable 'full notifications' for Guild War."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "Generals in the guild can declare war, buy items in the Guild Store and send message to the members. It's good to have a General always online during the event to maximize your guild's potential for ranking high in the leaderboard."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "Rank on the top of your guild to get more rewards at the end of the event."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "Event rewards are handed out in Rank Tiers. Advance your guild to a higher Tier to win more rewards."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "Members of the guild who wins the War can open a War Lootbox to win additional items."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "When you've successfully attacked a rival player you will damage his building, increase your War Points and be awarded with a small bonus."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "When you've failed to attack a rival player you will still damage his building but you won't get an War Points or other rewards."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "When you can't find a suitable rival player, it may be good choice to attack anyone event if you don't have much chance to win. This way you can still damage his building by the amount of damage you gave."},
        new Hint {tier = eTier.tier1, level = 1, type = Hint.eType.guildwar, text = "Battles can be replayed any time during the War from the War Log section."}

    };

    /// <summary>
    /// The type defaults to the general hints.
    /// </summary>
    public static string GetRandomHint(Hint.eType type = Hint.eType.genreal)
    {
        // The test !(h.level > current) keeps hints whose level is at most the player's current
        // level. For example, at tier1 level 2 the keys with levels 0 and 2 qualify, while
        // HINT_shoot (4) and HINT_shotgun (50) do not.
        List<Hint> available = hints.FindAll(h => h.type == type && !(h.level > User.Me.GetActualmissionLevel(h.tier)));
        // The integer Random.Range excludes its upper bound, so a count of 3 yields an index from
        // 0 to 2. At least one hint must match: with none, the range is (0, 0), which returns 0,
        // and indexing the empty list throws.
        return available[Random.Range(0, available.Count)].GetText();
    }
}
