// Stand-in for Everyplay (gameplay recording): recording is not supported here.
public static class Everyplay
{
    public static bool IsRecordingSupported()
    {
        return false;
    }
}
