/// <summary>
/// The tabs of GUI_MyGuild, in the order of its pages.
/// </summary>
public enum eGUI_MyGuild_Tabs
{
	info = 0,
	chat = 1,
	store = 2,
	events = 3,
	search = 4,
}
