/*
 * Resets the how-to-play scroll list to the top whenever the tab is shown.
 */
using UnityEngine;
using System.Collections;

public class GUI_GuildWarEvent_HowToPlay : GUI_TabPage
{
    public TextMesh lbl_info;
    public GUI_ScrollList_Simple scrollList;
   
    public override IEnumerator Show(params object[] values)
    {
        scrollList.SetScrollPositionY(0);

        yield return base.Show(values);
    }
}
