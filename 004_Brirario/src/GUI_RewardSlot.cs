/*
 * Holds an item slot and a count label for other code to fill.
 */
using UnityEngine;
public class GUI_RewardSlot : MonoBehaviour
{
	public GUI_ItemDisplaySlot itemSlot;
	public TextMesh lbl_count;
}
