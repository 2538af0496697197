/// <summary>
/// Replies waiting in the support conversation; the support stand-in has none.
/// </summary>
public static class HelpshiftCallback
{
    public static int UnReadMessageCount = 0;
}
