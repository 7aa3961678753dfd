/*
 * Enum backed by a byte with no named values; casts accept any byte.
 */
namespace Common;

public enum RequiredGender : byte
{
}
