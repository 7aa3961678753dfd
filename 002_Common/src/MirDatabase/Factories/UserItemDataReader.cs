/*
 * Converts a UserItem to and from a binary stream. FromReader reads a layout that depends on its
 * version argument: fields added at versions 20, 32, 39, 41, 57, 60, 65 and 76 are read only once
 * the version reaches that number, and otherwise take empty or zero values. ToWriter writes the
 * newest layout, with the optional expiry and rental blocks behind presence flags. Socket items
 * are read and written by recursive calls, and the embedded template goes through the injected
 * ItemData factory.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Common.MirDatabase.Factories
{
    public class UserItemDataReader : IPacketFactory<UserItem>
    {
        /// <summary>
        /// Template factory used for the embedded ItemData in both directions; when reading it gets
        /// the same version and customVersion.
        /// </summary>
        private readonly IPacketFactory<ItemData> _itemReader;

        public UserItemDataReader(IPacketFactory<ItemData> itemReader)
        {
            _itemReader = itemReader;
        }

        /// <summary>
        /// The default version int.MaxValue reads the newest layout. Example: version 39 reads up
        /// to GemCount, then takes an empty Awake, no refine data, an empty wedding ring and no
        /// expiry or rental block before the trailing five bytes.
        /// </summary>
        public UserItem FromReader(BinaryReader reader, int version = int.MaxValue, int customVersion = int.MaxValue)
        {
            var id = new Guid(reader.ReadBytes(16));
            // The full template is read, in the same version's layout, to consume its bytes, but
            // only its Id is kept, so the returned UserItem has a null BaseItem. A null template
            // reads as Guid.Empty.
            var baseItemId = _itemReader.FromReader(reader, version, customVersion)?.Id ?? Guid.Empty;
            var currentDura = reader.ReadUInt16();
            var maxDura = reader.ReadUInt16();
            var count = reader.ReadUInt32();

            var ac = reader.ReadByte();
            var mac = reader.ReadByte();
            var dc = reader.ReadByte();
            var mc = reader.ReadByte();
            var sc = reader.ReadByte();
            var accuracy = reader.ReadByte();
            var agility = reader.ReadByte();
            var hp = reader.ReadByte();
            var mp = reader.ReadByte();
            var attackSpeed = reader.ReadSByte();
            var luck = reader.ReadSByte();

            // Everything from here to poisonAttack exists only from version 20; older data gets
            // Guid.Empty, false and zero.
            var soulBoundId = version >= 20 ? new Guid(reader.ReadBytes(16)) : Guid.Empty;
            var booleanFlag = version >= 20 ? reader.ReadByte() : (byte)0;
            // Bit 0 of the flag byte is Identified and bit 1 Cursed; a flag of 3 sets both, a flag
            // of 2 only Cursed.
            var identified = version >= 20 && (booleanFlag & 1) == 1;
            var cursed = version >= 20 && (booleanFlag & 2) == 2;


            var strong = version >= 20 ? reader.ReadByte() : (byte)0;
            var magicResist = version >= 20 ? reader.ReadByte() : (byte)0;
            var poisonResist = version >= 20 ? reader.ReadByte() : (byte)0;
            var healthRecovery = version >= 20 ? reader.ReadByte() : (byte)0;
            var manaRecovery = version >= 20 ? reader.ReadByte() : (byte)0;
            var poisonRecovery = version >= 20 ? reader.ReadByte() : (byte)0;
            var criticalRate = version >= 20 ? reader.ReadByte() : (byte)0;
            var criticalDamage = version >= 20 ? reader.ReadByte() : (byte)0;
            var freezing = version >= 20 ? reader.ReadByte() : (byte)0;
            var poisonAttack = version >= 20 ? reader.ReadByte() : (byte)0;

            // The slot block starts at version 32; before that the item has no slots.
            var slotCount = version >= 32 ? reader.ReadInt32() : 0;

            var slots = new List<UserItem>();

            for (var i = 0; i < slotCount; i++)
            {
                // A true flag marks an empty slot, which is skipped rather than stored, so Slots
                // holds only the filled slots in order: five written slots with two empty read
                // back as an array of three.
                var flag = reader.ReadBoolean();

                if (flag) continue;


                // Nested items are read with the same version, through this same method.
                var item = FromReader(reader, version, customVersion);

                slots.Add(item);
            }

            var gemCount = version >= 39 ? reader.ReadUInt32() : 0;

            // From version 41 Awake reads its own bytes from the reader.
            var awake = version >= 41 ? new Awake(reader) : new Awake();

            // The refine byte and RefineAdded both start at version 57.
            var refinedValue = (RefinedValue)(version >= 57 ? reader.ReadByte() : 0);

            var refineAdded = version >= 57 ? reader.ReadByte() : (byte)0;

            var weddingRingId = version >= 60 ? new Guid(reader.ReadBytes(16)) : Guid.Empty;

            // From version 65 a presence flag comes first; the && stops an older read from
            // consuming a byte. Only ExpiryDate is kept from the ExpireInfo.
            var expireInfo = version >= 65 && reader.ReadBoolean()
                ? new ExpireInfo(reader, version, customVersion)
                : null;

            // Same pattern as the expiry block, from version 76.
            var rentalInformation = version >= 76 && reader.ReadBoolean()
                ? new RentalInformation(reader, version, customVersion)
                : null;

            // These five bytes are read at every version.
            var increaseDamage = reader.ReadByte();
            var decreaseDamage = reader.ReadByte();
            var incrDmgPercent = reader.ReadByte();
            var decrDmgPercent = reader.ReadByte();
            var leech = reader.ReadByte();


            return new UserItem
            {
                Id = id,
                BaseItemId = baseItemId,
                Count = count,
                Accuracy = accuracy,
                AttackSpeed = attackSpeed,
                Agility = agility,
                HP = hp,
                CriticalDamage = criticalDamage,
                PoisonResist = poisonResist,
                MagicResist = magicResist,
                CriticalRate = criticalRate,
                Luck = luck,
                Freezing = freezing,
                Strong = strong,
                PoisonAttack = poisonAttack,
                MP = mp,
                HealthRecovery = healthRecovery,
                PoisonRecovery = poisonRecovery,
                MaxDura = maxDura,
                Slots = slots.ToArray(),
                AC = ac,
                Awake = awake,
                CurrentDura = currentDura,
                Cursed = cursed,
                DC = dc,
                ExpiryDate = expireInfo?.ExpiryDate,
                GemCount = gemCount,
                Identified = identified,
                MAC = mac,
                MC = mc,
                ManaRecovery = manaRecovery,
                RefineAdded = refineAdded,
                RefinedValue = refinedValue,
                RentalInformation = rentalInformation,
                SC = sc,
                SoulBoundId = soulBoundId,
                WeddingRing = weddingRingId,
                IncreaseDamage = increaseDamage,
                DecreaseDamage = decreaseDamage,
                IncreaseDamagePercent = incrDmgPercent,
                DecreaseDamagePercent = decrDmgPercent,
                Leech = leech
            };
        }

        /// <summary>
        /// Writes the newest layout, matching FromReader at version 76 or above.
        /// </summary>
        public void ToWriter(UserItem data, BinaryWriter writer)
        {
            writer.Write(data.Id.ToByteArray());
            _itemReader.ToWriter(data.BaseItem, writer);
            writer.Write(data.CurrentDura);
            writer.Write(data.MaxDura);
            writer.Write(data.Count);
            writer.Write(data.AC);
            writer.Write(data.MAC);
            writer.Write(data.DC);
            writer.Write(data.MC);
            writer.Write(data.SC);
            writer.Write(data.Accuracy);
            writer.Write(data.Agility);
            writer.Write(data.HP);
            writer.Write(data.MP);
            writer.Write(data.AttackSpeed);
            writer.Write(data.Luck);
            writer.Write(data.SoulBoundId.ToByteArray());

            // Packs Identified and Cursed into the bits FromReader tests.
            byte flag = 0;

            if (data.Identified) flag |= 1;

            if (data.Cursed) flag |= 2;

            writer.Write(flag);
            writer.Write(data.Strong);
            writer.Write(data.MagicResist);
            writer.Write(data.PoisonResist);
            writer.Write(data.HealthRecovery);
            writer.Write(data.ManaRecovery);
            writer.Write(data.PoisonRecovery);
            writer.Write(data.CriticalRate);
            writer.Write(data.CriticalDamage);
            writer.Write(data.Freezing);
            writer.Write(data.PoisonAttack);

            // Every slot position is written, each preceded by a flag that is true when the slot
            // is empty.
            writer.Write(data.Slots.Length);
            foreach (var slot in data.Slots)
            {
                writer.Write(slot == null);
                if (slot == null) continue;
                ToWriter(slot, writer);
            }

            writer.Write(data.GemCount);

            // Awake must not be null here; an item read with a version below 41 has an empty Awake.
            data.Awake.Save(writer);

            writer.Write((byte)data.RefinedValue);
            writer.Write(data.RefineAdded);
            writer.Write(data.WeddingRing.ToByteArray());
            // The presence flag precedes the ExpireInfo block, which is written only when a date
            // is set; FromReader reads them in that order.
            writer.Write(data.ExpiryDate.HasValue);
            if (data.ExpiryDate.HasValue) new ExpireInfo { ExpiryDate = data.ExpiryDate.Value }.Save(writer);

            // Same presence flag and optional block for the rental data.
            writer.Write(data.RentalInformation != null);

            data.RentalInformation?.Save(writer);

            writer.Write(data.IncreaseDamage);
            writer.Write(data.DecreaseDamage);
            writer.Write(data.IncreaseDamagePercent);
            writer.Write(data.DecreaseDamagePercent);
            writer.Write(data.Leech);
        }
    }
}
