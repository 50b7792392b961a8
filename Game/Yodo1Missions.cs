/// <summary>
/// The publisher's missions: the kinds of action they count.
/// </summary>
public class Yodo1Missions
{
    public enum MissionCountType
    {
        gachas,
        costumes,
    }
}
