using System.Collections.Generic;

/// <summary>
/// Every physics body of a whole character.
/// </summary>
public static class AllBodies
{
    /// <summary>
    /// The bodies of the biped's legs, body and head; none for a null biped.
    /// </summary>
    public static IEnumerable<CharacterRigidbody> ForBiPed(BiPed biPed)
    {
        if (biPed == null)
        {
            yield break;
        }
        foreach (CharacterSlice slice in new CharacterSlice[] { biPed, biPed.desiredBodySlice, biPed.desiredHeadSlice })
        {
            if (slice != null)
            {
                foreach (CharacterRigidbody body in slice.bodies)
                {
                    yield return body;
                }
            }
        }
    }
}
