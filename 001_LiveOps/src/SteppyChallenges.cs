/// <summary>
/// Challenges: a run on a chosen world against other players. currentChallengeInfo is the challenge
/// being prepared or played; its world is null when there is none.
/// </summary>
public static class SteppyChallenges
{
	public class ChallengeInfo
	{
		public World world;
		public bool hasPerformedInChallenge;

		public bool IsValidChallenge
		{
			get { return world != null; }
		}
	}

	public static ChallengeInfo currentChallengeInfo = new ChallengeInfo();

	// Quick matches are offered on every platform of this build.
	public static bool IsSupported
	{
		get { return true; }
	}

	/// <summary>
	/// A new challenge on the given world, shown on the challenge prepare screen.
	/// </summary>
	public static void StartQuickMatch(World world)
	{
		currentChallengeInfo = new ChallengeInfo { world = world };
		Game.Instance.IsInChallengePrepare = true;
	}
}
