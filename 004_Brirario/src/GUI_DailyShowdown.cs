/*
 * Declares a tab screen that adds nothing to GUI_TabBase.
 */
using UnityEngine;

public class GUI_DailyShowdown : GUI_TabBase
{

}
