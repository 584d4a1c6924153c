namespace Sytavia.CSpaceEngine
{
    /// <summary>
    /// The host's connection to one client.
    /// </summary>
    public class TcpLink
    {
    }
}
