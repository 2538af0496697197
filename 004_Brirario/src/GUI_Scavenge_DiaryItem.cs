using UnityEngine;

public class GUI_Scavenge_DiaryItem : MonoBehaviour
{
	public GameObject goOdd;
	public GameObject goEven;
	public TextMesh lblTime;
	public TextMesh lblText;

	[System.NonSerializedAttribute]
	public float size;

	// Pass eventTime so timestamp of diary and finish time can be in simmilar format.
	public float SetText(int idx, int eventTime, ScavengeDatas.ExploreDiaryText diaryEntry)
	{
		// Entry time is relative, so eventTime is added before formatting.
		lblTime.SetText(Util.ToTimeString((diaryEntry.Time + eventTime), true));
		lblText.SetText(diaryEntry.GetText());

		int lineCount = lblText.GetLineCount();
		
		// Both stripe backgrounds are stretched vertically to the number of text lines.
		goOdd.transform.localScale = new Vector3(1, lineCount, 1);
		goEven.transform.localScale = new Vector3(1, lineCount, 1);

		// Alternating stripes: odd indices use goOdd, even ones goEven.
		goOdd.SetActive(idx % 2 == 1);
		goEven.SetActive(idx % 2 == 0);
		// Returned height is 32 units per line, e.g. 3 lines give 96.
		return lineCount * 32;
	}
}
