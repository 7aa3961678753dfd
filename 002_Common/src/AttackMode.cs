/*
 * Attack modes held in one byte, numbered 0 through 5 in declaration order.
 */
namespace Common;

public enum AttackMode : byte
{
    Peace,
    Group,
    Guild,
    EnemyGuild,
    RedBrown,
    All
}
