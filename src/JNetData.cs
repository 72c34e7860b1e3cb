using System;

namespace Zensator
{
    /// <summary>
    /// Base of the data sent to and from the game server.
    /// </summary>
    [Serializable]
    public class JNetData
    {
    }
}
