/*
 * One row of a quest list. Refresh binds a Quest and decides which state groups, highlights and
 * buttons show. Update handles taps on the claim and go buttons and, for limited-time quests,
 * updates the countdown and sweeps a fading animated label. SetIndex must run before Refresh for
 * the row number to be right, and GetHeight reports the row height for the bound quest.
 */
using System.Collections;
using UnityEngine;

public class GUI_QuestPanel : MonoBehaviour
{
    [Header("General")]
    public TextMesh lblIndex;
    public TextMesh lblName;
    public TextMesh lblDescription;
    public TextMesh lblRemaining;
    public TextMesh lblMax;
    public TextMesh lblLimitedTime;

    [Header("Active")]
    public GameObject goActive;
    public GUI_ItemDisplaySlot itemSlot;
    public Transform btnGo;
    public GameObject goActiveLimited;
    public GameObject goHighlightActive;

    [Header("Claim")]
    public GameObject goToBeClaim;
    public Transform btnClaim;
    public GameObject goHighlightClaim;

    [Header("Completed")]
    public GameObject goCompleted;

    [Header("Anim")]
    public TextMesh lblAnim;

    //localdata
    private int index;
    private Quest _quest;

    public Quest Quest
    {
        get { return _quest; }
    }
	
    public void SetIndex(int idx)
    {
        index = idx;
    }

    public void Refresh(Quest quest, bool isHighlighted)
    {
        _quest = quest;

        this.lblIndex.SetText(index + ".");
        this.lblName.SetText(quest.GetName());
        this.lblDescription.SetText(quest.GetDescription());
        // Progress is clamped to the target, e.g. Param 10 with CurrentValue 13 shows 10 / 10.
        this.lblRemaining.SetText(Util.FormatCash(Mathf.Min((int)quest.Param, (int)quest.CurrentValue), false));
        this.lblMax.SetText("/ " + Util.FormatCash((int)quest.Param, false));

        goActive.SetActive(quest.IsActive() || quest.Type == Quest.eType.limited);

        goToBeClaim.SetActive((quest.IsActive() || quest.Type == Quest.eType.limited) && quest.IsCompleted() && !quest.IsClaimed());
        goCompleted.SetActive(quest.IsClaimed());

        goActiveLimited.SetActive((_quest.Type == Quest.eType.limited) && !quest.IsClaimed());

        // These lines read goToBeClaim back after it was set above, so they must stay after it.
        // activeInHierarchy is also false whenever the row itself is inactive in the hierarchy,
        // which hides the claim highlight and lets the go button show.
        goHighlightClaim.SetActive(goToBeClaim.activeInHierarchy);
        goHighlightActive.SetActive(!goHighlightClaim.activeInHierarchy && isHighlighted);

        btnGo.gameObject.SetActive(!goToBeClaim.activeInHierarchy && !quest.IsClaimed());
        // The claim button is re-enabled on every Refresh because OnClaim hides it.
        btnClaim.gameObject.SetActive(true);

        if (quest.Reward != null)
        {
            foreach (System.Collections.Generic.KeyValuePair<DItem, int> item in quest.Reward.Items)
            {
                itemSlot.SetItem(item.Key, item.Value, false, true);
            }
        }
    }

    public void Update()
    {
        if (GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btnClaim)
            {
                //HACK force fix doubleclick on button
                if (_quest != null)
                {
                    GUI_2D.Instance.StartCoroutine(OnClaim());
                }
            }
            else if (GUI_2D.Instance.tappedObject == btnGo)
            {
                GUI_2D.Instance.StartCoroutine(OnGoThere());
            }
        }

        if (_quest != null)
        {
            if (_quest.Type == Quest.eType.limited)
            {
                // The countdown is the number of seconds from the server's current time to the
                // quest's EndDate.
                this.lblLimitedTime.SetText(((float)(((QuestLimitedTime)_quest).EndDate - ServerCommunication.Instance.GetServerTime()).TotalSeconds).GetFormattedTime3(false));

				//animation
				if (lblAnim != null)
				{
					if (animStartT == 0)
					{
						// Gives each panel its own random phase between 0 and 99. A roll of 0
						// leaves the check true, so it rolls again on the next frame.
						animStartT = Random.Range(0, 100);
					}
					//object going from (-220,-35) to (70,-35)
					float anim_y = (Mathf.Sin((Time.time + animStartT) / 2) + 1) / 2;
					// anim_y moves smoothly between 0 and 1 with a period of 4π seconds, and the
					// label's x follows it linearly from -220 to 70.
					lblAnim.transform.localPosition = Vector3.Lerp(new Vector3(-220f, -35f, -0.01f), new Vector3(70f, -35f, -0.01f), anim_y);
					Color lblColor = lblAnim.color;
					// PingPong turns anim_y * 2 into a 0→1→0 ramp, e.g. anim_y 0.25, 0.5 and 1
					// give 0.5, 1 and 0. That ramp drives the alpha between 0 and 0.5, peaking
					// mid-sweep and clear at both ends.
					lblColor.a = Util.Lerp(0f, 0.5f, Mathf.PingPong(anim_y * 2, 1f));
					lblAnim.color = lblColor;
				}
            }
        }
    }

	private float animStartT = 0;
    public float GetHeight()
    {
        if (_quest != null && _quest.Type == Quest.eType.limited)
        {
            // Before any Refresh, _quest is null and the height is 100.
            return 250f;
        }
        return 100f;
    }

    private IEnumerator OnClaim()
    {
        if (_quest != null)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            // The claim button is hidden before Claim runs, so repeated taps during the claim find
            // no button; the next Refresh shows it again.
            btnClaim.gameObject.SetActive(false);

            yield return _quest.Claim();
        }
    }

    private IEnumerator OnGoThere()
    {
        if (_quest != null)
        {
            // The static isGoThereInProgress flag covers the whole sequence: the highlight and
            // quest screens close first, then the quest's own OnGoThere runs, and the flag clears
            // only after it finishes.
            Quest.isGoThereInProgress = true;

            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
            yield return GUI_2D.Instance.CloseIE<GUI_Quests>();
            yield return _quest.OnGoThere();

            Quest.isGoThereInProgress = false;
        }
    }
}
