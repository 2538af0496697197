/*
 * Lets a player edit their guild's name, tag, notice, minimum prestige and region, then sends only
 * the fields that differ from the stored guild data. Show calls Init to copy the current guild
 * data into private working fields and labels. Update turns taps into keyboard coroutines, the
 * region picker or a save, and counts down the error banner. A changed name or tag routes the save
 * through a name-changer popup whose success callback sends the updates; otherwise the other
 * fields are sent at once. Each request sent raises changeCount, and each edit response lowers it
 * until the info page is shown again.
 */
using System.Collections;
using UnityEngine;

public class GUI_MyGuild_EditPage : GUI_TabPage
{
	private const float ERROR_DURATION = 5f;
	private const float ROW_HEIGHT = 35f;
	/// <summary>
	/// Seconds left before the error banner hides; SetErrorMessage sets it to ERROR_DURATION and
	/// Update counts it down, with 0 or less meaning nothing is pending.
	/// </summary>
	private float error_time;

	public GameObject go_nameChangeLocked;
	public TextMesh lbl_guildNameLocked;
	public TextMesh lbl_guildTagLocked;

	public GameObject go_nameChangeUnlocked;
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
	public Transform btn_cancel;
	public Transform btn_save;

	[Space(20)]
	public TextMesh lbl_guildNameLength;
	public TextMesh lbl_guildTagLength;
	public TextMesh lbl_guildNoticeLength;

	public GUI_CountrySelector countrySelector;
	
	/// <summary>
	/// Working copies of the guild fields, filled by Init from User.Me.guildData and edited
	/// locally; the stored data is only compared against them in this class.
	/// </summary>
	private string _guildName = string.Empty;
	private string _guildTag = string.Empty;
	private string _guildDesc = string.Empty;
	private int _minPrestige = 0;
	private int _regionCode;
	
	private TouchScreenKeyboard tskb;

	/// <summary>
	/// Number of edit requests sent but not yet answered; OnEditGuildResponse lowers it and leaves
	/// the page once it reaches zero.
	/// </summary>
	private int changeCount;

	/// <summary>
	/// True when the edited name or tag differs from the stored one, which decides whether saving
	/// needs the name-changer popup.
	/// </summary>
	private bool NameChanged
	{
		get { return this._guildName != User.Me.guildData.name || this._guildTag != User.Me.guildData.abbrev; }
	}

	// ------------------------------------------------------------
	// ABSTRACTS
	// ------------------------------------------------------------
	public override IEnumerator Show(params object[] values)
	{
		this.Init();

		yield return base.Show(values);
	}

	private void Init()
	{
		go_nameChangeLocked.SetActive(false);
		go_nameChangeUnlocked.SetActive(true);

		_guildName = User.Me.guildData.name;
		_guildTag = User.Me.guildData.abbrev;
		_guildDesc = User.Me.guildData.description;

		_minPrestige = User.Me.guildData.minPrestige;
		_regionCode = User.Me.guildData.region;

		this.lbl_guildName.SetText(_guildName);
		this.lbl_guildNameLocked.SetText(_guildName);

		this.lbl_guildTag.SetText(_guildTag);
		this.lbl_guildTagLocked.SetText(_guildTag);

		this.lbl_guildNotice.SetText(_guildDesc);

		this.lbl_minPrestige.SetText(_minPrestige.ToString());

		this.go_error.SetActive(false);

		// These hints state the limits that ValidateName and ValidateDescription check: name 3 to
		// 16 characters, tag exactly 3, notice up to 300.
		this.lbl_guildNameLength.SetText(string.Format("({0}-{1} characters)", 3, 16));
		this.lbl_guildTagLength.SetText(string.Format("({0} characters)", 3));
        this.lbl_guildNoticeLength.SetText(string.Format("({0}-{1} characters)", 0, 300));

		this.RefreshRegion();

		this.countrySelector.Init(OnRegionSelected, 768f);

		// Reset so only requests sent from this opening of the page are counted.
		changeCount = 0;
	}

	private void RefreshRegion()
	{
		// The region code maps to a flag, and the flag maps to the displayed country name.
		var countryFlag = CountryDatas.GetCountryFlag(_regionCode);
		
		zzs_regionFlag.Set(countryFlag);
		lbl_region.SetText(CountryDatas.GetCountryName(countryFlag));
	}

	// ------------------------------------------------------------
	// MonoBehaviour INTERFACE IMPLEMENTATIONS
	// ------------------------------------------------------------
	public void OnEnable()
	{
		// Removing before adding keeps a single subscription even if the page is enabled twice;
		// OnDisable removes it so a hidden page ignores responses.
		GuildManager.EditGuildCallback -= OnEditGuildResponse;
		GuildManager.EditGuildCallback += OnEditGuildResponse;
	}

	public void OnDisable()
	{
		GuildManager.EditGuildCallback -= OnEditGuildResponse;
	}

	protected override void Update()
	{
		base.Update();

		if (GUI_2D.Instance.tappedObject != null)
		{
			if (GUI_2D.Instance.tappedObject == this.btn_save)
			{
				this.OnSave();
			}
			else if (GUI_2D.Instance.tappedObject == this.btn_cancel)
			{
				GUI_2D.Instance.StartCoroutine(this.OnClose());
			}
			else if (GUI_2D.Instance.tappedObject == this.btn_name)
			{
				GUI_2D.Instance.StartCoroutine(this.OnName());
			}
			else if (GUI_2D.Instance.tappedObject == this.btn_tag)
			{
				GUI_2D.Instance.StartCoroutine(this.OnTag());
			}
			else if (GUI_2D.Instance.tappedObject == this.btn_desc)
			{
				GUI_2D.Instance.StartCoroutine(this.OnDesc());
			}
			else if (GUI_2D.Instance.tappedObject == this.btn_prestige)
			{
				GUI_2D.Instance.StartCoroutine(this.OnPrestige());
			}
			else if (GUI_2D.Instance.tappedObject == this.btn_region)
			{
				OnRegion();
			}
		}

		// With 5 seconds set and 60 frames a second, the banner hides after about 300 frames.
		if (this.error_time > 0.0f)
		{
			this.error_time -= Time.deltaTime;
			if (this.error_time <= 0.0f)
			{
				this.go_error.SetActive(false);
			}
		}
	}

	// ------------------------------------------------------------
	// EVENT HANDLER
	// ------------------------------------------------------------
	private void OnEditGuildResponse()
	{
		// Each response, whatever its outcome, counts one request off; the info page opens only
		// when no sent requests remain and a GUI_MyGuild window exists.
		--changeCount;

		if (changeCount <= 0 && GUI_2D.Instance.Get<GUI_MyGuild>())
		{
			GUI_2D.Instance.Get<GUI_MyGuild>().ShowInfoPage();
		}
	}
	// ------------------------------------------------------------
	// METHODS
	// ------------------------------------------------------------

	private void OnSave()
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

		// A changed name or tag needs the guild_name_changer item, so validation runs first and
		// the popup's success callback sends every changed field; the failure callback sends
		// nothing.
		if (NameChanged)
		{
			if (ValidateName() && ValidateDescription())
			{
				GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_NameChanger_Popup>(new object[]
				{
					new System.Collections.Generic.List<eItemID>
					{
						eItemID.guild_name_changer
					},
					new dOnIEnumerator(OnChangeGuildNameSuccess),
					new dOnIEnumerator(OnChangeGuildNameFailed)
				}));
			}
		}
		else
		{
			// Without a name change only notice, region and minimum prestige are compared; if none
			// differs, no request goes out and the page stays open.
			if (ValidateDescription())
			{
				if (User.Me.guildData.description != _guildDesc)
				{
					GuildManager.UpdateDescription(User.Me.guildData.id, _guildDesc);
					changeCount++;
				}

				if (User.Me.guildData.region != _regionCode)
				{
					GuildManager.UpdateRegion(User.Me.guildData.id, _regionCode);
					changeCount++;
				}

				if (User.Me.guildData.minPrestige != _minPrestige)
				{
					GuildManager.UpdateMinPrestige(User.Me.guildData.id, _minPrestige);
					changeCount++;
				}
			}
		}
	}

	/// <summary>
	/// Sends one request per field that differs from the stored guild data, so changeCount grows by
	/// the number of requests sent.
	/// </summary>
	private IEnumerator OnChangeGuildNameSuccess()
	{
		if (User.Me.guildData.name != _guildName)
		{
			GuildManager.UpdateName(User.Me.guildData.id, _guildName);
			changeCount++;
		}

		if (User.Me.guildData.abbrev != _guildTag)
		{
			GuildManager.UpdateAbbrevation(User.Me.guildData.id, _guildTag);
			changeCount++;
		}

		if (User.Me.guildData.description != _guildDesc)
		{
			GuildManager.UpdateDescription(User.Me.guildData.id, _guildDesc);
			changeCount++;
		}

		if (User.Me.guildData.region != _regionCode)
		{
			GuildManager.UpdateRegion(User.Me.guildData.id, _regionCode);
			changeCount++;
		}

		if (User.Me.guildData.minPrestige != _minPrestige)
		{
			GuildManager.UpdateMinPrestige(User.Me.guildData.id, _minPrestige);
			changeCount++;
		}

		yield return 0;
	}

	private IEnumerator OnChangeGuildNameFailed()
	{
		yield return 0;
	}

	private IEnumerator OnClose()
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

		GUI_2D.Instance.Get<GUI_MyGuild>().ShowInfoPage();

		yield return null;
	}

	private IEnumerator OnName()
	{
		// Touch handling is turned off and one frame passes before the keyboard opens; it is
		// turned back on once the keyboard closes, cancelled or not.
		InputFixHandler.DisableTouchFix();
		yield return 0; // wait for all touches to end.

		this.tskb = TouchScreenKeyboard.Open(_guildName, TouchScreenKeyboardType.ASCIICapable);
		while (tskb.active) { yield return 0; }

		InputFixHandler.EnableTouchFix();
		// A cancelled keyboard keeps the previous name; otherwise the text is trimmed, so " Foo "
		// becomes "Foo" before validation sees it.
		if (!tskb.wasCanceled)
		{
			_guildName = tskb.text.Trim();
			this.lbl_guildName.SetText(_guildName);
		}
	}

	private IEnumerator OnTag()
	{
		InputFixHandler.DisableTouchFix();
		yield return 0; // wait for all touches to end.

		this.tskb = TouchScreenKeyboard.Open(_guildTag, TouchScreenKeyboardType.ASCIICapable);
		while (tskb.active) { yield return 0; }

		InputFixHandler.EnableTouchFix();
		if (!tskb.wasCanceled)
		{
			_guildTag = tskb.text.Trim();
			this.lbl_guildTag.SetText(_guildTag);
		}
	}

	private IEnumerator OnDesc()
	{
		InputFixHandler.DisableTouchFix();
		yield return 0; // wait for all touches to end.

		this.tskb = TouchScreenKeyboard.Open(_guildDesc, TouchScreenKeyboardType.ASCIICapable, false /* autocorrection */, true /* multiline */);
		while (tskb.active) { yield return 0; }

		if (!tskb.wasCanceled)
		{
			_guildDesc = tskb.text.Trim();
			this.lbl_guildNotice.SetText(_guildDesc);
		}

		InputFixHandler.EnableTouchFix();
	}

	private IEnumerator OnPrestige()
	{
		InputFixHandler.DisableTouchFix();
		yield return 0; // wait for all touches to end.

		this.tskb = TouchScreenKeyboard.Open(_minPrestige.ToString(), TouchScreenKeyboardType.NumberPad);
		while (tskb.active) { yield return 0; }

		InputFixHandler.EnableTouchFix();
		if (!tskb.wasCanceled)
		{
			// TryParse writes straight into _minPrestige: "120" gives 120, "-5" parses and is
			// clamped to 0, and "abc" fails and yields 0.
			_minPrestige = int.TryParse(tskb.text.Trim(), out _minPrestige) ? Mathf.Max(0, _minPrestige) : 0;
			this.lbl_minPrestige.SetText(_minPrestige.ToString());
		}
	}

	private void OnRegion()
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

		countrySelector.Show();
	}

	/// <summary>
	/// Called by the country selector with the picked region; only the working code changes, and it
	/// is sent on the next save.
	/// </summary>
	private void OnRegionSelected(int regionID)
	{
		_regionCode = regionID;
		RefreshRegion();
		countrySelector.Hide();
	}

	/// <summary>
	/// Checks name length, then tag length, and reports only the first failure; a name "Ab" stops
	/// at the first check even if the tag is also wrong.
	/// </summary>
	private bool ValidateName()
	{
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

		return true;
	}

	private bool ValidateDescription()
	{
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

	/// <summary>
	/// A null or empty message hides the banner at once; any other text shows it for ERROR_DURATION
	/// seconds, restarting a running countdown.
	/// </summary>
	private void SetErrorMessage(string message)
	{
		if (string.IsNullOrEmpty(message))
		{
			this.go_error.SetActive(false);

			this.error_time = 0;
		}
		else
		{
			this.lbl_error.SetText(message);

			this.error_time = ERROR_DURATION;
			this.go_error.SetActive(true);
		}
	}
}
