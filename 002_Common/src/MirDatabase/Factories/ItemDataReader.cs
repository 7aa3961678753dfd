/*
 * Converts item definitions between ItemData objects and a binary stream. FromReader pulls fields
 * in a fixed order. It skips or narrows some fields according to the version argument and fills
 * defaults for fields that older data lacks. ToWriter emits every field in the same order and
 * makes no version check. Neither side stores field names or lengths. Any field added, removed or
 * reordered in one method must therefore be matched in the other, or every later field is read
 * from the wrong bytes.
 */
using System.IO;
using Common;

namespace Common.MirDatabase.Factories;

/// <summary>
/// Keeps no fields, so calls on one instance do not affect each other.
/// </summary>
public class ItemDataReader : IPacketFactory<ItemData>
{
    public ItemDataReader()
    {
    }

    /// <summary>
    /// Both version arguments default to int.MaxValue, which passes every version gate below, so
    /// callers that omit them get the full newest layout. The customVersion argument is not read in
    /// this method. The reader must be positioned at the start of a record and is left just past
    /// it.
    /// </summary>
    public ItemData FromReader(BinaryReader reader, int version = int.MaxValue, int customVersion = int.MaxValue)
    {
        // The identifier is 16 raw bytes, the same count that Guid.ToByteArray produces in
        // ToWriter.
        var id = new System.Guid(reader.ReadBytes(16));
        var name = reader.ReadString();
        var type = (ItemType)reader.ReadByte();
        // Below a field's gate, that field is not read at all: it takes a default, and the next
        // read starts earlier in the stream. For example, at version 39 no grade byte is consumed,
        // so the next byte becomes RequiredType.
        var grade = version < 40 ? ItemGrade.None : (ItemGrade)reader.ReadByte();
        var requiredType = (RequiredType)reader.ReadByte();
        var requiredClass = (RequiredClass)reader.ReadByte();
        var requiredGender = (RequiredGender)reader.ReadByte();
        var set = version < 17 ? ItemSet.None : (ItemSet)reader.ReadByte();
        // From version 30 the shape takes two bytes. Before that, one signed byte is read and
        // widened, so a stored 0xFF gives -1 rather than 255.
        var shape = version >= 30 ? reader.ReadInt16() : reader.ReadSByte();
        var weight = reader.ReadByte();
        var light = reader.ReadByte();
        var requiredAmount = reader.ReadByte();
        var image = reader.ReadUInt16();
        var durability = reader.ReadUInt16();
        var stackSize = reader.ReadUInt32();
        var price = reader.ReadUInt32();
        var minAc = reader.ReadByte();
        var maxAc = reader.ReadByte();
        var minMac = reader.ReadByte();
        var maxMac = reader.ReadByte();
        var minDc = reader.ReadByte();
        var maxDc = reader.ReadByte();
        var minMc = reader.ReadByte();
        var maxMc = reader.ReadByte();
        var minSc = reader.ReadByte();
        var maxSc = reader.ReadByte();
        // Before version 25, HP and MP are one byte each, widened to ushort, so they cannot exceed
        // 255.
        var hp = version >= 25 ? reader.ReadUInt16() : (ushort) reader.ReadByte();
        var mp = version >= 25 ? reader.ReadUInt16() : (ushort) reader.ReadByte();
        var accuracy = reader.ReadByte();
        var agility = reader.ReadByte();
        var luck = reader.ReadSByte();
        var attackSpeed = reader.ReadSByte();
        
        var startItem = reader.ReadBoolean();
        var bagWeight = reader.ReadByte();
        var handWeight = reader.ReadByte();
        var wearWeight = reader.ReadByte();
        var effect = version >= 9 ? reader.ReadByte() : (byte) 0;
        var strong = version >= 20 ? reader.ReadByte() : (byte) 0;
        var magicResist = version >= 20 ? reader.ReadByte() : (byte) 0;
        var poisonResist = version >= 20 ? reader.ReadByte() : (byte) 0;
        var healthRecovery = version >= 20 ? reader.ReadByte() : (byte) 0;
        var spellRecovery = version >= 20 ? reader.ReadByte() : (byte) 0;
        var poisonRecovery = version >= 20 ? reader.ReadByte() : (byte) 0;
        var hpRate = version >= 20 ? reader.ReadByte() : (byte) 0;
        var mpRate = version >= 20 ? reader.ReadByte() : (byte) 0;
        var criticalRate = version >= 20 ? reader.ReadByte() : (byte) 0;
        var criticalDamage = version >= 20 ? reader.ReadByte() : (byte) 0;
        
        // All five of the earlier flag bits need version 20. For example, flags 0x05 sets
        // NeedIdentify and ClassBased. Bit 0x20 counts only from version 77, so at version 60 a
        // stored 0x20 is read but ignored.
        var flags = version >= 20 ? reader.ReadByte() : (byte) 0;
        var needIdentify = version >= 20 && (flags & 0x01) == 0x01;
        var showGroupPickup = version >= 20 && (flags & 0x02) == 0x02;
        var classBased = version >= 20 && (flags & 0x04) == 0x04;
        var levelBased = version >= 20 && (flags & 0x08) == 0x08;
        var canMine = version >= 20 && (flags & 0x10) == 0x10;
        var globalDropNotify = version >= 77 && (flags & 0x20) == 0x20;

        var maxAcRate = version >= 20 ? reader.ReadByte() : (byte) 0;
        var maxMacRate = version >= 20 ? reader.ReadByte() : (byte) 0;
        var holy = version >= 20 ? reader.ReadByte() : (byte) 0;
        var freezing = version >= 20 ? reader.ReadByte() : (byte) 0;
        var poisonAttack = version >= 20 ? reader.ReadByte() : (byte) 0;
        // Bind is absent before version 20 and read as a single byte before 55. Flags from 0x100
        // upward, such as BreakOnDeath and BindOnEquip, can therefore only come from the two-byte
        // form.
        var bind = version < 20 ? BindMode.None : version < 55 ? (BindMode)reader.ReadByte() : (BindMode)reader.ReadInt16();

        var reflect = version >= 21 ? reader.ReadByte() : (byte) 0;
        var hpDrainRate = version >= 21 ? reader.ReadByte() : (byte) 0;
        var unique = version < 21 ? SpecialItemMode.None : (SpecialItemMode)reader.ReadInt16();
        // 255 is kept when no id byte is stored and the item type matches no case below.
        var randomStatsId = (byte)255;
        // Before version 24 no id byte exists, so the id is derived from the item type instead.
        // The seven listed types use their own ItemType numeric value, and belts and boots use 7.
        if (version < 24)
        {
            switch (type)
            {
                case ItemType.Weapon:
                case ItemType.Armour:
                case ItemType.Helmet:
                case ItemType.Necklace:
                case ItemType.Bracelet:
                case ItemType.Ring:
                case ItemType.Mount:
                    randomStatsId = (byte)type;
                    break;
                case ItemType.Belt:
                case ItemType.Boots:
                    randomStatsId = 7;
                    break;
            }
        }
        else
            randomStatsId = reader.ReadByte();
        // The && short-circuits, so below the gate no byte is consumed and the result is false.
        var canFastRun = version >= 40 && reader.ReadBoolean();
        var canAwakening = version >= 41 && reader.ReadBoolean();
        // The tooltip string follows only when its preceding boolean is true. A false or absent
        // boolean yields an empty string, never null.
        var toolTip = version >= 41 && reader.ReadBoolean() ? reader.ReadString() : "";
        // For data older than version 70, rings whose Unique is not None gain NoWeddingRing. From
        // version 70 on, the stored Bind is kept as read.
        if (version < 70 && type == ItemType.Ring && unique != SpecialItemMode.None)
            bind |= BindMode.NoWeddingRing;
        // The initializer order here has no effect. Only the read order above fixes the stream
        // layout.
        return new ItemData()
        {
            Id = id,
            Name = name,
            Agility = agility,
            Bind = bind,
            Accuracy = accuracy,
            Type = type,
            AttackSpeed = attackSpeed,
            Effect = effect,
            MinAC = minAc,
            Durability = durability,
            RequiredClass = requiredClass,
            BagWeight = bagWeight,
            MaxMC = maxMc,
            MinMC = minMc,
            MaxDC = maxDc,
            Light = light,
            LevelBased = levelBased,
            Grade = grade,
            MaxAC = maxAc,
            MinSC = minSc,
            MinDC = minDc,
            HP = hp,
            MaxMAC = maxMac,
            MaxSC = maxSc,
            Shape = shape,
            RequiredGender = requiredGender,
            RequiredType = requiredType,
            CanAwakening = canAwakening,
            CanFastRun = canFastRun,
            CanMine = canMine,
            ClassBased = classBased,
            CriticalDamage = criticalDamage,
            CriticalRate = criticalRate,
            Freezing = freezing,
            GlobalDropNotify = globalDropNotify,
            HPrate = hpRate,
            HandWeight = handWeight,
            HealthRecovery = healthRecovery,
            Holy = holy,
            HpDrainRate = hpDrainRate,
            Image = image,
            Luck = luck,
            MP = mp,
            MPrate = mpRate,
            MagicResist = magicResist,
            MaxAcRate = maxAcRate,
            MaxMacRate = maxMacRate,
            MinMAC = minMac,
            NeedIdentify = needIdentify,
            PoisonAttack = poisonAttack,
            PoisonRecovery = poisonRecovery,
            PoisonResist = poisonResist,
            Price = price,
            Reflect = reflect,
            RequiredAmount = requiredAmount,
            Set = set,
            ShowGroupPickup = showGroupPickup,
            SpellRecovery = spellRecovery,
            StackSize = stackSize,
            StartItem = startItem,
            Strong = strong,
            ToolTip = toolTip,
            Unique = unique,
            WearWeight = wearWeight,
            Weight = weight,
            RandomStatsId = randomStatsId
        };
    }

    /// <summary>
    /// Writes the layout that FromReader reads with its default version, so every gated field is
    /// always present. Reading this output back with a version that skips a gated read would shift
    /// every following field.
    /// </summary>
    public void ToWriter(ItemData data, BinaryWriter writer)
    {
        writer.Write(data.Id.ToByteArray());
        writer.Write(data.Name);
        // Enums are cast to byte to match the single-byte reads in FromReader.
        writer.Write((byte) data.Type);
        writer.Write((byte) data.Grade);
        writer.Write((byte) data.RequiredType);
        writer.Write((byte) data.RequiredClass);
        writer.Write((byte) data.RequiredGender);
        writer.Write((byte) data.Set);
        writer.Write(data.Shape);
        writer.Write(data.Weight);
        writer.Write(data.Light);
        writer.Write(data.RequiredAmount);
        writer.Write(data.Image);
        writer.Write(data.Durability);
        writer.Write(data.StackSize);
        writer.Write(data.Price);
        writer.Write(data.MinAC);
        writer.Write(data.MaxAC);
        writer.Write(data.MinMAC);
        writer.Write(data.MaxMAC);
        writer.Write(data.MinDC);
        writer.Write(data.MaxDC);
        writer.Write(data.MinMC);
        writer.Write(data.MaxMC);
        writer.Write(data.MinSC);
        writer.Write(data.MaxSC);
        writer.Write(data.HP);
        writer.Write(data.MP);
        writer.Write(data.Accuracy);
        writer.Write(data.Agility);
        writer.Write(data.Luck);
        writer.Write(data.AttackSpeed);

        writer.Write(data.StartItem);
        writer.Write(data.BagWeight);
        writer.Write(data.HandWeight);
        writer.Write(data.WearWeight);
        writer.Write(data.Effect);
        writer.Write(data.Strong);
        writer.Write(data.MagicResist);
        writer.Write(data.PoisonResist);
        writer.Write(data.HealthRecovery);
        writer.Write(data.SpellRecovery);
        writer.Write(data.PoisonRecovery);
        writer.Write(data.HPrate);
        writer.Write(data.MPrate);
        writer.Write(data.CriticalRate);
        writer.Write(data.CriticalDamage);
        // The six booleans are packed into one byte using the same bit values FromReader tests.
        // For example, NeedIdentify plus CanMine gives 0x11.
        byte flags = 0x00;
        if (data.NeedIdentify)
            flags |= 0x01;
        if (data.ShowGroupPickup)
            flags |= 0x02;
        if (data.ClassBased)
            flags |= 0x04;
        if (data.LevelBased)
            flags |= 0x08;
        if (data.CanMine)
            flags |= 0x10;
        if (data.GlobalDropNotify)
            flags |= 0x20;

        writer.Write(flags);
        writer.Write(data.MaxAcRate);
        writer.Write(data.MaxMacRate);
        writer.Write(data.Holy);
        writer.Write(data.Freezing);
        writer.Write(data.PoisonAttack);
        // Bind and Unique go out as two bytes each, the widths FromReader expects from versions 55
        // and 21 respectively.
        writer.Write((short) data.Bind);
        writer.Write(data.Reflect);
        writer.Write(data.HpDrainRate);
        writer.Write((short) data.Unique);
        writer.Write((byte) data.RandomStatsId);
        writer.Write(data.CanFastRun);
        writer.Write(data.CanAwakening);
        // A presence flag precedes the tooltip. A non-null empty tooltip is written as true
        // followed by an empty string. A null tooltip is written as false and comes back from
        // FromReader as an empty string.
        writer.Write(data.ToolTip != null);
        if(data.ToolTip != null)
            writer.Write(data.ToolTip);
    }
}
