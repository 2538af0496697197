/*
 * Tab container with global chat, own guild chat and a locked guild search tab.
 */
using UnityEngine;


public class GUI_Chat : GUI_TabBase
{
    protected override void SetDefaultTabs ()
    {
        GetManager.GetTab (0).Set<GUI_Chat_GlobalChatPage> ();
        GetManager.GetTab (1).Set<GUI_MyGuild_ChatPage > ();
        GetManager.GetTab(2).Set<GUI_Guild_SearchPage>();
        GetManager.GetTab(2).Lock(true);
    }
}
