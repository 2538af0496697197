// Stand-in for the support-chat service (PluginManager.Support): shows nothing, keeps nothing.
using System.Collections.Generic;

/// <summary>
/// Stand-in for the support-chat service behind PluginManager.Support: there is no support desk,
/// so it shows nothing and keeps nothing.
/// </summary>
public class SupportManager
{
    public void leaveBreadCrumb(string breadCrumb)
    {
    }

    public void updateMetaData(Dictionary<string, object> metaData)
    {
    }

    public void showFAQs(Dictionary<string, object> config)
    {
    }

    public void showConversation(Dictionary<string, object> config)
    {
    }
}
