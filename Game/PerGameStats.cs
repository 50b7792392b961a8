using UnityEngine;

/// <summary>
/// Class used to keep track of various stats during the game
/// eg. number of coins collected, checkpoints cleared, etc.
/// </summary>
public class PerGameStats {
	//Reset the state when the game is replayed
	public bool missionCompleted = false;
	public bool purchaseSuccessful = false;
	private int m_coinsCollected = 0;
	public int checkpointsCleared = 0;

	/// <summary>
	/// Resets the state.
	/// </summary>
	public void Reset(){
		missionCompleted = purchaseSuccessful = false;
		// Going through the property means a reset also logs the coin change.
		coinsCollected = checkpointsCleared = 0;
	}

	public int coinsCollected{
		get{ 
			return m_coinsCollected;
		}
		set{ 
			// Every assignment is logged, even when the value is unchanged.
			Debug.LogFormat("coins collected {0} -> {1}", m_coinsCollected, value);
			m_coinsCollected = value;
		}
	}
}
