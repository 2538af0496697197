/*
 * A FAQ tab that, once shown, opens the support plugin's FAQ view with a config that sets
 * "enableContactUs" to "never".
 */
using UnityEngine;
using System.Collections;

public class GUI_Settings_FAQPage :GUI_TabPage
{
	
	[Header("General")]

	public Transform btn_email;

	public override IEnumerator Show(params object[] values)
	{
        yield return base.Show(values);

        var config = new System.Collections.Generic.Dictionary<string, object>() 
		{ 
		 { "enableContactUs", "never" }, 
		};

		PluginManager.Support.showFAQs(config);
	} 

    void OnSupport() { }

    string MyEscapeURL(string url)
    {
        // Replaces each "+" in the escaped string with "%20".
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

}
