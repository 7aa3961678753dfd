/*
 * Both codecs share one stream and one BinaryReader, so the reads must follow the write order,
 * template first and owned item second. The owned-item codec is built over the template codec. The
 * result is checked by matching the read item's BaseItemId against the read template's Id.
 */
using System;
using System.IO;
using Common;
using Common.MirDatabase;
using Common.MirDatabase.Factories;

// Writes an item template and an owned item holding a socketed item to bytes, reads both back
// and prints what came back.
var templates = new ItemDataReader();
var items = new UserItemDataReader(templates);

var horse = new ItemData
{
    Id = Guid.NewGuid(), Name = "Horse", Type = ItemType.Mount, Shape = 3, Durability = 5000,
    RandomStatsId = 6, ToolTip = "A sturdy mount"
};
var ruby = new ItemData { Id = Guid.NewGuid(), Name = "Ruby", Type = ItemType.Necklace };
// A Mount of shape 3 has 4 slots; the ruby goes in the second, the others stay empty.
var owned = new UserItem(horse)
{
    Id = Guid.NewGuid(), CurrentDura = 4200, MaxDura = 5000, AC = 2,
    Awake = new Awake { Type = AwakeType.AC, Level = 3 }, ExpiryDate = DateTime.UtcNow.AddDays(30)
};
owned.Slots[1] = new UserItem(ruby) { Id = Guid.NewGuid(), DC = 4 };

var stream = new MemoryStream();
var writer = new BinaryWriter(stream);
templates.ToWriter(horse, writer);
items.ToWriter(owned, writer);
// Flush makes sure whatever the writer holds has reached the MemoryStream before its Length is
// printed.
writer.Flush();
Console.WriteLine($"Wrote {stream.Length} bytes: the template, then the owned item with {owned.Slots.Length} slots.");

// Rewinds the shared stream; left at the end, the first read would throw EndOfStreamException.
stream.Position = 0;
var reader = new BinaryReader(stream);
var template = templates.FromReader(reader);
var item = items.FromReader(reader);

Console.WriteLine($"Template: {template}, {template.Type}, shape {template.Shape}, durability {template.Durability}, " +
                  $"random stats {template.RandomStatsId}, tooltip \"{template.ToolTip}\"");
// The template's name is printed only when the two ids match, otherwise a question mark.
Console.WriteLine($"Owned item: of template {(item.BaseItemId == template.Id ? template.Name : "?")}, " +
                  $"dura {item.CurrentDura}/{item.MaxDura}, AC +{item.AC}, awake {item.Awake.Type} level {item.Awake.Level}, " +
                  $"expires {item.ExpiryDate:yyyy-MM-dd}");
Console.WriteLine($"Filled slots read back: {item.Slots.Length} (empty slots are skipped)");
foreach (var slot in item.Slots)
    Console.WriteLine($"  socketed: of template {(slot.BaseItemId == ruby.Id ? ruby.Name : "?")}, DC +{slot.DC}");
