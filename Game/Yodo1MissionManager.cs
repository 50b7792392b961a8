/// <summary>
/// The publisher's mission list (Yodo1 missions): finished missions leave a prize for the player to
/// collect from the mission button, counted in the saved item "Yodo1MissionPrizes".
/// </summary>
public class Yodo1MissionManager : Yodo1Singleton<Yodo1MissionManager>
{
	public bool isGetPrize()
	{
		return Inventory.Instance.GetItem("Yodo1MissionPrizes").Value > 0;
	}

	// Counts toward the missions of a kind (launches, costumes equipped).
	public void MissionCountAdd(Yodo1Missions.MissionCountType type)
	{
		Inventory.Instance.GetItem("Yodo1MissionCount_" + type).Value++;
	}
}
