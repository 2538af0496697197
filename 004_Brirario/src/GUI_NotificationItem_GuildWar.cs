/*
 * A guild-war notification whose tap opens nothing, since OnTapped only yields once; here SetText
 * requires a reason.
 */
using System.Collections;
using UnityEngine;


public class GUI_NotificationItem_GuildWar : GUI_NotificationItem
{
    new public void SetText(string text, string reason)
    {
        base.SetText(text, reason);
    }

    protected override IEnumerator OnTapped()
    {
        yield return 0;
    }
}
