// Stand-in for the Yodo1 U3D SDK helper Yodo1U3dUtils (not this project's code): only what the game calls.

/// <summary>Publishing channel of the build; the stand-in always reports "Yodo1".</summary>
public static class Yodo1U3dUtils
{
    public static string GetPublishChannelCode()
    {
        return "Yodo1";
    }
}
