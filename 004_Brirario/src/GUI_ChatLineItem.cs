/*
 * A chat row announcing a guild item purchase, built from the payload "itemID,amount[,cost]",
 * where cost is optional and defaults to 0. With fewer than two fields, or any field that fails to
 * parse, the row hides itself and reports a Height of 0.
 */
using UnityEngine;

public class GUI_ChatLineItem : GUI_ChatLine
{
	public TextMesh lbl_amount;

	public GUI_ItemDisplaySlot  itemSlot;

	public override void Init(ChatMessage message, bool showGuildTag = false)
	{
		string[] vals = message.message.Split(',');
		
		bool success = true;
		int itemID   = -1;
		int amount   =  0;
		int cost     =  0;

		if (vals.Length > 1)
		{
			success &= int.TryParse(vals[0], out itemID);
			success &= int.TryParse(vals[1], out amount);
			if(vals.Length > 2)
				success &= int.TryParse(vals[2], out cost);
		}
		else
		{
			success = false;
		}
		
		if (success)
		{
			lbl_message.SetText(string.Format("{0} has purchased a guild item.", message.userName), eFont.Font1);
			
			Height = 67.5f;

			itemSlot.SetItem(new DItem((eItemID)itemID, cost), amount, false, false, false, true);

			lbl_amount.SetText("x" +  Util.FormatCash(amount), eFont.Font1);
		}
		else
		{
			Height = 0;
			gameObject.SetActive(false);
		}
	}
}
