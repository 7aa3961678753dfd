/*
 * Holds an item template's fixed properties, serialized to JSON and tagged with MessagePack keys 0
 * to 75 in declaration order. With MemberSerialization.OptIn only members marked JsonProperty are
 * written; NullValueHandling.Ignore changes output only for reference-typed members such as Name,
 * ToolTip and RandomStats, while Guid, numeric and bool members are always written. Equality
 * compares Id, Name and Type, and the hash uses Id alone. UserItem keeps a template as its
 * BaseItem and reads Type and Shape from it to size its socket slots.
 */
using System;
using MessagePack;
using Newtonsoft.Json;

namespace Common.MirDatabase
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ItemData
    {
        /// <summary>
        /// Each key number fixes a member's MessagePack position, so renumbering or reusing one
        /// changes how stored data maps to members. Equals and GetHashCode both depend on Id, so
        /// changing it on an ItemData held in a hash set or used as a dictionary key loses it
        /// there.
        /// </summary>
        [Key(0)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Guid Id { get; set; }

        /// <summary>
        /// ToString returns this, or an empty string when it is null; Equals compares it with
        /// ordinal string equality.
        /// </summary>
        [Key(1)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        /// <summary>
        /// Compared in Equals, and read by UserItem.SetSlotSize, which gives sockets only to the
        /// Mount and Weapon types.
        /// </summary>
        [Key(2)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ItemType Type { get; set; }

        [Key(3)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ItemGrade Grade { get; set; }

        [Key(4)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RequiredType RequiredType { get; set; }

        [Key(5)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RequiredClass RequiredClass { get; set; }

        [Key(6)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RequiredGender RequiredGender { get; set; }

        [Key(7)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool RequiresHumUp { get; set; }

        [Key(8)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ItemSet Set { get; set; }

        /// <summary>
        /// UserItem.SetSlotSize uses this with Type: a mount with Shape below 7 gets 4 slots, 7 to
        /// 11 gets 5, a weapon with Shape 49 or 50 gets 5, and all others get none.
        /// </summary>
        [Key(9)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public short Shape { get; set; }

        [Key(10)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte Weight { get; set; }

        [Key(11)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte Light { get; set; }

        [Key(12)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte RequiredAmount { get; set; }

        [Key(13)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ushort Image { get; set; }

        [Key(14)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ushort Durability { get; set; }

        [Key(15)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public uint Price { get; set; }

        /// <summary>
        /// The Min and Max pairs for AC, MAC, DC, MC and SC occupy keys 16 to 25, min before max.
        /// </summary>
        [Key(16)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MinAC { get; set; }

        [Key(17)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MaxAC { get; set; }

        [Key(18)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MinMAC { get; set; }

        [Key(19)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MaxMAC { get; set; }

        [Key(20)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MinDC { get; set; }

        [Key(21)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MaxDC { get; set; }

        [Key(22)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MinMC { get; set; }

        [Key(23)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MaxMC { get; set; }

        [Key(24)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MinSC { get; set; }

        [Key(25)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MaxSC { get; set; }

        [Key(26)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte Accuracy { get; set; }

        [Key(27)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte Agility { get; set; }

        /// <summary>
        /// HP and MP are ushort here, while UserItem stores its own HP and MP as bytes.
        /// </summary>
        [Key(28)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ushort HP { get; set; }

        [Key(29)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ushort MP { get; set; }

        /// <summary>
        /// AttackSpeed and Luck are signed, so a template can carry negative values.
        /// </summary>
        [Key(30)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public sbyte AttackSpeed { get; set; }

        [Key(31)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public sbyte Luck { get; set; }

        /// <summary>
        /// BagWeight, HandWeight and WearWeight are separate bytes from the item's own Weight, each
        /// 0 to 255.
        /// </summary>
        [Key(32)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte BagWeight { get; set; }

        [Key(33)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte HandWeight { get; set; }

        [Key(34)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte WearWeight { get; set; }

        [Key(35)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool StartItem { get; set; }

        [Key(36)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte Effect { get; set; }

        [Key(37)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte Strong { get; set; }

        [Key(38)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MagicResist { get; set; }

        [Key(39)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte PoisonResist { get; set; }

        [Key(40)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte HealthRecovery { get; set; }

        [Key(41)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte SpellRecovery { get; set; }

        [Key(42)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte PoisonRecovery { get; set; }

        [Key(43)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte HPrate { get; set; }

        [Key(44)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MPrate { get; set; }

        [Key(45)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte CriticalRate { get; set; }

        [Key(46)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte CriticalDamage { get; set; }

        [Key(47)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool NeedIdentify { get; set; }

        [Key(48)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool ShowGroupPickup { get; set; }

        [Key(49)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool GlobalDropNotify { get; set; }

        [Key(50)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool ClassBased { get; set; }

        [Key(51)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool LevelBased { get; set; }

        [Key(52)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool CanMine { get; set; }

        [Key(53)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool CanFastRun { get; set; }

        [Key(54)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool CanAwakening { get; set; }

        [Key(55)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool LunaItem { get; set; }

        [Key(56)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MaxAcRate { get; set; }

        [Key(57)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MaxMacRate { get; set; }

        [Key(58)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte Holy { get; set; }

        [Key(59)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte Freezing { get; set; }

        [Key(60)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte PoisonAttack { get; set; }

        [Key(61)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte HpDrainRate { get; set; }

        /// <summary>
        /// The same BindMode type appears in RentalInformation, which stores it in binary as a
        /// 16-bit value.
        /// </summary>
        [Key(62)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public BindMode Bind { get; set; }

        [Key(63)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte Reflect { get; set; }

        [Key(64)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public SpecialItemMode Unique { get; set; }

        /// <summary>
        /// Left out of JSON when null.
        /// </summary>
        [Key(65)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ToolTip { get; set; }

        /// <summary>
        /// An int, while RandomItemStat's own Id is a byte.
        /// </summary>
        [Key(66)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int RandomStatsId { get; set; }

        /// <summary>
        /// Object reference, left out of JSON when null.
        /// </summary>
        [Key(67)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RandomItemStat RandomStats { get; set; }

        /// <summary>
        /// A uint, like the 32-bit price ClientAuctionPacketFactory reads for an auction.
        /// </summary>
        [Key(68)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public uint AverageAuctionPrice { get; set; }

        [Key(69)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public long Cooldown { get; set; }

        /// <summary>
        /// UserItem has properties with these same names, which the item reader fills from the
        /// item's own bytes, not from this template.
        /// </summary>
        [Key(70)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte IncreaseDamage { get; set; }

        [Key(71)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte DecreaseDamage { get; set; }

        [Key(72)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte IncreaseDamagePercent { get; set; }

        [Key(73)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte DecreaseDamagePercent { get; set; }

        /// <summary>
        /// Leech and StackSize use a plain JsonProperty, which makes no difference here because
        /// value types are never null.
        /// </summary>
        [Key(74)] [JsonProperty] public byte Leech { get; set; }

        /// <summary>
        /// Starts at 1, so a new template, or data that does not set it, gets a stack size of 1
        /// rather than 0.
        /// </summary>
        [Key(75)] [JsonProperty] public uint StackSize { get; set; } = 1;

        public override string ToString()
        {
            return Name ?? string.Empty;
        }

        /// <summary>
        /// Two templates match when Id, Name and Type all match; the remaining properties are
        /// ignored, so two loads of the same template with different prices still compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ItemData item && Id == item.Id && Name == item.Name && Type == item.Type;
        }

        /// <summary>
        /// Uses only Id, which Equals also requires to match, so equal templates always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
