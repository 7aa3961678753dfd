/*
 * Plain record linking a rental Id and an item Id with the item's name, the renting player's name
 * and the return date. Only JSON-marked properties are serialized and null names are left out;
 * unlike RentalInformation it has no MessagePack keys and no binary form.
 */
using System;
using Newtonsoft.Json;

namespace Common.MirDatabase
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ItemRentalInformation
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Guid Id { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Guid ItemId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ItemName { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string RentingPlayerName { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime ItemReturnDate { get; set; }
    }
}
