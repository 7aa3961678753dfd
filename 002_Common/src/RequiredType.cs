/*
 * Byte-backed enum declaring no members; any byte value casts to it.
 */
namespace Common;

public enum RequiredType : byte
{
}
