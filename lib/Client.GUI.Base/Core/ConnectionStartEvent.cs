using Microsoft.Practices.Prism.Events;

namespace Client.Core.Prism
{
    /// <summary>
    /// Published when the connection to the server has to be made again.
    /// </summary>
    public class ConnectionStartEvent : CompositePresentationEvent<object>
    {
    }
}
