/*
 * Tests the game data library. The tests cover binary round trips of item templates, owned items
 * and packet types; reading older template layouts by file version; quest icon choice; slot
 * counts; cloning and equality of owned items; Id and MirPoint conversions; and the error key
 * names. Tpl and Owned build templates and items with fresh Guids. Fill sets properties by
 * reflection, RoundTrip writes a value and reads it back through a factory, and Diff names the
 * properties that changed, so most tests are a fill, a round trip and a diff. The static Templates
 * and Items readers are used by every test, and Items is built on Templates.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Common.Errors;
using Common.MirDatabase;
using Common.MirDatabase.Factories;
using Common.MirDatabase.Resolvers;
using Common.Structs;
using Common.Structs.Ids;
using Xunit;
using DPoint = System.Drawing.Point;

namespace Common.Tests;

public class CommonTests
{
    static readonly ItemDataReader Templates = new();
    static readonly UserItemDataReader Items = new(Templates);
    /// <summary>
    /// A fixed UTC moment, so expiry and consignment dates can be compared exactly after a round
    /// trip without depending on the current time.
    /// </summary>
    static readonly DateTime Date = new(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);

    /// <summary>
    /// Each call gives a new Guid, so two templates never match on Id. For example,
    /// Tpl(ItemType.Mount, 3) has Name "Mount" and Shape 3.
    /// </summary>
    static ItemData Tpl(ItemType type = ItemType.Ring, int shape = 0) =>
        new() { Id = Guid.NewGuid(), Name = type.ToString(), Type = type, Shape = (short)shape };

    /// <summary>
    /// Each item gets its own template and Guid; ac gives items a value that later asserts can tell
    /// apart, as the slot tests do.
    /// </summary>
    static UserItem Owned(ItemType type = ItemType.Ring, int shape = 0, byte ac = 0) =>
        new(Tpl(type, shape)) { Id = Guid.NewGuid(), AC = ac };

    // Writes value, reads it back, and checks the reader took every byte the writer wrote.
    static T RoundTrip<T>(IPacketFactory<T> factory, T value)
    {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        factory.ToWriter(value, writer);
        writer.Flush();
        stream.Position = 0;
        var back = factory.FromReader(new BinaryReader(stream));
        // Position equal to Length means FromReader consumed exactly the bytes ToWriter produced,
        // so a field that is written but left unread fails here even when the values read match.
        Assert.Equal(stream.Length, stream.Position);
        return back;
    }

    // Gives every settable primitive, enum, bool, string and Guid property its own value.
    static T Fill<T>(T target, params string[] skip)
    {
        // n counts every writable property that is not skipped, including those left unset, so a
        // property's number is its place in that list. If the third such property is an int it
        // gets 3, and if it is a string it gets "s3".
        var n = 1;
        foreach (var p in typeof(T).GetProperties().Where(p => p.CanWrite && !skip.Contains(p.Name)))
        {
            var t = p.PropertyType;
            // Enums get the value n, whether or not a member is named for it. Every bool becomes
            // true, so a dropped bool reads back false and shows in Diff. Any other type, such as
            // a class or DateTime, gets null and is left as it was.
            object value = t.IsEnum ? Enum.ToObject(t, n) : t == typeof(bool) ? true : t == typeof(string) ? $"s{n}"
                : t == typeof(Guid) ? Guid.NewGuid() : t.IsPrimitive ? Convert.ChangeType(n, t) : null;
            if (value != null) p.SetValue(target, value);
            n++;
        }
        return target;
    }

    // Names of the value and string properties that differ between a and b.
    static string[] Diff<T>(T a, T b) => typeof(T).GetProperties()
        .Where(p => p.PropertyType.IsValueType || p.PropertyType == typeof(string))
        .Where(p => !Equals(p.GetValue(a), p.GetValue(b))).Select(p => p.Name).OrderBy(n => n).ToArray();

    [Fact]
    public void ItemTemplate_RoundTripsEveryWrittenField()
    {
        var template = Fill(new ItemData());

        // These are the properties the round trip is expected to lose. Any other property that
        // fails to come back, or one of these that starts to come back, changes the array and
        // fails the test.
        Assert.Equal(new[] { "AverageAuctionPrice", "Cooldown", "DecreaseDamage", "DecreaseDamagePercent", "IncreaseDamage",
            "IncreaseDamagePercent", "Leech", "LunaItem", "RequiresHumUp" }, Diff(template, RoundTrip(Templates, template)));
    }

    [Fact]
    public void OwnedItem_RoundTripsSlotsAwakeExpiryAndRental()
    {
        // BaseItemId is passed as a skip name, so Fill does not overwrite it.
        var item = Fill(new UserItem(Tpl(ItemType.Mount, 3)), nameof(UserItem.BaseItemId));
        item.Slots[1] = Owned(ac: 9);
        item.Awake = new Awake { Type = AwakeType.HPMP, Level = 4 };
        item.ExpiryDate = Date;
        item.RentalInformation = new RentalInformation
            { OwnerName = "Ann", BindingFlags = BindMode.DontTrade, ExpiryDate = Date.AddDays(1), RentalLocked = true };

        var back = RoundTrip(Items, item);

        // Diff compares only value and string properties, so Slots, Awake and RentalInformation
        // are checked one by one below.
        Assert.Equal(new[] { "Description", "DuraChanged" }, Diff(item, back));
        Assert.Equal(9, Assert.Single(back.Slots).AC);
        Assert.Equal((AwakeType.HPMP, (byte)4), (back.Awake.Type, back.Awake.Level));
        Assert.Empty(Diff(item.RentalInformation, back.RentalInformation));
    }

    [Fact]
    public void EmptySlots_AreSkippedOnRead_FilledOnesKeepTheirOrder()
    {
        // Weapon shape 49 gives five slots, so indexes 1 and 3 are in range and 0, 2 and 4 stay
        // empty.
        var item = Owned(ItemType.Weapon, 49);
        item.Slots[1] = Owned(ac: 1);
        item.Slots[3] = Owned(ac: 2);

        // Only the two filled slots come back, in their order (AC 1 then 2), and their original
        // indexes are not kept.
        Assert.Equal(new byte[] { 1, 2 }, RoundTrip(Items, item).Slots.Select(s => s.AC));
    }

    [Fact]
    public void AuctionRecipeAndGuildStoragePackets_RoundTrip()
    {
        var item = Owned();
        var auction = new ClientAuction { AuctionId = Guid.NewGuid(), Item = item, Seller = "Bo", Price = 500, ConsignmentDate = Date };
        var a = RoundTrip(new ClientAuctionPacketFactory(Items), auction);
        // The tuple compares all fields in one assert; the nested item is matched by Id only.
        Assert.Equal((auction.AuctionId, item.Id, "Bo", 500u, Date), (a.AuctionId, a.Item.Id, a.Seller, a.Price, a.ConsignmentDate));

        var ingredients = new[] { Owned(), Owned() };
        var r = RoundTrip(new ClientRecipeInfoPacketFactory(Items), new ClientRecipeInfo { Item = item, Ingredients = [..ingredients] });
        Assert.Equal(item.Id, r.Item.Id);
        Assert.Equal(ingredients.Select(i => i.Id), r.Ingredients.Select(i => i.Id));

        Id<Character> character = Guid.NewGuid();
        var g = RoundTrip(new GuildStorageItemFactory(Items), new GuildStorageItem { Item = item, CharacterId = character });
        Assert.Equal((item.Id, character), (g.Item.Id, g.CharacterId));
    }

    [Fact]
    public void PacketNg_RoundTripKeepsTypeAndValue()
    {
        // Value is turned back into a MirPoint with ToObject and then compared by value.
        var back = PacketNg.Deserialize(PacketNg.Serialize(PacketNg.FromValue(new MirPoint(3, 4))));

        Assert.Equal(typeof(MirPoint), back.Type);
        Assert.Equal(new MirPoint(3, 4), back.Value.ToObject<MirPoint>());
    }

    [Theory]
    [InlineData(QuestType.General, QuestIcon.ExclamationYellow, QuestIcon.QuestionYellow)]
    [InlineData(QuestType.Repeatable, QuestIcon.ExclamationYellow, QuestIcon.QuestionYellow)]
    [InlineData(QuestType.Daily, QuestIcon.ExclamationBlue, QuestIcon.QuestionBlue)]
    [InlineData(QuestType.Story, QuestIcon.ExclamationGreen, QuestIcon.QuestionGreen)]
    public void QuestIcon_ForEachTypeInEachState(QuestType type, QuestIcon notTaken, QuestIcon completedAtFinish)
    {
        // The start and finish NPCs have distinct Guids, so each call tests one NPC role.
        var info = new QuestInfo { Type = type, NPCId = Guid.NewGuid(), FinishNPCId = Guid.NewGuid() };
        QuestIcon Icon(bool taken, bool completed, Guid npc) => new QuestIconResolver()
            .GetQuestIcon(new ClientQuestProgress { QuestInfo = info, Taken = taken, Completed = completed }, npc);

        // Before the quest is taken, the start NPC shows the type's exclamation icon; Repeatable
        // uses the same yellow icons as General.
        Assert.Equal(notTaken, Icon(false, false, info.NPCId));
        Assert.Equal(QuestIcon.QuestionWhite, Icon(true, false, info.FinishNPCId));
        Assert.Equal(completedAtFinish, Icon(true, true, info.FinishNPCId));
        // A completed quest seen from its start NPC, which here is not its finish NPC, still shows
        // the white question mark.
        Assert.Equal(QuestIcon.QuestionWhite, Icon(true, true, info.NPCId));
    }

    [Fact]
    public void QuestIcon_FinishNpcAndFallbacks()
    {
        var resolver = new QuestIconResolver();
        var npc = Guid.NewGuid();
        QuestIcon Done(QuestInfo info, Guid? at) => resolver.GetQuestIcon(new ClientQuestProgress { QuestInfo = info, Completed = true }, at);

        // SameFinishNPC makes the start NPC a finish NPC; without an NPC the quest is never at its finish.
        Assert.Equal(QuestIcon.QuestionYellow, Done(new QuestInfo { NPCId = npc, SameFinishNPC = true }, npc));
        Assert.Equal(QuestIcon.QuestionWhite, Done(new QuestInfo { FinishNPCId = npc }, null));
        // No QuestInfo counts as General; an unknown type gives no icon.
        Assert.Equal(QuestIcon.ExclamationYellow, resolver.GetQuestIcon(new ClientQuestProgress()));
        Assert.Equal(QuestIcon.None, Done(new QuestInfo { Type = (QuestType)9, FinishNPCId = npc }, npc));
    }

    /// <summary>
    /// The rows sit on the boundaries: Mount shape 6 gives four slots, 7 to 11 give five and 12
    /// gives none; Weapon 49 and 50 give five and 51 gives none; a Ring gets none.
    /// </summary>
    [Theory]
    [InlineData(ItemType.Mount, 6, 4)]
    [InlineData(ItemType.Mount, 7, 5)]
    [InlineData(ItemType.Mount, 11, 5)]
    [InlineData(ItemType.Mount, 12, 0)]
    [InlineData(ItemType.Weapon, 49, 5)]
    [InlineData(ItemType.Weapon, 50, 5)]
    [InlineData(ItemType.Weapon, 51, 0)]
    [InlineData(ItemType.Ring, 3, 0)]
    public void SlotSize_FollowsTypeAndShape(ItemType type, int shape, int slots) =>
        Assert.Equal(slots, new UserItem(Tpl(type, shape)).Slots.Length);

    [Fact]
    public void UserItem_CloneSharesParts_EqualityComparesThemByReference()
    {
        var item = Owned(ItemType.Weapon, 49, 3);
        var clone = item.Clone();
        var bare = item.CloneWithoutBaseItem();

        Assert.Equal(item, clone);
        Assert.Equal(item.GetHashCode(), clone.GetHashCode());
        // Clone shares the Slots array and the template by reference rather than copying them.
        Assert.Same(item.Slots, clone.Slots);
        Assert.Same(item.BaseItem, clone.BaseItem);
        Assert.Equal((null, item.BaseItemId), (bare.BaseItem, bare.BaseItemId));
        // The item without its template still equals the original, so equality does not compare
        // BaseItem.
        Assert.Equal(item, bare);
        // Same values but its own Slots array: not equal.
        Assert.NotEqual(item, new UserItem(item.BaseItem) { Id = item.Id, AC = 3, Awake = item.Awake });
        // Changing AC on the clone leaves the original's AC unchanged, even though the two share
        // Slots.
        clone.AC = 4;
        Assert.NotEqual(item, clone);

        // Templates match on Id, Name and Type only.
        var t = item.BaseItem;
        Assert.Equal(t, new ItemData { Id = t.Id, Name = t.Name, Type = t.Type, Shape = 1 });
        Assert.NotEqual(t, new ItemData { Id = t.Id, Name = "other", Type = t.Type });
    }

    [Fact]
    public void IdAndMirPoint_ConvertAndSerialize()
    {
        var guid = Guid.NewGuid();
        Id<Character> id = guid;
        Guid back = id;
        DPoint point = new MirPoint(3, 4);
        MirPoint mirPoint = new DPoint(5, 6);

        Assert.Equal(guid, back);
        Assert.Equal(new DPoint(3, 4), point);
        Assert.Equal(new MirPoint(5, 6), mirPoint);
        // Serialized holds the point as JSON with X and Y, and assigning it back gives an equal
        // point.
        Assert.Equal("{\"X\":5,\"Y\":6}", mirPoint.Serialized);
        Assert.Equal(mirPoint, new MirPoint { Serialized = mirPoint.Serialized });
    }

    [Fact]
    public void IdAndMirPoint_EdgeCases()
    {
        var guid = Guid.NewGuid();
        // Only the Guid is compared, whatever the tag type.
        Assert.True(new Id<Character>(guid).Equals((object)new Id<QuestInfo>(guid)));
        Assert.True(new Id<Character>(guid).Equals((object)guid));
        // A default Id and a null nullable Id both count as empty.
        Assert.True(Id<Character>.IsNullOrEmpty(default(Id<Character>)));
        Assert.True(Id<Character>.IsNullOrEmpty((Id<Character>?)null));
        Assert.False(Id<Character>.IsNullOrEmpty(new Id<Character>(guid)));

        // Through short: 70000 wraps to 4464, -1 to 65535; a null point maps to Point.Empty.
        Assert.Equal("4464, 65535", ((MirPoint)new DPoint(70000, -1)).ToString());
        Assert.Equal(DPoint.Empty, (DPoint)(MirPoint)null);
        Assert.Equal(new MirPoint(1, 2), new MirPoint(1, 2) { Serialized = "" });
    }

    [Fact]
    public void TradeAndHeroErrorKeys_NameTheirGroupClassAndProperty()
    {
        // Each nested type of Trade or Heroes is a group of keys. Each public static property is a
        // key whose Value must read Error.<group>.<class>.<property>, and the Heroes groups use
        // the prefix Hero.
        var groups = typeof(Trade).GetNestedTypes().Select(t => ("Trade", t))
            .Concat(typeof(Heroes).GetNestedTypes().Select(t => ("Hero", t)));
        foreach (var (group, type) in groups)
        foreach (var key in type.GetProperties(BindingFlags.Public | BindingFlags.Static))
            Assert.Equal($"Error.{group}.{type.Name}.{key.Name}", type.GetProperty("Value")!.GetValue(key.GetValue(null)));

        Assert.Equal("Error.Trade.AddGold.NoTradeInProgess", Trade.AddGold.NoTradeInProgess.Value);
        // Each read of a key property gives a new object, so keys must be compared by Value rather
        // than by reference.
        Assert.NotSame(Heroes.EquipItem.NoHero, Heroes.EquipItem.NoHero);
    }

    // Template bytes in the layout of file version v (23 and later), with fixed field values:
    // grade 2, shape -2, HP 200, bind DontSell|DontTrade, special mode 1, flags 0x21, stats id 9.
    static BinaryReader OldTemplate(int v, ItemType type)
    {
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        w.Write(Guid.NewGuid().ToByteArray());
        w.Write("Old");
        w.Write((byte)type);
        // The grade byte exists only from version 40.
        if (v >= 40) w.Write((byte)2);
        w.Write(new byte[4]); // required type, class, gender; set
        // Shape is a short from version 30 and an sbyte before it; both hold -2.
        if (v >= 30) w.Write((short)-2); else w.Write((sbyte)-2);
        w.Write(new byte[3 + 4 + 8 + 10]); // weight, light, amount; image, durability; stack, price; AC to SC
        // The two 200 values are ushorts from version 25 and single bytes before it; 200 fits
        // either.
        if (v >= 25) { w.Write((ushort)200); w.Write((ushort)200); } else w.Write(new byte[] { 200, 200 });
        w.Write(new byte[4 + 4 + 1 + 10]); // accuracy to speed; start item, weights; effect; strong to critical damage
        w.Write((byte)0x21);
        w.Write(new byte[5]);
        var bind = BindMode.DontSell | BindMode.DontTrade;
        // Bind is a short from version 55 and a byte before it.
        if (v >= 55) w.Write((short)bind); else w.Write((byte)bind);
        w.Write(new byte[2]);
        w.Write((short)1);
        // The stats id byte exists only from version 24. At version 23 the test rows expect a
        // value chosen by item type: Mount 6, Belt and Boots 7, Weapon 0, and 255 for the type
        // given as 20.
        if (v >= 24) w.Write((byte)9);
        if (v >= 40) w.Write(false);
        if (v >= 41) w.Write(new byte[2]);
        w.Flush();
        stream.Position = 0;
        return new BinaryReader(stream);
    }

    /// <summary>
    /// Each row reads one version's layout and checks one field, with pairs such as 39 and 40 on
    /// either side of a layout change. A Ring gains NoWeddingRing at 69 but not at 70, and a
    /// Necklace does not gain it at 69. GlobalDropNotify is expected False at 76 and True at 77,
    /// although no byte is written for it.
    /// </summary>
    [Theory]
    [InlineData(39, ItemType.Weapon, "Grade", "None")]
    [InlineData(40, ItemType.Weapon, "Grade", "2")]
    [InlineData(29, ItemType.Weapon, "Shape", "-2")]
    [InlineData(30, ItemType.Weapon, "Shape", "-2")]
    [InlineData(24, ItemType.Weapon, "HP", "200")]
    [InlineData(25, ItemType.Weapon, "HP", "200")]
    [InlineData(54, ItemType.Weapon, "Bind", "DontSell, DontTrade")]
    [InlineData(55, ItemType.Weapon, "Bind", "DontSell, DontTrade")]
    [InlineData(23, ItemType.Weapon, "RandomStatsId", "0")]
    [InlineData(23, ItemType.Mount, "RandomStatsId", "6")]
    [InlineData(23, ItemType.Belt, "RandomStatsId", "7")]
    [InlineData(23, ItemType.Boots, "RandomStatsId", "7")]
    [InlineData(23, (ItemType)20, "RandomStatsId", "255")]
    [InlineData(24, ItemType.Mount, "RandomStatsId", "9")]
    [InlineData(69, ItemType.Ring, "Bind", "DontSell, DontTrade, NoWeddingRing")]
    [InlineData(70, ItemType.Ring, "Bind", "DontSell, DontTrade")]
    [InlineData(69, ItemType.Necklace, "Bind", "DontSell, DontTrade")]
    [InlineData(76, ItemType.Weapon, "GlobalDropNotify", "False")]
    [InlineData(77, ItemType.Weapon, "GlobalDropNotify", "True")]
    public void ItemTemplate_ReadsOldLayouts(int version, ItemType type, string field, string expected)
    {
        var reader = OldTemplate(version, type);
        var template = Templates.FromReader(reader, version);

        Assert.Equal(expected, typeof(ItemData).GetProperty(field)!.GetValue(template)!.ToString());
        // Every layout row also expects NeedIdentify to be true.
        Assert.True(template.NeedIdentify);
        // All bytes must be consumed, so the reader's version checks must match those in
        // OldTemplate.
        Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
    }

    [Fact]
    public void OwnedItem_ReadsVersion40WithItsTemplate_AndSavesAgain()
    {
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        w.Write(Guid.NewGuid().ToByteArray());
        OldTemplate(40, ItemType.Ring).BaseStream.CopyTo(stream);
        w.Write(new byte[4 + 4 + 11 + 16 + 1 + 10]); // durability, count; AC to luck; soul bound id, flags; strong to poison attack
        w.Write(0); // no slots
        w.Write(7u); // gem count; no awake before version 41
        w.Write(new byte[5]); // increase damage to leech
        w.Flush();
        stream.Position = 0;

        // At version 40 the owned item's template is read inline from the same stream, just after
        // the item Guid.
        var item = Items.FromReader(new BinaryReader(stream), 40);

        Assert.Equal((stream.Length, 7u), (stream.Position, item.GemCount));
        // Clone(Tpl()) gives the item a new template, and a round trip in the current layout must
        // still keep GemCount 7.
        Assert.Equal(7u, RoundTrip(Items, item.Clone(Tpl())).GemCount);
    }
}
