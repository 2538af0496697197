/*
 * Shows the opening page of the end-of-event sequence, with the event's name and the same war
 * sprite on both icons; Init must run before Show, and Show and Hide toggle the object around the
 * popup animations.
 */
using UnityEngine;
using System.Collections;

public class GUI_GuildWarEvent_Finished_Page1 : MonoBehaviour
{
    public TextMesh lblName;

    public ZZSprite zzEventIcon1;
    public ZZSprite zzEventIcon2;

    private ServerMessage_GuildWarEventEnded ServerMessage;
    private GuildWarEvent_Data EventDatas;
    private GuildWarEvent_Leaderboard Leaderboard;

    public void Init(ServerMessage_GuildWarEventEnded serverMessage, GuildWarEvent_Data eventDatas, GuildWarEvent_Leaderboard leaderboard)
    {
        ServerMessage = serverMessage;
        EventDatas = eventDatas;
        Leaderboard = leaderboard;

        lblName.SetText(EventDatas.Name, eFont.Font1);
        zzEventIcon1.Set((ZZSpriteData.eZZSprite)EventDatas.zzWarSpriteID);
        zzEventIcon2.Set((ZZSpriteData.eZZSprite)EventDatas.zzWarSpriteID);
    }

    public IEnumerator Show()
    {
        gameObject.SetActive(true);
        yield return GUI_2D.Instance.ShowPopupAnim(gameObject, gameObject);
    }

    public IEnumerator Hide()
    {
        // Waits for the popup animation to finish before deactivating the page.
        yield return GUI_2D.Instance.HidePopupAnim(gameObject, gameObject);
        gameObject.SetActive(false);
    }
}
