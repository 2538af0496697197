/*
 * A notification row that shows a value and an optional reason in two labels. When its button is
 * the object GUI_2D reports as tapped, it runs a coroutine on GUI_2D. That coroutine opens the
 * screen chosen by navigationTo.
 */
using System.Collections;
using UnityEngine;


public class GUI_NotificationItem : MonoBehaviour
{
    public TextMesh lblValue;
    public TextMesh lblReason;
    public Transform btnButton;

    public enum eNotificationNavigation
    {
        None,

        OpenEventInfo,
        OpenGuildMenu
    }

    /// <summary>
    /// With None, a tap still starts OnTapped, but the switch has no case for it, so nothing opens.
    /// </summary>
    public eNotificationNavigation navigationTo = eNotificationNavigation.None;

    public void SetText(string text, string reason = "")
    {
        if (lblValue != null)
            lblValue.SetText(text);

        if (lblReason != null)
            lblReason.SetText(reason);
    }

    void Update()
    {
        if (btnButton == null)
            return;

        // The coroutine runs on GUI_2D rather than on this component, so its lifetime follows
        // GUI_2D and not this item.
        if (GUI_2D.Instance.tappedObject == btnButton)
        {
            GUI_2D.Instance.StartCoroutine(OnTapped());
        }
    }

    protected virtual IEnumerator OnTapped()
    {
        switch (navigationTo)
        {
            case eNotificationNavigation.OpenEventInfo:
                {
                    // With no current guild war event the tap opens nothing; otherwise that
                    // event's ID is passed to the event screen.
                    if (GuildWarEventManager.Instance.actualGuildWarEvent != null)
                        yield return GUI_2D.Instance.ShowIE<GUI_GuildWarEvent>(GuildWarEventManager.Instance.actualGuildWarEvent.ID);
                }
                break;

            case eNotificationNavigation.OpenGuildMenu:
                {
                    yield return GUI_2D.Instance.ShowIE<GUI_MyGuild>();
                }
                break;
        }

        yield return 0;
    }
}
