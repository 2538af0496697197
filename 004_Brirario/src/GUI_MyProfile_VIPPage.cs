/*
 * Shows the VIP tab: the current level, the point thresholds of the current and next levels, a
 * progress bar, and a marker for the user's points placed along it. It also shows a grid of level
 * buttons, with those above the current level marked locked. Tapping a button opens a benefits
 * popup for that level, and the close button hides it again.
 */
using System.Collections;
using UnityEngine;

public class GUI_MyProfile_VIPPage : GUI_TabPage
{
    public TextMesh lblVipLevel;

    public TextMesh lblVipPrevLevel;
    public TextMesh lblVipPrevPoint;
    public TextMesh lblVipNextLevel;
    public TextMesh lblVipNextPoint;

    public GameObject goVipActualPoint;
    public TextMesh lblVipActualPoint;

    public GameObject[] vipButtons;

    public Progressbar pbProgress;

    [Header("Benefits")]
    public Transform btnBenefitsClose;
    public GameObject goBenefits;
    public GameObject goBenefitsAnim;
    public GameObject goBenefitsBG;
    public TextMesh lblbenefitsTitle;
    public TextMesh lblBenefitsDesc;

    public override IEnumerator Show(params object[] values)
    {
        RefreshVIP();
        goBenefits.SetActive(false);
        yield return base.Show(values);
    }

    protected override void Update()
    {
        base.Update();
        if (GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btnBenefitsClose)
            {
                HideBenefits();
            }
            else
            {
                for (int i = 0; i < vipButtons.Length; i++)
                {
                    if (GUI_2D.Instance.tappedObject == vipButtons[i].transform)
                    {
                        // Button index i stands for VIP level i+1, matching the titles set in
                        // RefreshVIP.
                        ShowBenefits(i + 1);
                        break;
                    }
                }
            }
        }
    }

    #region VIP
    public void RefreshVIP()
    {
        int vipLevel = VIPSystem.Instance.Level;
        VIPSystem.VIPLevel v = VIPSystem.GetVIPLevelInfo(vipLevel);
        VIPSystem.VIPLevel n = VIPSystem.GetVIPLevelInfo(vipLevel + 1);
        // At the top level there is no next entry, so the current level is used for both sides and
        // the previous-level labels are hidden below.
        if (n == null)
            n = v;

        float points_current = v.pointRequirement;
        float points_next = n.pointRequirement;

        lblVipLevel.SetText(v.level + string.Empty);
        lblVipPrevLevel.SetText(string.Format(Localization.Localize("VIP_level"), v.level));
        lblVipPrevPoint.SetText("(" + Util.FormatCash((int)points_current) + ")");

        lblVipNextLevel.SetText(string.Format(Localization.Localize("VIP_level"), n.level));
        lblVipNextPoint.SetText("(" + Util.FormatCash((int)points_next) + ")");

        lblVipActualPoint.SetText("(" + Util.FormatCash(User.Me.Inventory.Get(eItemID.vipPoint)) + ")");

        if (v.level == n.level)
        {
            lblVipPrevLevel.gameObject.SetActive(false);
            lblVipPrevPoint.gameObject.SetActive(false);
        }

        // The fraction of the way from the current threshold to the next. For example, thresholds
        // of 1000 and 3000 with 2000 points give 0.5.
        float progress = Mathf.Clamp01((User.Me.Inventory.Get(eItemID.vipPoint) - points_current) / (points_next - points_current));
        pbProgress.SetProgress(progress);

        Vector3 pos = lblVipPrevPoint.transform.position;
        // The marker's x moves from the previous-point label toward 3 units left of the next-point
        // label in step with progress, and the marker sits 80 units lower.
        pos.x = Mathf.Lerp(lblVipPrevPoint.transform.position.x, lblVipNextPoint.transform.position.x - 3, progress);
        pos.y -= 80;
        goVipActualPoint.transform.position = pos;

        for (int i = 0; i < vipButtons.Length; i++)
        {
           // At VIP level 2, buttons 0 and 1 are unlocked and buttons 2 and up are locked.
           vipButtons[i].transform.Find("bgr_locked").gameObject.SetActive(i >= vipLevel);
            vipButtons[i].transform.Find("lbl_title").GetComponent<TextMesh>().SetText(string.Format(Localization.Localize("VIP_level"), i+1));
        }
    }

    private void ShowBenefits(int lvl)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowPopupAnim(goBenefits, goBenefitsAnim, goBenefitsBG));
        VIPSystem.VIPLevel v = VIPSystem.GetVIPLevelInfo(lvl);
        // The popup opens even when no info exists for the level, but its texts are set only when
        // info is found.
        if (v != null)
        {
            lblbenefitsTitle.SetText(RC4.LocalizeFormatted("VIP_level", lvl) + " " + RC4.Localize("VIPINFO_benefit_title"));
            lblBenefitsDesc.SetText(v.ToString());
        }
    }

    private void HideBenefits()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.HidePopupAnim(goBenefits, goBenefitsAnim, goBenefitsBG));
    }
	#endregion
}
