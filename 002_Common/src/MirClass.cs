/*
 * Byte-backed enum with no named members; any byte value casts to it.
 */
namespace Common;

public enum MirClass : byte
{
}
