/*
 * Switches a sale badge between percentage and multiplier views by the parameter's sign.
 */
using UnityEngine;

public class GUI_WhatsNew_SaleType : MonoBehaviour
{
    public GameObject go_percentage;
    public GameObject go_multiplier;

    public TextMesh lbl_discount;

    public void Init( int param )
    {
        // Zero or below picks the multiplier; 25 shows percentage text "25".
        go_multiplier.SetActive( param <= 0 );
        go_percentage.SetActive( param > 0 );

        if( param > 0 )
        {
            lbl_discount.SetText( param.ToString(), eFont.Font1, true, true );
        }
    }
}
