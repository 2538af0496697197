using UnityEngine;
using System.Collections;

/// <summary>
/// Paid popup that skips the current mission for gold, anchored next to the highlighted mission
/// entry.
/// </summary>
public class GUI_SkipMission : GUI_Base
{
    public GameObject go_anim;
    public Transform btn_close, btn_skip;
    public ParticleSystem ps_upgrade_golds;
    public TextMesh lbl_coins;

    int _idx;
    eTier _tier;
    int _levelId;

    int golds;

    GameObject goHighLightted;

    bool isSkipInProgress;

    #region Show and Close
    /// <summary>
    /// values: [0] the mission index, [1] the highlighted GameObject, [2] the anchor position as a
    /// Vector3.
    /// </summary>
    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);
        OnCloseAction = OnClose;
        inputEnabled = false;
        _idx = (int)values[0];
        _tier = User.LastSelectedTier;
        _levelId = User.ActualMissionLevel[_tier];
        var gm = MissionSystem.GetLevel(_tier, _levelId);
        goHighLightted = (GameObject)values[1];
        golds = gm.skipPrice;

        lbl_coins.SetText(Util.FormatCash(golds));

        instantShow = true;
        // Placed 100 units below and 10 units toward the camera from the anchor.
        starterLocalPosition = (Vector3)values[2] + V3.back * 10f + V3.down * 100f;
        // Clamps x so the popup keeps a 200-unit margin from the screen edge. For example, on a
        // 1280 wide screen |x| is capped at 440.
        float maxWidth = CGame.GetScreenWidth() / 2f - 200f;

        if (Mathf.Abs(starterLocalPosition.x) > maxWidth)
        {
            starterLocalPosition.x = Mathf.Sign(starterLocalPosition.x) * maxWidth;
        }

        yield return GUI_2D.Instance.StartCoroutine(base.Show());
    }
    #endregion
    #region Update
    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_close)
            {
                GUI_2D.Instance.StartCoroutine(OnClose());
            }
            else if (GUI_2D.Instance.tappedObject == btn_skip)
            {
                GUI_2D.Instance.StartCoroutine(OnSkip());
            }
        }
    }
    #endregion
    #region Button Events
    public IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            UnHighLight();
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_SkipMission>());
        }
    }
    public IEnumerator OnSkip()
    {
        // isSkipInProgress is never reset here, so only one successful skip can happen per popup
        // instance.
        if (inputEnabled && !isSkipInProgress)
        {
            if (MissionSystem.SkipMission(_idx))
            {
                isSkipInProgress = true;
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                ps_upgrade_golds.Play(true);
                // The delay lets the gold particle effect play before the popup closes.
                yield return new WaitForSeconds(0.5f);
                DoSkip();
            }
            else
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

                // Asks for the missing gold amount. After a top-up, SkipAfterTopUp retries the
                // skip once and closes the popup if it still fails.
                yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_NotEnoughPopup>(SkipAfterTopUp, eItemID.gold, golds - User.Params[eItemID.gold]));
            }
        }
    }
    IEnumerator SkipAfterTopUp()
    {
        if (MissionSystem.SkipMission(_idx))
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
            ps_upgrade_golds.Play(true);
            yield return new WaitForSeconds(0.5f);
            DoSkip();
        }
        else
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            UnHighLight();
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_SkipMission>());
        }
    }

    void DoSkip()
    {
        // The skip is treated as a finished match before saving, so mission progress is persisted.
        MissionSystem.OnMatchFinished();
        GUI_2D.Instance.RefreshStartGame();
        User.SaveData();
        UnHighLight();
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_SkipMission>());
    }
    void UnHighLight()
    {
        // Assumes the highlighted object has a GUI_HighlightObject component.
        goHighLightted.GetComponent<GUI_HighlightObject>().Highlight(false);
    }
    #endregion
}
