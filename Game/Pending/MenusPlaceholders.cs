// Build placeholders, not game code: stand in for classes that other branches bring into the build
// (activity, J27: Yodo1AdManager), so that WorldSelectMenu.cs and HolidayMenu.cs compile.
// Only the members those files call. Delete each when the real class is added.
// Stands in for 001_LiveOps/src/Yodo1AdManager.cs (activity, J27) until it joins the build.
public class Yodo1AdManager : UnityEngine.MonoBehaviour
{
    public static Yodo1AdManager instance;

    void Awake()
    {
        instance = this;
    }

    public void showGachaAdButtonMenu()
    {
    }

    public void refreshGachaAdButtonMenu()
    {
    }
}
