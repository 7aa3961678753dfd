namespace Common;

/// <summary>
/// Stored as a byte. Weapon through Mount (0 to 6) double as their random-stats ids in files
/// before version 24, so reordering them changes how old files read.
/// </summary>
public enum ItemType : byte
{
    Weapon,
    Armour,
    Helmet,
    Necklace,
    Bracelet,
    Ring,
    Mount,
    Belt,
    Boots
}
