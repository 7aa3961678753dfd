using System.IO;
using MessagePack;
using Newtonsoft.Json;

namespace Common.MirDatabase
{
    /// <summary>
    /// An item's awakening: the stat it raises and how many levels it has gained. A new instance
    /// is not awakened (None, level 0).
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Awake
    {
        [Key(0)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public AwakeType Type { get; set; }

        [Key(1)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte Level { get; set; }

        public Awake() { }

        /// <summary>
        /// Reads the two bytes Save writes: the type, then the level.
        /// </summary>
        public Awake(BinaryReader reader)
        {
            Type = (AwakeType)reader.ReadByte();
            Level = reader.ReadByte();
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write((byte) Type);
            writer.Write(Level);
        }
    }
}
