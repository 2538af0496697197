/*
 * Opens the support conversation and attaches the user ID, app and client versions, platform and
 * balance IDs, and the last ad provider. This happens once when the page finishes showing, and
 * again on each tap of the email button while input is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Settings_SupportPage : GUI_TabPage
{
    [Header("General")]
    public Transform btn_email;

    public override IEnumerator Show(params object[] values)
    {
        yield return base.Show(values);
        
        OnSupport();
    }
    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null
            && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_email)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnSupport();
            }
        }
    }

    private void OnSupport()
    {
        // The last ad provider comes from PlayerPrefs. It falls back to "None" when nothing was
        // stored, so the key is always present in the metadata.
        var data = new Dictionary<string, object> 
        {
            {"UserID",   User.ID                  },
            {"App Version",   Application.version                  },
            {"Client Version",   ServerCommunication.CLIENT_VERSION                  },
            {"Platform ID",   ServerCommunication.PLATFORM_ID                  },
            {"Balance Version",   ServerCommunication.BALANCE_VERSION_ID                  },
            {"Last Ad Provider",   PlayerPrefs.GetString("LastAdProvider", "None")                  }
        };

        // The same dictionary is passed first as stored metadata and then to the conversation
        // view.
        PluginManager.Support.updateMetaData(data);

        PluginManager.Support.showConversation(data);
    }

    string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
