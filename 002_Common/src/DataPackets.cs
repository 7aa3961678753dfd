/*
 * Holds mining-spot and server-list data, plus a MessagePack packet base whose Index is zero
 * unless a subclass overrides it.
 */
using MessagePack;
using System;
using Common.MirNetwork;

namespace Common
{
    public class MineSpot
    {
        public byte StonesLeft;
        public float LastRegenTick;
        public MineSet Mine;
    }

    public class ServerListItem
    {
        public int Index;
        public string Name;
        public string Hostname;
        public int Port;
        public bool Mature;
    }


    /// <summary>
    /// True makes MessagePack key each public member by its name.
    /// </summary>
    [MessagePackObject(true)]
    public class Packet : IPacket
    {
        public virtual short Index => 0;
    }
}
