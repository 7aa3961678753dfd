/*
 * Pairs an item template with a reward count that defaults to 1; Item and Count are public fields,
 * still serialized since they carry JsonProperty.
 */
using System;
using MessagePack;
using Newtonsoft.Json;

namespace Common.MirDatabase
{
    [JsonObject(MemberSerialization.OptIn)]
    public class QuestItemReward
    {
        [Key(0)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Guid Id { get; set; }

        [Key(1)] [JsonProperty] public ItemData Item;

        [Key(2)] [JsonProperty] public uint Count = 1;
    }
}
