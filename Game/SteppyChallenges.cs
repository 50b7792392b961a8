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

		// The opponents raced, each from its starting distance.
		public struct Opponent
		{
			public int startingDistance;
		}

		public Opponent[] opponents;
	}

	public static ChallengeInfo currentChallengeInfo = new ChallengeInfo();

	// The race track's opponents, each on its own ground.
	public static int DesiredOpponentCount = 2;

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
