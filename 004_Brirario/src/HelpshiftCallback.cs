// Stand-in for the support-chat service's unread-reply counter: there are never any replies.
public static class HelpshiftCallback
{
    public static int UnReadMessageCount = 0;
}
