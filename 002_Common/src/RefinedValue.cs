/*
 * Enum stored as a byte, declaring no named values; casts accept any byte.
 */
namespace Common;

public enum RefinedValue : byte
{
}
