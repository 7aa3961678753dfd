/*
 * Stores an item's rental state and serializes it to JSON, to MessagePack keys and, through the
 * reader constructor and Save, to a binary form of owner name, binding flags, expiry date and lock
 * flag. The binary form leaves out Id, so an instance read from a stream has Guid.Empty as its Id.
 */
using System;
using System.IO;
using MessagePack;
using Newtonsoft.Json;

namespace Common.MirDatabase
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RentalInformation
    {
        [Key(0)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Guid Id { get; set; }

        [Key(1)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string OwnerName { get; set; }

        [Key(2)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public BindMode BindingFlags { get; set; }

        [Key(3)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime ExpiryDate { get; set; }

        [Key(4)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool RentalLocked { get; set; }

        /// <summary>
        /// Lets an instance be built without a stream, as object initializers do.
        /// </summary>
        public RentalInformation() { }

        public RentalInformation(BinaryReader reader, int version = int.MaxValue, int customVersion = int.MaxValue)
        {
            OwnerName = reader.ReadString();
            BindingFlags = (BindMode)reader.ReadInt16();
            ExpiryDate = DateTime.FromBinary(reader.ReadInt64());
            RentalLocked = reader.ReadBoolean();
        }
        public void Save(BinaryWriter writer)
        {
            writer.Write(OwnerName);
            // Cast to short to match the ReadInt16 in the reader constructor.
            writer.Write((short) BindingFlags);
            writer.Write(ExpiryDate.ToBinary());
            writer.Write(RentalLocked);
        }
    }
}
