/*
 * Declares a tab page that adds nothing to GUI_TabPage.
 */
using UnityEngine;

public class GUI_DailyShowdown_Level_RacePage : GUI_TabPage
{

}
