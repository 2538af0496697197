/*
 * A sell popup for one item, opened with the item as the first argument. A slider limited to
 * between 1 and the owned amount chooses how many to sell. Tapping the amount button opens the
 * touch-screen keyboard as another way to set the slider. Update handles taps and calls Refresh
 * every frame, and Refresh redraws the price label only when the slider value differs from the
 * cached amount. Selling shows a validating overlay and calls the inventory's SellItem with
 * success and failure callbacks. Success closes the overlay and the popup, while failure closes
 * only the overlay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Inventory_SellItemPopup : GUI_Base {
    
    public GameObject go_anim;
    public Transform btn_close;
    public Transform btn_enter_amount;
    public Transform btn_sell;
    public TextMesh lbl_sell_value;
    public GUI_ItemDisplaySlot reward_slot;
    public TextMesh lbl_item_amount;
    public GUI_Slider slider_ItemAmount;
    
    private DItem item;
    private TouchScreenKeyboard tskb;
    
    /// <summary>
    /// Cached slider value. Refresh compares it with the slider to decide whether the labels need
    /// redrawing.
    /// </summary>
    private int amount = 1;

    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D( SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01 );
        this.gameObject.SetActive( true );
        
        this.OnCloseAction = this.OnClose;
        
        // The first argument must be a DItem, or this cast throws.
        item = (DItem)values[ 0 ];
        
        amount = 1;
        
        slider_ItemAmount.SetMinValue( 1 );
        slider_ItemAmount.SetMaxValue( User.Me.GetItemAmount( item ) );
        slider_ItemAmount.SetPrefix( "x" );
        slider_ItemAmount.SetPostfix( string.Empty );
        // The slider starts at 1. Resetting amount to 0 afterwards makes the first Refresh see a
        // mismatch, so the price label and reward slot are drawn on open.
        slider_ItemAmount.SetValue( amount );
        
        amount = 0;
        
        this.Refresh();

        yield return base.Show();
        
        // The coroutine keeps running until the popup is hidden, so a caller that yields on Show
        // waits for the popup to close.
        while( isShown )
        {
            yield return 0;
        }
    }
    
    protected override void Update()
    {
        base.Update();
        
        if( GUI_2D.Instance.tappedObject != null && this.inputEnabled == true )
        {
            if( GUI_2D.Instance.tappedObject == this.btn_close)
            {
                GUI_2D.Instance.StartCoroutine(this.OnCloseAction());
            }
            else if( GUI_2D.Instance.tappedObject == this.btn_sell)
            {
                GUI_2D.Instance.StartCoroutine(this.OnSellItem());
            }
            else if( GUI_2D.Instance.tappedObject == this.btn_enter_amount)
            {
                GUI_2D.Instance.StartCoroutine(this.OnEnterAmount());
            }
        }

        this.Refresh();
    }
    
    private void Refresh() {
        if (slider_ItemAmount.GetValueInt() != amount) {
            amount = slider_ItemAmount.GetValueInt();
            
            // The price is the value of the first entry of the item's sell price times the amount.
            // For example, a unit value of 50 and an amount of 3 show "for 150" in cash format.
            lbl_sell_value.SetText( string.Format( "for {0}",  Util.FormatCash( item.GetSellPrice().GetFirstItem().Value * amount, false ) ), eFont.Font1, true, true );
            
            reward_slot.SetItem( item, 0, false, false, false, true );
            slider_ItemAmount.SetValue(amount);
        }
        
    }

    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(this.go_anim);
    }
    
    public override IEnumerator PlayShowAnim()
    {
        yield return GUIAnimation.PlayShowAnim_TOP(this.go_anim);
    }
    
    public override IEnumerator PlayHideAnim()
    {
        yield return GUIAnimation.PlayHideAnim_TOP(this.go_anim);
    }
    
    public IEnumerator OnClose()
    {
        if( inputEnabled )
        {
            inputEnabled = false;
            
            SoundManager.Instance.Play2D( SoundManager.eSoundClip2D.GUI_Button_Close_01 );
            
            yield return GUI_2D.Instance.CloseIE < GUI_MenuHighlight >();
            yield return GUI_2D.Instance.CloseIE < GUI_Inventory_SellItemPopup >();
        }
    }
    
    public IEnumerator OnSellItem()
    {
        // The requested amount is wrapped in a reward so the inventory can check that the user
        // still owns that many before the sale is sent.
        if( item.IsUserItem() )
        {
            DReward price = new DReward
            {
                Items = new Dictionary<DItem, int>
                {
                    { 
                        item, 
                        amount
                    }
                }
            };

            if( User.Me.Inventory.HasEnoughResources( price ) )
            {
                SoundManager.Instance.Play2D( SoundManager.eSoundClip2D.GUI_Button_Buy_01 );
                yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
                
                User.Me.Inventory.SellItem( item, amount, this.OnSellItemFailed, this.OnSellItemSuccess );
            }
        }
    }
    
    private IEnumerator OnSellItemSuccess(params object[] p)
    {
        yield return GUI_2D.Instance.CloseIE < GUI_Validating >();
        yield return GUI_2D.Instance.CloseIE < GUI_Inventory_SellItemPopup >();
    }
    
    /// <summary>
    /// The popup stays open after a failed sale so the user can retry or close it.
    /// </summary>
    private void OnSellItemFailed( string message )
    {
        GUI_2D.Instance.StartCoroutine( GUI_2D.Instance.CloseIE < GUI_Validating >() );
    }
    
    private IEnumerator OnEnterAmount()
    {
        // The touch fix is disabled and one frame passes before the keyboard opens. The fix is
        // turned back on only after the keyboard closes.
        InputFixHandler.DisableTouchFix();
        yield return 0;
        
        SoundManager.Instance.Play2D( SoundManager.eSoundClip2D.GUI_Button_01 );
        
        tskb = TouchScreenKeyboard.Open( string.Empty, TouchScreenKeyboardType.ASCIICapable );
        
        while( tskb.active )
        {
            yield return 0;
        }
        
        InputFixHandler.EnableTouchFix();
        
        if( !tskb.wasCanceled )
        {
            // Input is trimmed and parsed, and results below 1 are raised to 1, so "0" gives 1.
            // The new value reaches amount through Refresh on the next Update.
            int newAmount = Mathf.Max( 1, Util.Int_TryParse( tskb.text.Trim() ) );
            
            slider_ItemAmount.SetValue( newAmount );
        }
    }
}
