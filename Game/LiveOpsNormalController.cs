/// <summary>
/// Controller of the normal (active) event: keeps the event data that LiveOpsManager reads.
/// </summary>
public class LiveOpsNormalController : LiveOpsDelegateControllerBase
{
    public static LiveOpsNormalController Create()
    {
        LiveOpsNormalController controller = new LiveOpsNormalController();
        controller.Init();
        return controller;
    }
}
