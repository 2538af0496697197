/*
 * Builds one line of the profile's prestige breakdown, saying how many prestige points were earned
 * for which activity. SetLbl picks a sentence by reward type and fills in the points and the
 * count. Height reports a fixed row height once the object is enabled.
 */
using UnityEngine;

public class GUI_MyProfile_PrestigeEntry : MonoBehaviour
{
    public TextMesh lbl;

    /// <summary>
    /// 0 until the first OnEnable, then 50.
    /// </summary>
    public float Height { get; private set; }

    /// <summary>
    /// The format string starts with the colorized "{0} PP " prefix and gets a reason appended;
    /// string.Format then puts points in {0} and count in {1}. Example: PVP with points 20 and
    /// count 4 yields 20 PP followed by "for winning 4 PVP matches."
    /// </summary>
    public void SetLbl(eRewardType type, int points, int count)
    {
        string txt = Util.Colorize("{0} PP ", 2);

        switch (type)
        {
            case eRewardType.MysteryBox:
                txt += "for opening {1} loot boxes."; break;
            case eRewardType.VideoReward:
                txt += "for watching {1} videos."; break;
            case eRewardType.IAPPurchasedGeneral:
                txt += "for purchasing {1} bundles."; break;
            case eRewardType.EnduranceReward:
                txt += "for playing in {1} Daily Showdown leagues."; break;
            case eRewardType.StoryTierCompleted:
                txt += "for completing {1} Story Stages."; break;
            case eRewardType.GarageEvolve:
                txt += "for evolving cars {1} times."; break;
            case eRewardType.Challenge:
                txt += "for completing {1} challenge stages."; break;
            case eRewardType.PVP:
                txt += "for winning {1} PVP matches."; break;
            case eRewardType.Turret:
                txt += "for playing on {1} Turret Mode levels."; break;
            case eRewardType.WeaponEvolve:
                txt += "for evolving weapons {1} times."; break;
            case eRewardType.GuildBattle:
                txt += "for winning {1} Guild Battles."; break;
            case eRewardType.GuildPVP:
                txt += "for winning {1} Guild Wars."; break;
            case eRewardType.Quest:
                txt += "for completing {1} quests."; break;
            case eRewardType.CompleteConvertToken:
                txt += "for forging {1} items."; break;
            case eRewardType.GenerateInitialPrestige:
                // Here the count is appended after the sentence rather than placed inside it.
                txt += "for the previous items you already have. {1}"; break;
            case eRewardType.AddWeapon:
                txt += "for buying {1} weapons."; break;
            case eRewardType.AddVehicle:
                txt += "for buying {1} vehicles."; break;
            case eRewardType.UpdateVehicle:
                txt += "for upgrading vehicles {1} times."; break;
            case eRewardType.UpdateWeapon:
                txt += "for upgrading weapons {1} times."; break;
            case eRewardType.AddPart:
                txt += "for buying {1} custom car parts."; break;
            case eRewardType.GuildDonate:
                txt += "for donating items for your guild {1} times."; break;
            case eRewardType.BuyBounty:
                txt += "for claiming {1} bounty."; break;
            case eRewardType.DailyBonus:
                txt += "for receiving {1} Daily Bonus."; break;
            case eRewardType.AchievementClaimReward:
                txt += "for claiming {1} Achievement."; break;
            case eRewardType.GuildRedeemResource:
                txt += "for redeeming resources for your guild {1} times."; break;
            case eRewardType.ScavangeCompleted:
                txt += "for completing {1} scavenges."; break;
            case eRewardType.DailyReward:
                txt += "for playing Guns, Cars and Zombies {1} times."; break;
            case eRewardType.StarterReward:
                txt += "for receiving {1} Starter Reward."; break;
            case eRewardType.InstantBuy:
                txt += "for spending {1} Gold with instant buy."; break;
            // Unlisted types get a sentence with no {1}, so the count does not appear.
            default:
                txt += "because we love you very much."; break;
        }

        // Braces in the text are read as format placeholders, so any reason text with literal
        // braces would need them doubled.
        lbl.SetText(string.Format(txt, points, count));
    }

    public void OnEnable()
    {
        // Set again on each enable; nothing else in the class changes it.
        Height = 50f;
    }
}
