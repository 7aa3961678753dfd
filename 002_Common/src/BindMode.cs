/*
 * Item binding restrictions as a short-backed flag set. Each member is a distinct bit, so several
 * can be combined with |, and the highest bit used, 0x4000, still fits a positive short.
 */
using System;

namespace Common
{
    [Flags]
    public enum BindMode : short
    {
        None = 0x00,
        DontDeathdrop = 0x01,
        DontDrop = 0x02,
        DontSell = 0x04,
        DontStore = 0x08,
        DontTrade = 0x10,
        DontRepair = 0x20,
        DontUpgrade = 0x40,
        DestroyOnDrop = 0x80,
        BreakOnDeath = 0x100,
        BindOnEquip = 0x200,
        NoSRepair = 0x400,
        NoWeddingRing = 0x800,
        UnableToRent = 0x1000,
        UnableToDisassemble = 0x2000,
        DontDeathDropMonster = 0x4000,
    }
}
