/*
 * Cell attribute kinds held in one byte, numbered 0 to 3 in declaration order.
 */
namespace Common;

public enum CellAttribute : byte
{
    Walk,
    HighWall,
    LowWall,
    Fishing,
}
