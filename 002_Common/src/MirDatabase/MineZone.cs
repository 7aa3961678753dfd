/*
 * Describes a mining area by Id, a Mine byte, a MirPoint location and a size, serialized to JSON
 * with MessagePack keys 0 to 3.
 */
using System;
using Common.Structs;
using MessagePack;
using Newtonsoft.Json;

namespace Common.MirDatabase
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MineZone
    {
        [Key(0)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Guid Id { get; set; }

        [Key(1)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte Mine { get; set; }

        [Key(2)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public MirPoint Location { get; set; }

        [Key(3)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ushort Size { get; set; }

        public override string ToString()
        {
            // Relies on MirPoint's own ToString for the location part.
            return $"Mine: {Location} - {Mine}";
        }
    }
}
