// Stand-in for the native social-share plugin behind LCSocialShareCamera: there is no share sheet, so nothing is shared.
public static class LCSocialShareUtil
{
    public static void CreateCaptureFromFile(string path)
    {
    }
}
