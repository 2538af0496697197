/*
 * Shows the loading screen with a random hint. The background is stretched to five units beyond
 * the screen size, and the optional first argument picks the hint type, which defaults to general.
 */
using UnityEngine;
using System.Collections;

public class GUI_Loading : GUI_Base
{
	public TextMesh lbl_hint;

	public Transform bgr;

	public override IEnumerator Show(params object[] values)
	{
		bgr.localScale = new Vector3(CGame.GetScreenWidth(false) + 5, CGame.GetScreenHeight() + 5, 1);
		HintDatas.Hint.eType type = HintDatas.Hint.eType.genreal;
		if (values.Length > 0)
			type = (HintDatas.Hint.eType)values[0];
		lbl_hint.SetText(HintDatas.GetRandomHint(type));


		GUI_2D.Instance.MoveTopBarToBack();
		yield return base.Show();
	}
}
