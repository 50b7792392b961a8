/// <summary>
/// The truck that brings a free gift's coins. A gift from elsewhere (a holiday gift) sets the amount
/// of the next delivery.
/// </summary>
[System.Serializable]
public class DeliveryTruck
{
	// Coins of the next delivery instead of the free gift's own; 0 for none.
	public int overrideCoinAmount;

	public int TakeCoinAmount(int coins)
	{
		if (overrideCoinAmount > 0)
		{
			coins = overrideCoinAmount;
			overrideCoinAmount = 0;
		}
		return coins;
	}
}
