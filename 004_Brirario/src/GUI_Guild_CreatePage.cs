/*
 * Collects a guild's name, tag, notice, minimum prestige and region, then asks GuildManager to
 * create the guild and charges the coin price only after that succeeds. Update routes each tapped
 * button to a keyboard coroutine, the country selector or OnCreate. OnCreate validates the input,
 * checks the player's coins, hides the create button and sends the request; the create-failed
 * event brings the button back. The request's success leads to OnCreateSuccess, which consumes the
 * price, and then to OnBuySuccess for analytics. A separate user-guild event cross-fades from
 * GUI_Guild to GUI_MyGuild.
 */
using System.Collections;
using UnityEngine;

public class GUI_Guild_CreatePage : GUI_TabPage
{
    /// <summary>
    /// Seconds an error message stays visible; Update counts error_time down from this value.
    /// </summary>
    private const float ERROR_DURATION = 5;

    /// <summary>
    /// Remaining seconds before the error panel hides; zero or less means no countdown is running.
    /// </summary>
    private float error_time;

    public TextMesh lbl_guildName;
    public TextMesh lbl_guildTag;
    public TextMesh lbl_guildNotice;
    public TextMesh lbl_minPrestige;
    public ZZSprite zzs_regionFlag;
    public TextMesh lbl_region;
    public GameObject go_error;
    public TextMesh lbl_error;

    [Header("Buttons")]
    public Transform btn_name;
    public Transform btn_tag;
    public Transform btn_desc;
    public Transform btn_prestige;
    public Transform btn_region;
    public GUI_BuyButton btn_create;

    [Space(20)]
    public TextMesh lbl_guildNameLength;
    public TextMesh lbl_guildTagLength;
    public TextMesh lbl_guildNoticeLength;
    public GUI_CountrySelector countrySelector;

    /// <summary>
    /// These values survive across Show calls, because Init only copies them to the labels and
    /// never resets them.
    /// </summary>
    private string _guildName = string.Empty;
    private string _guildTag = string.Empty;
    private string _guildDesc = string.Empty;
    private int _minPrestige;
    private int _regionCode;

    /// <summary>
    /// Shared by all keyboard coroutines, so it always refers to the most recently opened keyboard.
    /// </summary>
    private TouchScreenKeyboard tskb;
    private DReward price;

    public override IEnumerator Show(params object[] values)
    {
        Init();

        yield return base.Show(values);
    }

    private void Init()
    {
        // The price is rebuilt on every Show. The same object drives the button display, the coin
        // check in OnCreate and the consumption in OnCreateSuccess.
        price = new DReward();
        price.AddItem(new DItem(eItemID.coin), GameDatas.GUILD_CREATION_COIN_PRICE);

        lbl_guildName.SetText(_guildName);
        lbl_guildTag.SetText(_guildTag);
        lbl_guildNotice.SetText(_guildDesc);
        lbl_minPrestige.SetText(_minPrestige.ToString());
        go_error.SetActive(false);
        // These hint numbers are written separately from the limits in ValidateInput, so a change
        // to one needs the same change to the other.
        lbl_guildNameLength.SetText(string.Format("({0}-{1} characters)", 3, 16));
        lbl_guildTagLength.SetText(string.Format("({0} characters)", 3));
        lbl_guildNoticeLength.SetText(string.Format("({0}-{1} characters)", 0, 300));

        countrySelector.Init(OnRegionSelected, 768);
        RefreshRegion();

        btn_create.Refresh(null, price);
    }

    private void RefreshRegion()
    {
        // The region code is resolved to a flag, and the displayed name is looked up from that
        // flag, not from the code.
        ZZSpriteData.eZZSprite countryFlag = CountryDatas.GetCountryFlag(_regionCode);
        zzs_regionFlag.Set(countryFlag);
        lbl_region.SetText(CountryDatas.GetCountryName(countryFlag));
    }

    private void OnEnable()
    {
        // Removing each handler before adding it keeps exactly one subscription on these static
        // events, even if OnEnable runs again. OnDisable removes them so a hidden page stops
        // reacting.
        GuildManager.CreateGuildFailedCallback -= OnCreateGuildFailed;
        GuildManager.CreateGuildFailedCallback += OnCreateGuildFailed;

        GuildManager.CreateGuildSuccessCallback -= OnCreateGuildSuccess;
        GuildManager.CreateGuildSuccessCallback += OnCreateGuildSuccess;

        GuildManager.GerUserGuildCallback -= OnUserGuildDataArrived;
        GuildManager.GerUserGuildCallback += OnUserGuildDataArrived;
    }

    private void OnDisable()
    {
        GuildManager.CreateGuildFailedCallback -= OnCreateGuildFailed;
        GuildManager.CreateGuildSuccessCallback -= OnCreateGuildSuccess;
        GuildManager.GerUserGuildCallback -= OnUserGuildDataArrived;
    }

    private void OnCreateGuildFailed()
    {
        // Re-shows the button that OnCreate hid, so the player can try again.
        btn_create.gameObject.SetActive(true);
    }

    private void OnCreateGuildSuccess()
    {
    }

    private void OnUserGuildDataArrived()
    {
        // Runs on GUI_2D instead of this page, so the coroutine does not depend on this page
        // staying active while the guild screens are swapped.
        GUI_2D.Instance.StartCoroutine(ShowGuildInfo());
    }

    private IEnumerator ShowGuildInfo()
    {
        // The cross-fade covers the screen before GUI_Guild closes and GUI_MyGuild opens.
        yield return GUI_CrossFader.Show();

        yield return GUI_2D.Instance.CloseIE<GUI_Guild>();
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_MyGuild>());
    }

    protected override void Update()
    {
        base.Update();

        // Only one tapped object is handled per frame. All keyboard and create coroutines run on
        // GUI_2D.
        if (GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btn_create.btn)
            {
                GUI_2D.Instance.StartCoroutine(OnCreate());
            }
            else if (GUI_2D.Instance.tappedObject == btn_name)
            {
                GUI_2D.Instance.StartCoroutine(OnName());
            }
            else if (GUI_2D.Instance.tappedObject == btn_tag)
            {
                GUI_2D.Instance.StartCoroutine(OnTag());
            }
            else if (GUI_2D.Instance.tappedObject == btn_desc)
            {
                GUI_2D.Instance.StartCoroutine(OnDesc());
            }
            else if (GUI_2D.Instance.tappedObject == btn_prestige)
            {
                GUI_2D.Instance.StartCoroutine(OnPrestige());
            }
            else if (GUI_2D.Instance.tappedObject == btn_region)
            {
                OnRegion();
            }
        }

        // Counts down the error display, which SetErrorMessage starts, and hides the panel when
        // the time runs out.
        if (error_time > 0f)
        {
            error_time -= Time.deltaTime;
            if (error_time <= 0f)
            {
                go_error.SetActive(false);
            }
        }
    }

    private IEnumerator OnCreate()
    {
        // On invalid input, ValidateInput has already shown the reason, and nothing else happens.
        if (ValidateInput())
        {
            if (User.Me.Inventory.HasEnoughResources(price))
            {
                // Hiding the button stops a second create request while one is pending.
                btn_create.gameObject.SetActive(false);
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);

                // No coins are spent yet; the price is consumed only in OnCreateSuccess after the
                // server accepts the guild.
                GuildManager.CreateGuild(_guildName, _guildTag, _guildDesc, _regionCode, _minPrestige, OnCreateSuccess);
            }
            else
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                yield return GUI_2D.Instance.ShowWarining(price);
            }
        }
    }

    private IEnumerator OnCreateSuccess(params object[] p)
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

        // The cost is taken only once the guild exists. Both OnBuySuccess and OnBuyFailed close
        // the GUI_Validating popup again.
        User.Me.Inventory.ConsumeItem(price, OnBuySuccess, OnBuyFailed, "Create Guild");
    }

    private IEnumerator OnBuySuccess(params object[] p)
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

        //Analytics
        {
            var data = new System.Collections.Generic.Dictionary<string, object>();
            data.Add("Tier", ((int)User.LastSelectedTier).ToString());
            data.Add("UserLevel", User.LastSelectedLevelId.ToString());
            PluginManager.analytics.TrackEvent(eEvent.Guild_CreateGuild, data);
        }
    }

    private void OnBuyFailed(string message)
    {
        // The message is ignored, and the create button stays hidden.
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }

    private IEnumerator OnName()
    {
        // Touch handling is switched off while the keyboard is open, with one frame yielded before
        // opening it. A cancelled keyboard leaves the stored name unchanged.
        InputFixHandler.DisableTouchFix();
        yield return 0;
        tskb = TouchScreenKeyboard.Open(_guildName, TouchScreenKeyboardType.ASCIICapable);
        while (tskb.active)
        {
            yield return 0;
        }
        InputFixHandler.EnableTouchFix();

        if (!tskb.wasCanceled)
        {
            _guildName = tskb.text.Trim();
            lbl_guildName.SetText(_guildName);
        }
    }

    private IEnumerator OnTag()
    {
        InputFixHandler.DisableTouchFix();
        yield return 0;
        tskb = TouchScreenKeyboard.Open(_guildTag, TouchScreenKeyboardType.ASCIICapable);
        while (tskb.active)
        {
            yield return 0;
        }
        InputFixHandler.EnableTouchFix();

        if (!tskb.wasCanceled)
        {
            _guildTag = tskb.text.Trim();
            lbl_guildTag.SetText(_guildTag);
        }
    }

    private IEnumerator OnDesc()
    {
        InputFixHandler.DisableTouchFix();
        yield return 0;
        // The two extra arguments turn autocorrection off and allow multiline text for the notice.
        tskb = TouchScreenKeyboard.Open(_guildDesc, TouchScreenKeyboardType.ASCIICapable, false, true);
        while (tskb.active)
        {
            yield return 0;
        }

        if (!tskb.wasCanceled)
        {
            _guildDesc = tskb.text.Trim();
            lbl_guildNotice.SetText(_guildDesc);
        }
        InputFixHandler.EnableTouchFix();
    }

    private IEnumerator OnPrestige()
    {
        InputFixHandler.DisableTouchFix();
        yield return 0;
        tskb = TouchScreenKeyboard.Open(_minPrestige.ToString(), TouchScreenKeyboardType.NumberPad);
        while (tskb.active)
        {
            yield return 0;
        }
        InputFixHandler.EnableTouchFix();

        if (!tskb.wasCanceled)
        {
            // Non-numeric or negative input becomes 0. For example, "abc" fails TryParse and gives
            // 0, "-20" is clamped to 0, and " 150 " gives 150.
            _minPrestige = int.TryParse(tskb.text.Trim(), out _minPrestige) ? Mathf.Max(0, _minPrestige) : 0;
            lbl_minPrestige.SetText(_minPrestige.ToString());
        }
    }

    private void OnRegion()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        // The selector stays open until OnRegionSelected hides it after a pick.
        countrySelector.Show();
    }

    private void OnRegionSelected(int regionID)
    {
        _regionCode = regionID;
        RefreshRegion();

        countrySelector.Hide();
    }

    private bool ValidateInput()
    {
        // Rules are checked in order, and the first one that fails shows its message and stops.
        // The tag must be exactly 3 characters: "AB" fails as too short and "ABCD" as too long.
        if (_guildName.Length < 3)
        {
            SetErrorMessage(string.Format("Guild name is too short. Min {0} characters required.", 3));
            return false;
        }
        if (_guildName.Length > 16)
        {
            SetErrorMessage(string.Format("Guild name is too long. Max {0} characters allowed.", 16));
            return false;
        }
        if (_guildTag.Length < 3)
        {
            SetErrorMessage(string.Format("Guild tag is too short. Min {0} characters required.", 3));
            return false;
        }
        if (_guildTag.Length > 3)
        {
            SetErrorMessage(string.Format("Guild tag is too long. Max {0} characters allowed.", 3));
            return false;
        }
        if (_guildDesc.Length < 0)
        {
            SetErrorMessage(string.Format("Guild notice is too short. Min {0} characters required.", 0));
            return false;
        }
        if (_guildDesc.Length > 300)
        {
            SetErrorMessage(string.Format("Guild notice is too long. Max {0} characters allowed.", 300));
            return false;
        }
        return true;
    }

    private void SetErrorMessage(string message)
    {
        // A null or empty message hides the panel at once and stops the countdown. Any other
        // message is shown for ERROR_DURATION seconds.
        if (string.IsNullOrEmpty(message))
        {
            go_error.SetActive(false);
            error_time = 0f;
        }
        else
        {
            lbl_error.SetText(message);
            error_time = ERROR_DURATION;
            go_error.SetActive(true);
        }
    }
}
