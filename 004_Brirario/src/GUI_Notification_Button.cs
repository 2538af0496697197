/*
 * Drives a three-state toggle for one notification topic. Init reads the current subscriptions
 * from NotificationSettings to pick a state, and each OnTap moves it one step through OFF, in-game
 * only and push, writes the matching subscriptions back, then shows the one object in btn_state
 * whose index equals the state. btn_state must hold at least three objects, in enum order.
 */
using System.Collections.Generic;
using Brirario.Game.NotificationManaging;
using UnityEngine;

public class GUI_Notification_Button : MonoBehaviour {
    #region Serialized Fields
    public TextMesh lbl_Name;

    public eNotificationTopic topic;

    public List<GameObject> btn_state = new List<GameObject>();
    #endregion

    /// <summary>
    /// The values run 0, 1, 2 in tap order; OnTap increments the value and RefreshButtons uses it
    /// as a btn_state index, so reordering them changes both.
    /// </summary>
    private enum eButtonState { OFF, INGAMEONLY, PUSH }
    #region Private Fields
    private eButtonState state;
    #endregion

    #region Public Methods
    public void Init(eNotificationTopic topic) {
        this.topic = topic;
        lbl_Name.SetText(NotificationSettings.GetTopicName(topic), eFont.Font1, true, true);

        // Push is checked after in-game, so a topic subscribed to both shows as PUSH; with
        // neither, state keeps its previous value, which is OFF on a fresh component.
        if (NotificationSettings.IsSubscribedToTopic(topic, eNotificationType.Ingame)) {
            state = eButtonState.INGAMEONLY;
        }
        if (NotificationSettings.IsSubscribedToTopic(topic, eNotificationType.Push)) {
            state = eButtonState.PUSH;
        }

        RefreshButtons();
    }

    public void OnTap() {
        // PUSH wraps to OFF; any other state steps up by one, e.g. INGAMEONLY (1) becomes PUSH
        // (2).
        if (state == eButtonState.PUSH)
            state = eButtonState.OFF;
        else
            state = (eButtonState)((int)state + 1);

        Debug.Log(state);
        switch (state) {
            case eButtonState.OFF:
                OnButtonOff();
                break;
            case eButtonState.INGAMEONLY:
                OnButtonIngame();
                break;
            case eButtonState.PUSH:
                OnButtonAll();
                break;
        }

        RefreshButtons();
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Indexes 0 to 2 are read without a bounds check, so btn_state needs three entries.
    /// </summary>
    void RefreshButtons() {
        for (int i = 0; i < 3; i++) {
            btn_state[i].SetActive(i == (int)state);
        }
    }

    void OnButtonOff() {
        NotificationSettings.SubscribeTopic(topic, false);
    }

    /// <summary>
    /// Push is switched off explicitly so that only the in-game subscription remains on.
    /// </summary>
    void OnButtonIngame() {
        NotificationSettings.SubscribeTopic(topic, eNotificationType.Ingame, true);
        NotificationSettings.SubscribeTopic(topic, eNotificationType.Push, false);
    }

    void OnButtonAll() {
        NotificationSettings.SubscribeTopic(topic, true);
    }
    #endregion
}
