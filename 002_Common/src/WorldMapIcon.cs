/*
 * Enum stored as one byte with no named members; casts accept any byte.
 */
namespace Common;

public enum WorldMapIcon : byte
{
}
