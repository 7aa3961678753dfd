/*
 * Holds one owned item instance: its own Guid, the Guid of its ItemData template, durability,
 * count, stat values, socket slots holding nested items, and state such as SoulBoundId,
 * Identified, Cursed, refine values, expiry and rental data. The template object is kept only when
 * passed to the constructor; BaseItemId can be set on its own, so the two may refer to different
 * templates. SetSlotSize derives the slot count from the template, and the Clone methods build
 * copies through that constructor before overwriting fields from the source. Members carry JSON
 * opt-in marks and MessagePack keys 0 to 44 plus 300.
 */
using System;
using System.Linq;
using MessagePack;
using Newtonsoft.Json;

namespace Common.MirDatabase
{
    [JsonObject(MemberSerialization.OptIn)]
    public class UserItem
    {
        /// <summary>
        /// Set only in the ItemData constructor and never changed; the parameterless constructor
        /// and CloneWithoutBaseItem leave it null.
        /// </summary>
        private readonly ItemData _baseItem;

        [Key(0)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Guid Id { get; set; }

        /// <summary>
        /// Separate from BaseItem: the item reader fills only this Id, and object initializers may
        /// set it to an Id that differs from the stored template.
        /// </summary>
        [Key(1)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Guid BaseItemId { get; set; }

        [Key(2)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ushort CurrentDura { get; set; }

        [Key(3)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ushort MaxDura { get; set; }

        /// <summary>
        /// Starts at 1, so a new item counts as one unit unless set otherwise.
        /// </summary>
        [Key(4)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public uint Count { get; set; } = 1;

        [Key(5)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public uint GemCount { get; set; }

        [Key(6)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte AC { get; set; }

        [Key(7)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MAC { get; set; }

        [Key(8)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte DC { get; set; }

        [Key(9)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MC { get; set; }

        [Key(10)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte SC { get; set; }

        [Key(11)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte Accuracy { get; set; }

        [Key(12)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte Agility { get; set; }

        /// <summary>
        /// Byte-sized, so up to 255, unlike the ushort HP and MP of ItemData.
        /// </summary>
        [Key(13)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte HP { get; set; }

        [Key(14)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MP { get; set; }

        [Key(15)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte Strong { get; set; }

        [Key(16)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte MagicResist { get; set; }

        [Key(17)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte PoisonResist { get; set; }

        [Key(18)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte HealthRecovery { get; set; }

        [Key(19)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte ManaRecovery { get; set; }

        [Key(20)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte PoisonRecovery { get; set; }

        [Key(21)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte CriticalRate { get; set; }

        [Key(22)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte CriticalDamage { get; set; }

        [Key(23)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte Freezing { get; set; }

        [Key(24)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte PoisonAttack { get; set; }

        /// <summary>
        /// AttackSpeed and Luck are signed and may be negative.
        /// </summary>
        [Key(25)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public sbyte AttackSpeed { get; set; }

        [Key(26)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public sbyte Luck { get; set; }

        [Key(27)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte IncreaseDamage { get; set; }

        [Key(28)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte DecreaseDamage { get; set; }

        [Key(29)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte IncreaseDamagePercent { get; set; }

        [Key(30)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte DecreaseDamagePercent { get; set; }

        [Key(31)]
        [JsonProperty] public byte Leech { get; set; }

        /// <summary>
        /// Starts with 5 empty positions; only the ItemData constructor resizes it through
        /// SetSlotSize, so an item made with the parameterless constructor keeps 5 until set
        /// otherwise. Null entries mark empty sockets.
        /// </summary>
        [Key(32)] [JsonProperty] public UserItem[] Slots { get; set; } = new UserItem[5];

        /// <summary>
        /// Starts as a new Awake, so an item built in code has one to save unless it is set to
        /// null.
        /// </summary>
        [Key(33)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Awake Awake { get; set; } = new Awake();

        [Key(34)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RefinedValue RefinedValue { get; set; }

        [Key(35)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public byte RefineAdded { get; set; }

        /// <summary>
        /// Not part of the binary item format, but copied by Clone and compared in Equals.
        /// </summary>
        [Key(36)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool DuraChanged { get; set; }

        [Key(37)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Guid SoulBoundId { get; set; }

        [Key(38)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool Identified { get; set; }

        [Key(39)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool Cursed { get; set; }

        [Key(40)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Guid WeddingRing { get; set; }

        /// <summary>
        /// Description and BuybackExpiryDate are also absent from the binary item format; Clone
        /// copies both, and Equals compares only Description.
        /// </summary>
        [Key(41)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        [Key(42)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime BuybackExpiryDate { get; set; }

        /// <summary>
        /// Null means no expiry; the item reader stores a presence flag before the date.
        /// </summary>
        [Key(43)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? ExpiryDate { get; set; }

        [Key(44)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RentalInformation RentalInformation { get; set; }

        /// <summary>
        /// Key 300 sits apart from the 0 to 44 range. The property has no setter, and only the
        /// constructor assigns _baseItem.
        /// </summary>
        [Key(300)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ItemData BaseItem => _baseItem;

        public UserItem() { }

        /// <summary>
        /// A null template gives BaseItemId Guid.Empty and a slot array of length 0.
        /// </summary>
        public UserItem(ItemData baseItem)
        {
            SoulBoundId = Guid.Empty;
            _baseItem = baseItem;
            BaseItemId = baseItem?.Id ?? Guid.Empty;
            SetSlotSize();
        }

        /// <summary>
        /// Worked cases: a mount with Shape 3 gets 4 slots, Shape 9 gets 5, Shape 12 gets 0; a
        /// weapon with Shape 49 gets 5, Shape 48 gets 0; any other type, or no template, gets 0.
        /// </summary>
        public void SetSlotSize()
        {
            var slotSize = 0;

            if (BaseItem != null)
            {
                switch (BaseItem.Type)
                {
                    case ItemType.Mount:
                        if (BaseItem.Shape < 7)
                            slotSize = 4;
                        else if (BaseItem.Shape < 12) slotSize = 5;
                        break;
                    case ItemType.Weapon:
                        if (BaseItem.Shape == 49 || BaseItem.Shape == 50)
                            slotSize = 5;
                        break;
                }
            }

            // Already the right length: the current array, and any items in it, stay as they are.
            if (slotSize == Slots.Length) return;

            // Array.Resize keeps the leading entries, drops those past the new length and pads
            // with nulls, then Slots gets the new array; an array shared with a clone is left
            // unchanged.
            var temp = Slots.ToArray();
            Array.Resize(ref temp, slotSize);
            Slots = temp;
        }

        /// <summary>
        /// The copy keeps the same template object.
        /// </summary>
        public UserItem Clone()
        {
            return Clone(BaseItem);
        }

        /// <summary>
        /// BaseItem is null in the copy, but BaseItemId still comes from the source.
        /// </summary>
        public UserItem CloneWithoutBaseItem()
        {
            return Clone(null);
        }
        /// <summary>
        /// The constructor sets BaseItem and sizes Slots from the given template, then the
        /// initializer overwrites BaseItemId and Slots with this item's values, so the copy has
        /// this item's slot array, not one sized for the new template. Slots and RentalInformation
        /// are the same objects as the source's, so changing a slot or the rental data through one
        /// item shows in the other.
        /// </summary>
        public UserItem Clone(ItemData baseItem)
        {
            return new UserItem(baseItem)
            {
                Id = Id,
                BaseItemId = BaseItemId,
                CurrentDura = CurrentDura,
                MaxDura = MaxDura,
                Count = Count,
                GemCount = GemCount,
                AC = AC,
                MAC = MAC,
                DC = DC,
                MC = MC,
                SC = SC,
                Accuracy = Accuracy,
                Agility = Agility,
                HP = HP,
                MP = MP,
                AttackSpeed = AttackSpeed,
                Luck = Luck,
                IncreaseDamage = IncreaseDamage,
                DecreaseDamage = DecreaseDamage,
                IncreaseDamagePercent = IncreaseDamagePercent,
                DecreaseDamagePercent = DecreaseDamagePercent,
                Leech = Leech,
                DuraChanged = DuraChanged,
                SoulBoundId = SoulBoundId,
                Identified = Identified,
                Cursed = Cursed,
                Strong = Strong,
                MagicResist = MagicResist,
                PoisonResist = PoisonResist,
                HealthRecovery = HealthRecovery,
                ManaRecovery = ManaRecovery,
                PoisonRecovery = PoisonRecovery,
                CriticalRate = CriticalRate,
                CriticalDamage = CriticalDamage,
                Freezing = Freezing,
                PoisonAttack = PoisonAttack,
                Slots = Slots,
                Awake = Awake,
                RefinedValue = RefinedValue,
                RefineAdded = RefineAdded,
                ExpiryDate = ExpiryDate,
                WeddingRing = WeddingRing,
                BuybackExpiryDate = BuybackExpiryDate,
                RentalInformation = RentalInformation,
                Description = Description
            };
        }

        /// <summary>
        /// Slots and RentalInformation are compared by reference: a Clone, which shares both, can
        /// compare equal, while two items holding separate but identical slot arrays do not.
        /// WeddingRing and BuybackExpiryDate are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is UserItem item)) return false;

            if (item.Id == Id
                && item.BaseItemId == BaseItemId
                && item.CurrentDura == CurrentDura
                && item.MaxDura == MaxDura
                && item.Count == Count
                && item.AC == AC
                && item.MAC == MAC
                && item.DC == DC
                && item.MC == MC
                && item.SC == SC
                && item.Accuracy == Accuracy
                && item.Agility == Agility
                && item.HP == HP
                && item.MP == MP
                && item.AttackSpeed == AttackSpeed
                && item.Luck == Luck
                && item.DuraChanged == DuraChanged
                && item.SoulBoundId == SoulBoundId
                && item.Identified == Identified
                && item.Cursed == Cursed
                && item.Strong == Strong
                && item.MagicResist == MagicResist
                && item.PoisonResist == PoisonResist
                && item.HealthRecovery == HealthRecovery
                && item.ManaRecovery == ManaRecovery
                && item.PoisonRecovery == PoisonRecovery
                && item.CriticalRate == CriticalRate
                && item.CriticalDamage == CriticalDamage
                && item.Freezing == Freezing
                && item.PoisonAttack == PoisonAttack
                && item.Slots == Slots
                && item.Awake == Awake
                && item.RefinedValue == RefinedValue
                && item.RefineAdded == RefineAdded
                && item.ExpiryDate == ExpiryDate
                && item.RentalInformation == RentalInformation
                && item.Description == Description
                && item.IncreaseDamage == IncreaseDamage
                && item.DecreaseDamage == DecreaseDamage
                && item.IncreaseDamagePercent == IncreaseDamagePercent
                && item.DecreaseDamagePercent == DecreaseDamagePercent
                && item.Leech == Leech)
                return true;

            return false;
        }

        /// <summary>
        /// Combines only Id and BaseItemId, both required by Equals, so equal items hash alike;
        /// items differing only in stats share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode() ^ BaseItemId.GetHashCode();
        }
    }
}
