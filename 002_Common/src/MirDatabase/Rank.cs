/*
 * Holds a guild rank, with its position, name and permission flags, and a character's entry in a
 * rank list, both serialized to JSON with MessagePack keys.
 */
using System;
using Common.Structs;
using MessagePack;
using Newtonsoft.Json;

namespace Common.MirDatabase
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Rank
    {
        [Key(0)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public short Position { get; set; }

        [Key(1)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [Key(2)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RankOptions PermissionsFlag { get; set; }
    }

    /// <summary>
    /// Uses public fields with a plain JsonProperty, so Name is written even when null.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CharacterRankData
    {
        [Key(0)] [JsonProperty] public Guid CharacterId;

        [Key(1)] [JsonProperty] public string Name;

        [Key(2)] [JsonProperty] public MirClass Class;

        [Key(3)] [JsonProperty] public int Level;

        [Key(4)] [JsonProperty] public bool Online;
    }
}
