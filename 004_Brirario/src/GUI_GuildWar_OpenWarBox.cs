/*
 * Shows the mystery box a player won in a guild war, lists its contents, and claims it by reading
 * the server message. Show stores the message, takes the box from its reward, fills the item slots
 * and subscribes to MessageSystem's read events. Claiming shows a validating overlay and reads the
 * message. Whether the read succeeds or fails, the handler closes the overlay, the highlight and
 * this panel. OnDestroy removes the subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_GuildWar_OpenWarBox : GUI_Base
{
    [Header("General")]
    public GameObject go_anim;
    public Transform btn_claim;

    public TextMesh lbl_contains;
    public ZZSprite zzBox;

    public GUI_ItemDisplaySlot[] slots;

    // data
    private DMysteryBox mysteryBox;
    private ServerMessage_GuildWarEnded serverMessage = null;

    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
        OnCloseAction = OnClaim;

        // values[0] must be the ServerMessage_GuildWarEnded that GUI_GuildWar_Finished passes on.
        serverMessage = (ServerMessage_GuildWarEnded)values[0];

        mysteryBox = serverMessage.Reward.GetItem(eItemID.mysteryBox).Key as DMysteryBox;
        InitItems();

        // Each handler is removed before it is added, so showing the panel again still leaves
        // exactly one subscription per event.
        MessageSystem.Instance.OnReadMessageSuccess -= OnReadMessageSuccess;
        MessageSystem.Instance.OnReadMessageSuccess += OnReadMessageSuccess;
        MessageSystem.Instance.OnReadMessageFailed -= OnReadMessageFailed;
        MessageSystem.Instance.OnReadMessageFailed += OnReadMessageFailed;

        yield return base.Show(values);
    }

    protected override void Update()
    {
        base.Update();

        // The claim button only triggers OnCloseAction, which Show sets to OnClaim.
        if (GUI_2D.Instance.tappedObject != null && inputEnabled && GUI_2D.Instance.tappedObject == btn_claim)
            GUI_2D.Instance.StartCoroutine(OnCloseAction());
    }

    protected override void OnDestroy()
    {
        MessageSystem.Instance.OnReadMessageSuccess -= OnReadMessageSuccess;
        MessageSystem.Instance.OnReadMessageFailed -= OnReadMessageFailed;
        base.OnDestroy();
    }

    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(go_anim);
    }

    public override IEnumerator PlayShowAnim()
    {
        yield return GUIAnimation.PlayShowAnim_TOP(go_anim);
    }

    public override IEnumerator PlayHideAnim()
    {
        yield return GUIAnimation.PlayHideAnim_TOP(go_anim);
    }

    private void InitItems()
    {
        lbl_contains.SetText(string.Format("Contains {0} of ...", mysteryBox.RewardAmount), eFont.Font1, true, true);
        zzBox.Set(ItemDatasClient.GetSpriteData(mysteryBox, true));

        // slotCounter counts every non-null item, including those that find no free slot. With 5
        // items and 4 slots it ends at 5, so the final loop hides nothing.
        int slotCounter = 0;
        if (mysteryBox != null)
        {
            foreach (DMysteryItem item in mysteryBox.Items)
            {
                if (item != null)
                {
                    if (slots.Length > slotCounter)
                    {
                        slots[slotCounter].gameObject.SetActive(true);
                        slots[slotCounter].SetItem(item.Item, item.Amount, false, true, false, true);
                    }
                    slotCounter++;
                }
            }
        }
        for (int i = slotCounter; i < slots.Length; ++i)
            slots[i].gameObject.SetActive(false);
    }

    /// <summary>
    /// When a message is present the panel stays open here; it is closed later by the read success
    /// or failure handler.
    /// </summary>
    private IEnumerator OnClaim()
    {
        if (inputEnabled)
        {
            if (serverMessage != null)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
                // Reading with true is the claiming path, unlike the read with false that
                // GUI_GuildWar_Finished makes when there is no box.
                yield return serverMessage.Read(true);
            }
            else
            {
                yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
                yield return GUI_2D.Instance.CloseIE<GUI_GuildWar_OpenWarBox>();
            }
        }
    }

    /// <summary>
    /// MessageSystem calls this through the event subscription; the closing is done in a coroutine
    /// on GUI_2D.
    /// </summary>
    private void OnReadMessageSuccess()
    {
        GUI_2D.Instance.StartCoroutine(OnReadMessageSuccess_IE());
    }

    private IEnumerator OnReadMessageSuccess_IE()
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_2D.Instance.CloseIE<GUI_GuildWar_OpenWarBox>();
    }

    private void OnReadMessageFailed(int errorCode)
    {
        GUI_2D.Instance.StartCoroutine(OnReadMessageFailed_IE(errorCode));
    }

    /// <summary>
    /// The error code is not used; a failed read closes the same panels as a successful one.
    /// </summary>
    private IEnumerator OnReadMessageFailed_IE(int errorCode)
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_2D.Instance.CloseIE<GUI_GuildWar_OpenWarBox>();
    }
}
