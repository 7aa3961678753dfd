using System;
using System.IO;
using MessagePack;
using Newtonsoft.Json;

namespace Common.MirDatabase
{
    /// <summary>
    /// When an owned item expires. In binary form it is the date alone, as an Int64 from ToBinary.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ExpireInfo
    {
        [Key(0)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime ExpiryDate { get; set; }

        public ExpireInfo() { }

        /// <summary>
        /// version and customVersion are unused, so the layout never varies.
        /// </summary>
        public ExpireInfo(BinaryReader reader, int version = int.MaxValue, int customVersion = int.MaxValue)
        {
            ExpiryDate = DateTime.FromBinary(reader.ReadInt64());
        }

        public void Save(BinaryWriter writer)
        {
            // ToBinary keeps the DateTimeKind, so a UTC or local date reads back as such.
            writer.Write(ExpiryDate.ToBinary());
        }
    }
}
