// Build placeholder, not game code: stands in for 001_LiveOps/src/CharacterLauncherMachine.cs until
// that file joins the build (prize machine, J22), so that HolidayMenu.cs compiles. Only the member
// HolidayMenu.cs calls; the launch is logged. Delete this file when the real file is added.
using UnityEngine;

public class CharacterLauncherMachine : MonoBehaviour
{
    public void LaunchWithoutSpin()
    {
        Debug.Log("Prize machine: launch without spin");
    }
}
