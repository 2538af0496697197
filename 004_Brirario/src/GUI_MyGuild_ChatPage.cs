using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GUI_MyGuild_ChatPage : GUI_TabPage {

    private const float MESSAGE_UPDATE_INTERVAL = 20.0f;
    private const float CONTAINER_HEIGHT = 260.0f;
    private const int MAX_LINE_COUNT = 100;
    private const int LINE_GAP = 5;

    public GameObject goInGuild;
    public GameObject goChatLinePrefab;
    public GameObject goDonatePrefab;
    public GameObject goItemPrefab;

    public Transform btn_Send;
    public Transform btn_inputLine;
    public Transform btn_clear;
    public TextMesh lbl_message;
    public GUI_ScrollList_Simple scrollList;

    [Space(20)]
    public Transform btn_tokenRequest;
    public GameObject go_requestTimer;
    public TextMesh lbl_requestTimer;

    private List<GUI_ChatLine> messages = new List<GUI_ChatLine>();
    private string defaultMsg = "Enter text here";

    private float posY = 230.0f;
    private long lastShownMessageId = -1;
    private long _lastCheckedMessageID = -1;

    private string _message = string.Empty;

    private GuildTimer _timer;
    private Coroutine _timerUpdate;
    private TimeSpan _timeSpan = TimeSpan.Zero;

    private TouchScreenKeyboard tskb;

    private long _unclaimedTokenRequestID = -1;

    private float _nextMessageUpdateTime = -1;

    public override IEnumerator Show(params object[] values) {
        goInGuild.SetActive(User.IsInGuild);
        goChatLinePrefab.SetActive(false);
        goDonatePrefab.SetActive(false);
        goItemPrefab.SetActive(false);
        btn_tokenRequest.gameObject.SetActive(false);
        go_requestTimer.SetActive(false);
        if (User.IsInGuild)
            ShowHistory();
        CheckTokenTimer();

        yield return base.Show(values);

        GUI_MyGuild mg = GUI_2D.Instance.Get<GUI_MyGuild>();
        if (mg != null)
            mg.GetManager.GetTab((int)eGUI_MyGuild_Tabs.chat).SetBadgeVisible(0);
    }

    public override void OnReactivate() {
        base.OnReactivate();
        CheckTokenTimer();

        GUI_MyGuild mg = GUI_2D.Instance.Get<GUI_MyGuild>();
        if (mg != null)
            mg.GetManager.GetTab((int)eGUI_MyGuild_Tabs.chat).SetBadgeVisible(0);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        if (_timerUpdate != null)
            StopCoroutine(_timerUpdate);
    }

    protected override void Update() {
        base.Update();        
        if (GUI_2D.Instance.tappedObject != null) {
            if (GUI_2D.Instance.tappedObject == btn_Send) {
                OnSend();
            } else if (GUI_2D.Instance.tappedObject == btn_inputLine) {
                GUI_2D.Instance.StartCoroutine(OnInputLine());
            } else if (GUI_2D.Instance.tappedObject == btn_clear) {
                OnClear();
            } else if (GUI_2D.Instance.tappedObject == btn_tokenRequest) {
                OnTokenRequest();
            }
        }

        UpdateTimers();
    }

    void OnEnable() {
        ChatManager.OnMessageArrived[(int)eChatChannel.guild] -= OnMessageArrived;
        ChatManager.OnMessageArrived[(int)eChatChannel.guild] += OnMessageArrived;
    }

    void OnDisable() {
        ChatManager.OnMessageArrived[(int)eChatChannel.guild] -= OnMessageArrived;
    }

    private void OnSend() {
        if (!string.IsNullOrEmpty(_message)) {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            ChatManager.SendChatMessage(_message, eChatMessageType.normal, false, eChatChannel.guild, 0);
            OnClear();
        }
    }

    private IEnumerator OnInputLine() {
#if !UNITY_EDITOR_WIN
        InputFixHandler.DisableTouchFix();
        yield return 0;
#endif
        tskb = TouchScreenKeyboard.Open(_message, TouchScreenKeyboardType.ASCIICapable, false, true);
        while (tskb.active) {
            if (tskb.text.Length > 128) {
                tskb.text = tskb.text.Substring(0, 128);
            }
            yield return 0;
        }
#if !UNITY_EDITOR_WIN
        InputFixHandler.EnableTouchFix();
#endif
        if (!tskb.wasCanceled) {
            _message = tskb.text.Trim();
            if (_message.Length > 128) {
                _message = _message.Substring(0, 128);
            }
            ClearEmoji();
            int index = _message.IndexOf('\n');
            index = Mathf.Min(index < 0 ? _message.Length : index, 42);
            Emoji.Get.SetUITextThatHasEmoji(lbl_message, _message.Length > index ? _message.Substring(0, index) + "..." : _message);
        }
        tskb = null;
        if (_unclaimedTokenRequestID > 0) {
            ClaimTokens();
        }
    }

    private void OnClear() {
        _message = string.Empty;
        lbl_message.SetText(defaultMsg);
        ClearEmoji();
    }

    private void ClearEmoji() {
        GameObject go = null;
        for (int i = lbl_message.transform.childCount - 1; i >= 0 ; i--) {
            go = lbl_message.transform.GetChild(i).gameObject;
            if (go != null && go.name != "Outline") {
                Destroy(go);
            }
        }
    }

    private bool HasNewTokenRequestMessage() {
        bool newRequest = false;
        List<ChatMessage> messages = ChatManager.GetChannel(eChatChannel.guild);
        if (messages != null && messages.Count > 0) {
            for (int i = 0; !newRequest && i < messages.Count; i++) {
                if (messages[i].id > _lastCheckedMessageID && messages[i].type == eChatMessageType.tokenRequest) {
                    newRequest = true;
                }
            }
            _lastCheckedMessageID = messages[messages.Count - 1].id;
        }
        return newRequest;
    }

    private void OnMessageArrived() {
        List<ChatMessage> messages = ChatManager.GetChannel(eChatChannel.guild);
        if (messages != null && messages.Count > 0 && messages[messages.Count - 1].id > lastShownMessageId && lastShownMessageId == _lastCheckedMessageID) {            
            if (HasNewTokenRequestMessage())
                CheckTokenRquests();
            else
                ShowCheckedMessages();
        }
    }

    private void ShowCheckedMessages() {
        List<ChatMessage> messages = ChatManager.GetChannel(eChatChannel.guild);
        if (messages != null && messages.Count > 0) {
            int i;
            for (i = 0; i < messages.Count; i++) {
                if (messages[i].id > lastShownMessageId && messages[i].id <= _lastCheckedMessageID) {
                    AddMessage(messages[i]);
                }
            }
        }
    }

    private void ShowHistory() {
        if (messages != null) {
            for (int i = 0; i < messages.Count; i++) {
                Destroy(messages[i].gameObject);
            }
            messages.Clear();
        }
        lastShownMessageId = -1;
        posY = 230.0f;
        if (HasNewTokenRequestMessage())
            CheckTokenRquests();
        else
            ShowCheckedMessages();
    }

    private void AddMessage(ChatMessage message) {
        if (message != null) {
            if (message.type != default(eChatMessageType) && (message.type != eChatMessageType.tokenRequest || HasActiveRequestForMessage(message))) {
                GUI_ChatLine line = null;
                switch (message.type) {
                    case eChatMessageType.tokenRequest:
                        line = Instantiate(goDonatePrefab, scrollList.container).GetComponent<GUI_ChatLineDonate>();
                        break;
                    case eChatMessageType.guildItemBuy:
                        line = Instantiate(goItemPrefab, scrollList.container).GetComponent<GUI_ChatLineItem>();
                        break;
                    default:
                        line = Instantiate(goChatLinePrefab, scrollList.container).GetComponent<GUI_ChatLine>();
                        break;
                }
                line.gameObject.SetActive(true);
                line.transform.localScale = V3.one;
                line.transform.localPosition = new Vector3(0, posY, 0);
                line.Init(message);
                messages.Add(line);
                posY -= line.Height + LINE_GAP;
                scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, -posY - CONTAINER_HEIGHT);
                scrollList.container.localPosition = new Vector3(0, scrollList.maxContainerPos, scrollList.container.localPosition.z);
            }
            lastShownMessageId = message.id;
            if (lastShownMessageId > ChatManager.GetLastSeenChatMessageID(eChatChannel.guild))
                ChatManager.SetLastSeenChatMessageID(eChatChannel.guild, lastShownMessageId);

            if (message.type == eChatMessageType.tokenSent) {
                CheckTokenSentMessage(message);
            }
        }
    }

    private void OnTokenRequest() {
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_MyGuild_RequestItemsPopup>());
    }

    private void CheckTokenTimer() {
        bool active = false;
        if (GuildManager.guildTimers != null) {
            for (int i = 0; i < GuildManager.guildTimers.Count; i++) {
                if(GuildManager.guildTimers[i].type == eGuildTimer.token && !GuildManager.guildTimers[i].Expired()) {
                    active = true;
                    break;
                }
            }
        }
        if (active)
            StartCoroutine(OnTimersArrived());
        else
            GuildManager.GetUserTimers(OnTimersArrived);
    }

    private IEnumerator OnTimersArrived(params object[] p) {
        if (this == null || gameObject == null)
            yield break;

        bool enabled = true;
        if (GuildManager.guildTimers != null) {
            for (int i = 0; i < GuildManager.guildTimers.Count; i++) {
                if (GuildManager.guildTimers[i].type == eGuildTimer.token) {
                    enabled = GuildManager.guildTimers[i].Expired();
                    if (!enabled) {
                        _timer = GuildManager.guildTimers[i];
                        if (_timerUpdate != null)
                            StopCoroutine(_timerUpdate);
                        _timerUpdate = StartCoroutine(TimerUpdate());
                        break;
                    }
                }
            }
        }
        if (btn_tokenRequest != null)
            btn_tokenRequest.gameObject.SetActive(enabled);
        if (go_requestTimer)
            go_requestTimer.SetActive(!enabled);
        yield return null;
    }

    private IEnumerator TimerUpdate() {
        if (_timer != null) {
            while (!_timer.Expired()) {
                _timeSpan = _timer.expire - ServerCommunication.Instance.GetServerTime();
                lbl_requestTimer.SetText(Util.GetFormattedTime5(_timeSpan));
                yield return new WaitForSeconds(_timeSpan.TotalHours > 1 ? 30f : 1f);
            }
        }
        CheckTokenTimer();
    }

    private void CheckTokenRquests() {
        GuildManager.GetUsersGuild(addMembers: false, addGuests: false, addToken: true, addTimer: false, showLoader: false, onSuccess: OnRequestsArrived);
    }

    private IEnumerator OnRequestsArrived(params object[] p) {
        if (this == null || gameObject == null)
            yield break;
        ShowCheckedMessages();
        yield return null;
    }

    private bool HasActiveRequestForMessage(ChatMessage msg) {
        bool canRespond = false;
        if (msg != null && msg.type == eChatMessageType.tokenRequest && msg.message != null) {
            string[] strings = msg.message.Split(';');
            int requestID = -1;
            if (strings.Length > 0) {
                int.TryParse(strings[0], out requestID);
            }
            if (requestID > 0 && User.Me.guildData != null && User.Me.guildData.tokenRequests != null) {
                for (int i = 0; i < User.Me.guildData.tokenRequests.Count; i++) {
                    if (User.Me.guildData.tokenRequests[i].id == requestID) {
                        canRespond = User.Me.guildData.tokenRequests[i].granterID <= 0;
                        break;
                    }
                }
            }
        }
        return canRespond;
    }

    private void CheckTokenSentMessage(ChatMessage msg) {
        if (msg != null && msg.type == eChatMessageType.tokenSent && msg.message != null) {
            string[] strings = msg.message.Split(';');
            int requestID = -1;
            if (strings.Length > 1) {
                int.TryParse(strings[1], out requestID);
            }
            if (requestID > 0 && User.Me.guildData != null) {
                if (User.Me.guildData.tokenRequests != null) {
                    for (int i = 0; i < User.Me.guildData.tokenRequests.Count; i++) {
                        if (User.Me.guildData.tokenRequests[i].id == requestID
                                && User.Me.guildData.tokenRequests[i].requesterID == User.Me.ID
                                && !User.Me.guildData.tokenRequests[i].redeemed) {
                            User.Me.guildData.tokenRequests[i].amount = GameDatas.GUILD_DONATE_AMOUNT;
                            if (User.Me.guildData.tokenRequests[i].granterID > 0) {
                                if (tskb == null) {
                                    GuildManager.RedeemResource(User.Me.guildData.id, User.Me.guildData.tokenRequests[i]);
                                } else {
                                    _unclaimedTokenRequestID = requestID;
                                }
                            }
                            else {
                                GuildManager.GetUsersGuild(addMembers: false, addGuests: false, addToken: true, addTimer: false, showLoader: false, onSuccess: CheckMyTokenRequests);
                            }

                            break;
                        }
                    }
                } else {
                    GuildManager.GetUsersGuild(addMembers: false, addGuests: false, addToken: true, addTimer: false, showLoader: false, onSuccess: CheckMyTokenRequests);
                }
            }

        }
    }

    private IEnumerator CheckMyTokenRequests(params object[] p) {
        yield return null;
        if (p.Length > 0 && p[0] != null && p[0] is Guild) {
            Guild guild = (Guild)p[0];
            if (User.Me.ActualTutorialId == MenuTutorial.eID.none && guild != null && guild.tokenRequests != null) {
                for (int i = 0; i < guild.tokenRequests.Count; i++) {
                    if (guild.tokenRequests[i].granterID > 0 && guild.tokenRequests[i].requesterID == User.Me.ID && !guild.tokenRequests[i].redeemed) {
                        guild.tokenRequests[i].amount = GameDatas.GUILD_DONATE_AMOUNT;
                        if (tskb == null) {
                            GuildManager.RedeemResource(guild.id, guild.tokenRequests[i]);
                        } else {
                            _unclaimedTokenRequestID = guild.tokenRequests[i].id;
                        }
                        break;
                    }
                }
            }
        }
    }

    private void ClaimTokens() {
        if (tskb == null && _unclaimedTokenRequestID > 0 && User.Me.guildData != null && User.Me.guildData.tokenRequests != null) {
            for (int i = 0; i < User.Me.guildData.tokenRequests.Count; i++) {
                if (User.Me.guildData.tokenRequests[i].id == _unclaimedTokenRequestID) {
                    if (User.Me.guildData.tokenRequests[i].granterID > 0
                            && User.Me.guildData.tokenRequests[i].requesterID == User.Me.ID
                            && !User.Me.guildData.tokenRequests[i].redeemed) {
                        User.Me.guildData.tokenRequests[i].amount = GameDatas.GUILD_DONATE_AMOUNT;
                        GuildManager.RedeemResource(User.Me.guildData.id, User.Me.guildData.tokenRequests[i]);
                    }
                    _unclaimedTokenRequestID = -1;
                    break;
                }
            }
        }
    }

    private void UpdateTimers() {
        if (Time.time > _nextMessageUpdateTime) {
            _nextMessageUpdateTime = Time.time + MESSAGE_UPDATE_INTERVAL;
            DateTime time = ServerCommunication.Instance.GetServerTime();
            for (int i = 0; i < messages.Count; i++) {
                if (messages[i] != null)
                    messages[i].UpdateTime(time);
            }
        }
    }
}
