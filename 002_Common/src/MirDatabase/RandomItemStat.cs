/*
 * Holds the byte settings of a random-stat table, serialized to JSON and tagged with MessagePack
 * keys 0 to 67. After the Id, each stat takes three consecutive keys in the order Chance,
 * StatChance, MaxStat, covering durability, the five Max stats, accuracy, agility, HP, MP, the
 * resists, recoveries, critical values, freeze, poison attack, attack speed and luck; CurseChance
 * stands alone at the end. All members are public byte fields, each 0 to 255, and the class holds
 * no logic that reads them.
 */
using MessagePack;
using Newtonsoft.Json;

namespace Common.MirDatabase
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RandomItemStat
    {
        /// <summary>
        /// A byte, so at most 256 tables can be told apart, while ItemData points at one through an
        /// int RandomStatsId and also holds a RandomItemStat directly.
        /// </summary>
        [Key(0)] [JsonProperty] public byte Id;

        /// <summary>
        /// The n-th stat, counting from zero, takes keys 3n+1 to 3n+3: durability is 1 to 3, HP (n
        /// = 8) is 25 to 27, and luck (n = 21) is 64 to 66.
        /// </summary>
        [Key(1)] [JsonProperty] public byte MaxDuraChance;

        [Key(2)] [JsonProperty] public byte MaxDuraStatChance;

        [Key(3)] [JsonProperty] public byte MaxDuraMaxStat;

        [Key(4)] [JsonProperty] public byte MaxAcChance;

        [Key(5)] [JsonProperty] public byte MaxAcStatChance;

        [Key(6)] [JsonProperty] public byte MaxAcMaxStat;

        [Key(7)] [JsonProperty] public byte MaxMacChance;

        [Key(8)] [JsonProperty] public byte MaxMacStatChance;

        [Key(9)] [JsonProperty] public byte MaxMacMaxStat;

        [Key(10)] [JsonProperty] public byte MaxDcChance;

        [Key(11)] [JsonProperty] public byte MaxDcStatChance;

        [Key(12)] [JsonProperty] public byte MaxDcMaxStat;

        [Key(13)] [JsonProperty] public byte MaxMcChance;

        [Key(14)] [JsonProperty] public byte MaxMcStatChance;

        [Key(15)] [JsonProperty] public byte MaxMcMaxStat;

        [Key(16)] [JsonProperty] public byte MaxScChance;

        [Key(17)] [JsonProperty] public byte MaxScStatChance;

        [Key(18)] [JsonProperty] public byte MaxScMaxStat;

        [Key(19)] [JsonProperty] public byte AccuracyChance;

        [Key(20)] [JsonProperty] public byte AccuracyStatChance;

        [Key(21)] [JsonProperty] public byte AccuracyMaxStat;

        [Key(22)] [JsonProperty] public byte AgilityChance;

        [Key(23)] [JsonProperty] public byte AgilityStatChance;

        [Key(24)] [JsonProperty] public byte AgilityMaxStat;

        [Key(25)] [JsonProperty] public byte HpChance;

        [Key(26)] [JsonProperty] public byte HpStatChance;

        [Key(27)] [JsonProperty] public byte HpMaxStat;

        [Key(28)] [JsonProperty] public byte MpChance;

        [Key(29)] [JsonProperty] public byte MpStatChance;

        [Key(30)] [JsonProperty] public byte MpMaxStat;

        [Key(31)] [JsonProperty] public byte StrongChance;

        [Key(32)] [JsonProperty] public byte StrongStatChance;

        [Key(33)] [JsonProperty] public byte StrongMaxStat;

        [Key(34)] [JsonProperty] public byte MagicResistChance;

        [Key(35)] [JsonProperty] public byte MagicResistStatChance;

        [Key(36)] [JsonProperty] public byte MagicResistMaxStat;

        [Key(37)] [JsonProperty] public byte PoisonResistChance;

        [Key(38)] [JsonProperty] public byte PoisonResistStatChance;

        [Key(39)] [JsonProperty] public byte PoisonResistMaxStat;

        [Key(40)] [JsonProperty] public byte HpRecovChance;

        [Key(41)] [JsonProperty] public byte HpRecovStatChance;

        [Key(42)] [JsonProperty] public byte HpRecovMaxStat;

        [Key(43)] [JsonProperty] public byte MpRecovChance;

        [Key(44)] [JsonProperty] public byte MpRecovStatChance;

        [Key(45)] [JsonProperty] public byte MpRecovMaxStat;

        [Key(46)] [JsonProperty] public byte PoisonRecovChance;

        [Key(47)] [JsonProperty] public byte PoisonRecovStatChance;

        [Key(48)] [JsonProperty] public byte PoisonRecovMaxStat;

        [Key(49)] [JsonProperty] public byte CriticalRateChance;

        [Key(50)] [JsonProperty] public byte CriticalRateStatChance;

        [Key(51)] [JsonProperty] public byte CriticalRateMaxStat;

        [Key(52)] [JsonProperty] public byte CriticalDamageChance;

        [Key(53)] [JsonProperty] public byte CriticalDamageStatChance;

        [Key(54)] [JsonProperty] public byte CriticalDamageMaxStat;

        /// <summary>
        /// Named Freeze here; ItemData and UserItem use Freezing.
        /// </summary>
        [Key(55)] [JsonProperty] public byte FreezeChance;

        [Key(56)] [JsonProperty] public byte FreezeStatChance;

        [Key(57)] [JsonProperty] public byte FreezeMaxStat;

        [Key(58)] [JsonProperty] public byte PoisonAttackChance;

        [Key(59)] [JsonProperty] public byte PoisonAttackStatChance;

        [Key(60)] [JsonProperty] public byte PoisonAttackMaxStat;

        /// <summary>
        /// Stored unsigned here, while ItemData and UserItem keep AttackSpeed and Luck as signed
        /// bytes.
        /// </summary>
        [Key(61)] [JsonProperty] public byte AttackSpeedChance;

        [Key(62)] [JsonProperty] public byte AttackSpeedStatChance;

        [Key(63)] [JsonProperty] public byte AttackSpeedMaxStat;

        [Key(64)] [JsonProperty] public byte LuckChance;

        [Key(65)] [JsonProperty] public byte LuckStatChance;

        [Key(66)] [JsonProperty] public byte LuckMaxStat;

        /// <summary>
        /// The only stat with a single setting, at key 67; new fields with keys above 67 leave the
        /// existing keys' positions as they are.
        /// </summary>
        [Key(67)] [JsonProperty] public byte CurseChance;
    }
}
