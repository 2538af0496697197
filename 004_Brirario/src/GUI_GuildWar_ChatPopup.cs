using UnityEngine;

/// <summary>
/// War chat opened from the guild-war map: one page for the guild's war channel.
/// </summary>
public class GUI_GuildWar_ChatPopup : GUI_TabBase
{
    protected override void SetDefaultTabs()
    {
        GetManager.GetTab(0).Set<GUI_ChatChannelPage>();
    }
}
