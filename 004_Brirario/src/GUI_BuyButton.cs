/*
 * Draws a price button in one of three variants: coin, gold, or token (any other item). Refresh
 * stores the price and shows the matching variant. It writes the price labels and marks each cost
 * the player cannot afford, checking the guild inventory instead of the player's when isGuildItem
 * is set. If no price was written, the coin variant, or else the gold variant, is labelled free.
 * PlayBuyFx briefly places GUI_2D's shared coin or gold effect at the button, and SetEnabled
 * toggles the disabled overlay.
 */
using UnityEngine;
using System.Collections;

public class GUI_BuyButton : MonoBehaviour
{
    public Transform btn;
    public TextMesh lbl_title;

    public GameObject go_Coin;

    public GameObject go_Gold;

    public GameObject go_Token;

    // A floating price of normal item
    public TextMesh lbl_price;

    // A gold price of special item
    public TextMesh lbl_price_gold;

    // A guild token price of normal item
    public TextMesh lbl_token_price;

    public ZZSprite zzSpriteToken;

    //disabled GameObject in Coin item
    public GameObject go_price_notenough;

    //disabled GameObject in Gold item
    public GameObject go_gold_notenough;

    //disabled GameObject in Token item
    public GameObject go_token_notenough;

    public GameObject go_disabled;

    /// <summary>
    /// The last non-null price; PlayBuyFx reads it to choose which effect to play.
    /// </summary>
    DReward requirement;
    /// <summary>
    /// Prevents overlapping runs of the buy effect.
    /// </summary>
    bool isPlayingBuyFx;

    public void Refresh(string title, DReward req, bool isGuildItem = false)
    {
        if (req == null)
        {
            // A null price leaves the button showing whatever it displayed before.
            return;
        }

        requirement = req;

        if (lbl_title != null && title != null)
        {
            lbl_title.SetText(title, eFont.Font1, true, true);
        }

        bool showPrice = false;

        int goldCost = requirement.GetItemAmount(eItemID.gold);
        int coinCost = requirement.GetItemAmount(eItemID.coin);

        // Gold takes precedence: a price of 10 gold plus 5 coin shows only the gold variant. The
        // token variant shows when neither gold nor coin is positive.
        bool goldRewardButton = goldCost > 0;
        bool coinRewardButton = goldCost <= 0 && coinCost > 0;

        if (go_Gold != null)
        {
            go_Gold.SetActive(goldRewardButton);
        }

        if (go_Coin != null)
        {
            go_Coin.SetActive(coinRewardButton);
        }

        if (go_Token != null)
        {
            go_Token.SetActive(!goldRewardButton && !coinRewardButton);
        }

        // The coin label is written whenever the coin cost is positive, even when the gold variant
        // is the one shown.
        if (lbl_price != null && coinCost > 0)
        {
            showPrice = true;

            int price = requirement.GetItemAmount(eItemID.coin);
            lbl_price.SetText((price == 0 ? Localization.Localize("LBL_free") : Util.FormatCash(price)), eFont.Font1, true, true);

            // Guild items are checked against the guild's inventory instead of the player's.
            if (isGuildItem)
            {
                if (User.Me.guildData.Inventory.Get(eItemID.coin) < coinCost)
                {
                    if (go_price_notenough != null)
                    {
                        go_price_notenough.SetActive(true);
                    }

                    lbl_price.color = GUI_2D.colError;
                }
                else
                {
                    if (go_price_notenough != null)
                    {
                        go_price_notenough.SetActive(false);
                    }

                    lbl_price.color = new Color(0.9f, 0.91f, 0.9f);//white
                }
            }
            else
            {
                if (User.Me.Inventory.Get(eItemID.coin) < coinCost)
                {
                    if (go_price_notenough != null)
                    {
                        go_price_notenough.SetActive(true);
                    }

                    lbl_price.color = GUI_2D.colError;
                }
                else
                {
                    if (go_price_notenough != null)
                    {
                        go_price_notenough.SetActive(false);
                    }

                    lbl_price.color = new Color(0.9f, 0.91f, 0.9f);//white
                }
            }
        }

        if (lbl_price_gold != null && goldCost > 0)
        {
            showPrice = true;

            int price = goldCost;
            lbl_price_gold.SetText((price == 0 ? Localization.Localize("LBL_free") : Util.FormatCash(price)), eFont.Font1, true, true);

            if (isGuildItem)
            {
                if (User.Me.guildData.Inventory.Get(eItemID.gold) < goldCost)
                {
                    if (go_gold_notenough != null)
                    {
                        go_gold_notenough.SetActive(true);
                    }

                    lbl_price_gold.color = GUI_2D.colError;
                }
                else
                {
                    if (go_gold_notenough != null)
                    {
                        go_gold_notenough.SetActive(false);
                    }

                    lbl_price_gold.color = new Color(0.92f, 0.92f, 0.7f);//white
                }
            }
            else
            {
                if (User.Me.Inventory.Get(eItemID.gold) < goldCost)
                {
                    if (go_gold_notenough != null)
                    {
                        go_gold_notenough.SetActive(true);
                    }

                    lbl_price_gold.color = GUI_2D.colError;
                }
                else
                {
                    if (go_gold_notenough != null)
                    {
                        go_gold_notenough.SetActive(false);
                    }

                    lbl_price_gold.color = new Color(0.92f, 0.92f, 0.7f);//white
                }
            }
        }

        // Every entry with a positive amount that is neither none nor gold qualifies, including
        // coin. Each qualifying entry overwrites the token icon and label, so with several entries
        // the last one enumerated wins.
        if (zzSpriteToken != null)
        {
            foreach (var kvp in requirement.Items)
            {
                if (kvp.Value > 0 && kvp.Key.ItemID != eItemID.none && kvp.Key.ItemID != eItemID.gold)
                {
                    showPrice = true;

                    DItem item = kvp.Key;
                    zzSpriteToken.Set(ItemDatasClient.GetRewardIcon(item));

                    if (isGuildItem)
                    {
                        if (User.Me.guildData.Inventory.Get(item.ItemID) < kvp.Value)
                        {
                            if (go_token_notenough != null)
                            {
                                go_token_notenough.SetActive(true);
                            }

                            //update price color when not enough
                            int price = kvp.Value;
                            lbl_token_price.SetText(Util.Colorize(price == 0 ? Localization.Localize("LBL_free") : Util.FormatCash(price)), eFont.Font1, true, true);
                        }
                        else
                        {
                            if (go_token_notenough != null)
                            {
                                go_token_notenough.SetActive(false);
                            }

                            //update price color when enough
                            int price = kvp.Value;
                            lbl_token_price.SetText(price == 0 ? Localization.Localize("LBL_free") : Util.FormatCash(price), eFont.Font1, true, true);
                        }
                    }
                    else
                    {
                        // Outside guild items, the token amount comes from User.Me.GetItemAmount
                        // rather than from the player's inventory.
                        if (User.Me.GetItemAmount(item) < kvp.Value)
                        {
                            if (go_token_notenough != null)
                            {
                                go_token_notenough.SetActive(true);
                            }

                            //update price color when not enough
                            int price = kvp.Value;
                            lbl_token_price.SetText(Util.Colorize(price == 0 ? Localization.Localize("LBL_free") : Util.FormatCash(price)), eFont.Font1, true, true);
                        }
                        else
                        {
                            if (go_token_notenough != null)
                            {
                                go_token_notenough.SetActive(false);
                            }

                            //update price color when enough
                            int price = kvp.Value;
                            lbl_token_price.SetText(price == 0 ? Localization.Localize("LBL_free") : Util.FormatCash(price), eFont.Font1, true, true);
                        }
                    }
                }
            }
        }
        else if (go_Token != null)
        {
            // Without a token sprite, the token variant is always hidden.
            go_Token.SetActive(false);
        }

        // showPrice stays false only when no coin or gold label was written and no token entry
        // qualified. In that case the coin variant is preferred when it exists, otherwise the gold
        // variant, and the shown variant is labelled free.
        if (!showPrice)
        {
            if (go_Coin != null)
            {
                if (go_Gold != null)
                {
                    go_Gold.SetActive(false);
                }

                if (go_Token != null)
                {
                    go_Token.SetActive(false);
                }

                if (go_Coin != null)
                {
                    go_Coin.SetActive(true);
                }

                lbl_price.SetText(Localization.Localize("LBL_free"), eFont.Font1, true, true);
            }
            else if (go_Gold != null)
            {
                if (go_Gold != null)
                {
                    go_Gold.SetActive(true);
                }

                if (go_Token != null)
                {
                    go_Token.SetActive(false);
                }

                if (go_Coin != null)
                {
                    go_Coin.SetActive(false);
                }

                if (lbl_price_gold != null)
                {
                    lbl_price_gold.SetText(Localization.Localize("LBL_free"), eFont.Font1, true, true);
                }
            }
        }
    }

    public IEnumerator PlayBuyFx()
    {
        // A call made while the effect is already playing returns at once, so the caller does not
        // wait for the effect.
        if (isPlayingBuyFx)
        {
            yield break;
        }

        isPlayingBuyFx = true;

        if (requirement != null)
        {
            // Coin is checked before gold, so a price with both plays only the coin effect. Each
            // effect is placed 0.5 in front of the button on z and shown for 0.5 seconds. A price
            // with neither plays no effect and only resets the flag.
            if (requirement.GetItemAmount(eItemID.coin) > 0)
            {
                GUI_2D.Instance.goBuyFxCoin.transform.position = this.gameObject.transform.position + new Vector3(0, 0, -0.5f);
                GUI_2D.Instance.goBuyFxCoin.SetActive(true);

                yield return new WaitForSeconds(0.5f);
                GUI_2D.Instance.goBuyFxCoin.SetActive(false);
            }
            else if (requirement.GetItemAmount(eItemID.gold) > 0)
            {
                GUI_2D.Instance.goBuyFxGold.transform.position = this.gameObject.transform.position + new Vector3(0, 0, -0.5f);
                GUI_2D.Instance.goBuyFxGold.SetActive(true);
                yield return new WaitForSeconds(0.5f);
                GUI_2D.Instance.goBuyFxGold.SetActive(false);
            }
        }

        isPlayingBuyFx = false;
    }

    public void SetEnabled(bool enabled)
    {
        if (go_disabled != null)
        {
            // The overlay is active exactly when the button is disabled.
            go_disabled.SetActive(!enabled);
        }
    }
}
