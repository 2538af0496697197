using UnityEngine;
using System.Collections.Generic;
using Brirario.Game;

/// <summary>
/// Lays out one pack per owned mystery box in a 4-column grid, cloned from the pMystery template.
/// </summary>
public class GUI_InventoryMysteryBox : MonoBehaviour
{
    public GUI_InventoryMysteryBox_Pack pMystery;
    List<GUI_InventoryMysteryBox_Pack> mysteryPacks = new List<GUI_InventoryMysteryBox_Pack>();

    #region Init
    public void Init()
    {
        Refresh();
    }
    #endregion
    #region Refresh
    public void Refresh()
    {
        // Old clones are destroyed before rebuilding, so calling Refresh repeatedly does not stack
        // packs.
        foreach (GUI_InventoryMysteryBox_Pack g in mysteryPacks)
        {
            if (g != null)
            {
                Destroy(g.gameObject);
            }
        }

        mysteryPacks.Clear();

        var mysteryBoxes = User.GetMysteryBoxes();
        // The template itself stays hidden; only clones are shown.
        pMystery.gameObject.SetActive(false);

        // Grid origin and spacing in local units. For example, the 5th box gets column 0, row 1,
        // at (-315, -25).
        var sX = -315f;
        var sY = 125f;
        var offsetOnX = 210f;
        var offsetOnY = 150f;
        var xCount = 0;
        var yCount = 0;

        if (mysteryBoxes != null)
        {
            foreach (var mysteryBoxPair in mysteryBoxes)
            {
                // Boxes with a zero count are skipped, as are road-type boxes and unknown ids.
                if (mysteryBoxPair.Value > 0)
                {
                    var mysteryBox = MysteryBoxDatas.GetMysteryBoxData(mysteryBoxPair.Key.SpecialID);

                    if (mysteryBox != null && mysteryBox.Type != DMysteryBox.eType.road)
                    {
                        var hPack = (GUI_InventoryMysteryBox_Pack)Instantiate(pMystery);
                        hPack.gameObject.SetActive(true);
                        hPack.gameObject.transform.parent = pMystery.transform.parent;
                        hPack.transform.localPosition = new Vector3(sX + xCount * offsetOnX, sY - yCount * offsetOnY, -0.2f);
                        hPack.Refresh(mysteryBox);

                        mysteryPacks.Add(hPack);

                        xCount++;

                        if (xCount == 4)
                        {
                            xCount = 0;
                            yCount++;
                        }
                    }
                }
            }
        }
    }
    #endregion
    #region Update
    public void OnUpdate(bool inputEnabled)
    {
    }
    #endregion
}
