/*
 * Shows the no-ads offer popup. Show subscribes OnPurchaseSuccess and sets the price label; a buy
 * tap opens the purchase-loading screen and then requests the noAds product; a close tap disables
 * input and closes the popup with its animation. OnDestroy removes the purchase subscription.
 */
using UnityEngine;
using System.Collections;
using DradeLix.Enums;

public class GUI_SpecialOffer_NoAds: GUI_Base
{
    public GameObject go_anim;
    public Transform btn_buy;
    public Transform btn_close;
    public TextMesh lbl_price;
    public TextMesh lbl_cash_bonus;

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		
		gameObject.SetActive (true);
        OnCloseAction = OnClose;
        // This handler stays subscribed until the object is destroyed.
        PluginManager.iap.OnPurchaseSuccess += OnPurchaseSuccess;
        inputEnabled = false;
        DIAP iapData = IAPDatas.GetIAPData(eIAP.noAds);
        IAPProduct prod = null;
        // The price label shows - unless a store product is available.
        lbl_price.SetText("-");

        if ( prod != null )
        {
            lbl_price.SetText(prod.formattedPrice);
        }
        
        yield return base.Show();
    }
    protected override void OnDestroy()
    {
        PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
        base.OnDestroy();
    }

    protected override void Update ()
	{
		base.Update ();

		if (GUI_2D.Instance.tappedObject != null && inputEnabled) 
		{
			if (GUI_2D.Instance.tappedObject == btn_buy) 
			{
				GUI_2D.Instance.StartCoroutine (OnBuy ());
			}
			if (GUI_2D.Instance.tappedObject == btn_close) 
			{
				GUI_2D.Instance.StartCoroutine (OnClose ());
			}
		}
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
        yield return GUIAnimation.PlayHideAnim_BOTTOM(go_anim);
    }

    /// <summary>
    /// The inputEnabled guard lets a buy start only while the popup accepts input.
    /// </summary>
    IEnumerator OnBuy()
    {
        if (inputEnabled)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
            yield return GUI_2D.Instance.ShowIE<GUI_PurchaseLoading>();
            PluginManager.iap.PurchaseProduct(eIAP.noAds);
        }
    }

    IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
            yield return GUI_2D.Instance.CloseIE(this);
        }
    }

    /// <summary>
    /// Reacts only to the noAds product; bundleID is not used here.
    /// </summary>
    private void OnPurchaseSuccess(eIAP iap, int bundleID)
    {
        if (iap == eIAP.noAds)
            GUI_2D.Instance.StartCoroutine(AddReward());
    }

    IEnumerator AddReward()
    {
        yield return new WaitForSeconds(2);
    }
}
