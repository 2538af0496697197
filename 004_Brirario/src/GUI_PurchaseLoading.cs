/*
 * Purchase loading panel whose Show activates the object after a null check and leaves the rest to
 * GUI_Base.Show.
 */
using System.Collections;
using UnityEngine;

public class GUI_PurchaseLoading : GUI_Base
{
    public TextMesh lbl_title;

    //init
    public override IEnumerator Show(params System.Object[] values)
    {
        if (gameObject != null)
        {
            gameObject.SetActive(true);
        }

        yield return base.Show(values);
    }
}
