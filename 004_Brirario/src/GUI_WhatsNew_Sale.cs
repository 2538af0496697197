/*
 * Shows a sale's discount, for example 20 as "20%", and its start and end as short dates joined by
 * "-".
 */
using System;
using UnityEngine;

public class GUI_WhatsNew_Sale : MonoBehaviour
{
    public TextMesh lbl_discount;
    public TextMesh lbl_date;

    public void Init(int param, DateTime start, DateTime end)
    {
        lbl_discount.SetText(param + "%");
        lbl_date.SetText(start.ToShortDateString() + "-" + end.ToShortDateString());
    }
}
