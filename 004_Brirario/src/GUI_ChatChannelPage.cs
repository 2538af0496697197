/*
 * Shows one chat channel as a stack of line objects inside a scroll list, and lets the user type
 * and send a message to that channel. Show and OnReactivate attach OnMessageArrived to the
 * channel's event and, for users in a guild, rebuild the list from the channel history; OnDisable
 * detaches it. A message gets a line only when its id is above lastShownChatMessageId, and adding
 * it also moves the channel's last-seen id forward. Update sends taps to send, input or clear, and
 * every 20 seconds passes the server time to each line. Typed text is kept in _message, capped at
 * 128 characters, while the label shows a shortened preview.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_ChatChannelPage : GUI_TabPage
{
    public GameObject goChatLinePrefab;
    public Transform btn_Send;
    public Transform btn_inputLine;
    public Transform btn_clear;
    public TextMesh lbl_message;
    public GUI_ScrollList_Simple scrollList;

    /// <summary>
    /// Lines on screen, in display order; ShowHistory destroys them and empties the list before
    /// rebuilding.
    /// </summary>
    protected List<GuildWar_ChatLine> messages = new List<GuildWar_ChatLine>();
    protected const float CONTAINER_HEIGHT = 285f;
    protected const int MAX_LINE_COUNT = 100;
    protected const int LINE_GAP = 5;
    /// <summary>
    /// Local Y of the next line; it starts at 243 and drops by each line's height plus LINE_GAP.
    /// </summary>
    protected float posY = 243;
    /// <summary>
    /// Id of the newest message shown; -1 means none yet, so any message id above -1 counts as new.
    /// </summary>
    protected long lastShownChatMessageId = -1;

    private TouchScreenKeyboard tskb;
    private string _message = string.Empty;
    private string defaultMsg = "Enter text here";
    protected eChatChannel chatChannel = eChatChannel.guildwar;
    #region Unity

    private const float MESSAGE_UPDATE_INTERVAL = 20f;
    /// <summary>
    /// Starting at -1 makes the first Update refresh the line times at once.
    /// </summary>
    private float _nextMessageUpdateTime = -1f;

    public override IEnumerator Show(params object[] values)
    {
        goChatLinePrefab.SetActive(false);
        // Removing before adding leaves one subscription, even when Show and OnReactivate both
        // run.
        ChatManager.OnMessageArrived[(int)chatChannel] -= OnMessageArrived;
        ChatManager.OnMessageArrived[(int)chatChannel] += OnMessageArrived;
        if (User.IsInGuild)
            ShowHistory();
        yield return base.Show(values);
    }

    public override void OnReactivate()
    {
        base.OnReactivate();
        ChatManager.OnMessageArrived[(int)chatChannel] -= OnMessageArrived;
        ChatManager.OnMessageArrived[(int)chatChannel] += OnMessageArrived;
        if (User.IsInGuild)
            ShowHistory();
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btn_Send)
                OnSend();
            else if (GUI_2D.Instance.tappedObject == btn_inputLine)
                GUI_2D.Instance.StartCoroutine(OnInputLine());
            else if (GUI_2D.Instance.tappedObject == btn_clear)
                OnClear();
        }
        UpdateTimers();
    }
    private void OnDisable()
    {
        ChatManager.OnMessageArrived[(int)chatChannel] -= OnMessageArrived;
    }
    #endregion

    protected virtual void OnSend()
    {
        if (!string.IsNullOrEmpty(_message))
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            ChatManager.SendChatMessage(_message, eChatMessageType.normal, false, chatChannel, 0);
            OnClear();
        }
    }

    private IEnumerator OnInputLine()
    {
        InputFixHandler.DisableTouchFix();
        // Waits one frame after disabling the touch fix, then opens the keyboard.
        yield return 0;
        // Opens with the current text, ASCII layout, no autocorrection and multiline input
        // allowed.
        tskb = TouchScreenKeyboard.Open(_message, TouchScreenKeyboardType.ASCIICapable, false, true);
        while (tskb.active)
        {
            // Cuts the text to 128 characters while the keyboard is still open.
            if (tskb.text.Length > 128)
                tskb.text = tskb.text.Substring(0, 128);
            yield return 0;
        }
        // The touch fix is turned back on whether the keyboard was cancelled or not.
        InputFixHandler.EnableTouchFix();
        if (!tskb.wasCanceled)
        {
            _message = tskb.text.Trim();
            // The trimmed text is capped at 128 again, so _message never holds more than 128
            // characters.
            if (_message.Length > 128)
                _message = _message.Substring(0, 128);

            ClearEmoji();
            int firstNewLine = _message.IndexOf('\n');
            // The preview ends at the first newline or at 42 characters, whichever comes first. A
            // 50-character single line gives 42 characters plus "...", and "hi\nthere" gives
            // "hi...".
            firstNewLine = Mathf.Min(firstNewLine < 0 ? _message.Length : firstNewLine, 42);
            Emoji.Get.SetUITextThatHasEmoji(lbl_message, _message.Length > firstNewLine ? _message.Substring(0, firstNewLine) + "..." : _message);
        }
        tskb = null;
    }

    private void OnClear()
    {
        _message = string.Empty;
        lbl_message.SetText(defaultMsg);
        ClearEmoji();
    }

    private void ClearEmoji()
    {
        GameObject go = null;
        // destroy children if there are: emoji labels
        for (int a = lbl_message.transform.childCount - 1; a >= 0; a--)
        {
            go = lbl_message.transform.GetChild(a).gameObject;
            if (go != null && go.name != "Outline")
                Destroy(go);
        }
    }

    protected virtual void OnMessageArrived()
    {
        List<ChatMessage> channel = ChatManager.GetChannel(chatChannel);
        // Rebuilds only when the newest message in the channel is newer than the newest one shown.
        if (channel != null && channel.Count > 0 && channel[channel.Count - 1].id > lastShownChatMessageId)
            ShowMessages();
    }

    protected virtual void ShowMessages()
    {
        List<ChatMessage> channel = ChatManager.GetChannel(chatChannel);
        if (channel != null && channel.Count > 0)
        {
            for (int message = 0; message < channel.Count; message++)
            {
                // Messages are taken in list order, and each one added raises
                // lastShownChatMessageId, so a lower id that comes after a higher one is skipped.
                if (channel[message].id > lastShownChatMessageId)
                    AddMessage(channel[message]);
            }
        }
    }

    private void ShowHistory()
    {
        if (messages != null)
        {
            for (int i = 0; i < messages.Count; i++)
                Destroy(messages[i].gameObject);
            messages.Clear();
            lastShownChatMessageId = -1;
            posY = 243;
        }
        ShowMessages();
    }

    protected virtual void AddMessage(ChatMessage message)
    {
        if (message != null)
        {
            // Token messages get no line, but they still move lastShownChatMessageId and the
            // last-seen id.
            if (message.type != eChatMessageType.tokenSent && message.type != eChatMessageType.tokenRequest)
            {
                GuildWar_ChatLine chatLine = Instantiate(goChatLinePrefab, scrollList.container).GetComponent<GuildWar_ChatLine>();
                chatLine.transform.localPosition = new Vector3(0f, posY, 0f);
                chatLine.transform.localScale = V3.one;
                chatLine.gameObject.SetActive(true);
                chatLine.Init(message, chatChannel == eChatChannel.guildwarCommon, false);
                messages.Add(chatLine);
                posY -= (chatLine.Height + LINE_GAP);
                // Scrolling starts once the lines pass 285 units below the top. With posY at -300
                // the limit is max(min, 300 - 285 = 15), and the container jumps to it so the
                // newest line stays in view.
                scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, -posY - CONTAINER_HEIGHT);
                scrollList.container.localPosition = new Vector3(0f, scrollList.maxContainerPos, scrollList.container.localPosition.z);
            }

            lastShownChatMessageId = message.id;

            // The channel's last-seen id is only ever raised here, never lowered.
            if (lastShownChatMessageId > ChatManager.GetLastSeenChatMessageID(chatChannel))
                ChatManager.SetLastSeenChatMessageID(chatChannel, lastShownChatMessageId);
        }
    }

    private void UpdateTimers()
    {
        if (Time.time > _nextMessageUpdateTime)
        {
            _nextMessageUpdateTime = Time.time + MESSAGE_UPDATE_INTERVAL;
            DateTime now = ServerCommunication.Instance.GetServerTime();
            for (int m = 0; m < messages.Count; m++)
            {
                if (messages[m] != null)
                    messages[m].UpdateTime(now);
            }
        }
    }
}
