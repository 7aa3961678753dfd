namespace Common.MirNetwork
{
    /// <summary>
    /// A network message. Index tells the message types apart.
    /// </summary>
    public interface IPacket
    {
        short Index { get; }
    }
}
