// Stand-in for the Yodo1 U3D SDK's screen recorder Yodo1U3dRecordVideo (not this project's code):
// no recorder on this machine, so showing it only logs.
public static class Yodo1U3dRecordVideo
{
    public static void ShowRecordVideo()
    {
        UnityEngine.Debug.Log("Yodo1U3dRecordVideo: ShowRecordVideo (no recorder here)");
    }
}
