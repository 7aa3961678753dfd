/*
 * Byte-sized enum without named members, so every value comes from a cast.
 */
namespace Common;

public enum RequiredClass : byte
{
}
