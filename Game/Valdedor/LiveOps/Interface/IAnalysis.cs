namespace Valdedor.LiveOps.Interface
{
    /// <summary>
    /// Reports a player action (clickEvent, buyEvent) on a product of an event.
    /// </summary>
    public interface IAnalysis
    {
        void CustomEvent(string action, string eventId, string iapId, string requestId);
    }
}
