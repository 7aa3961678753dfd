/*
 * Awakening kinds backed by a byte, with None as the default value 0.
 */
namespace Common;

public enum AwakeType : byte
{
    None,
    DC,
    MC,
    SC,
    AC,
    MAC,
    HPMP
}
