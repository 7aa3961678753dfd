/*
 * Turns hero equip failures into string keys. The nested EquipItem class exposes one static
 * property per failure, and each property returns an object whose Value is the prefix
 * "Error.Hero.EquipItem." followed by that property's name. For example, NoHero gives
 * "Error.Hero.EquipItem.NoHero".
 */
namespace Common.Errors
{
    public class Heroes
    {
        public class EquipItem
        {
            /// <summary>
            /// The constructor is private, so instances come only from the static properties below.
            /// Each property builds a new object on every access, so compare errors by Value, not
            /// by reference.
            /// </summary>
            EquipItem(string value) { Value = $"Error.Hero.EquipItem.{value}"; }
            public string Value { get; set; }

            public static EquipItem OverHandWeight => new("OverHandWeight");
            public static EquipItem OverWearWeight => new("OverWearWeight");
            public static EquipItem NoHero => new("NoHero");
            public static EquipItem RequiresLevel => new("RequiresLevel");
            public static EquipItem WrongSlotType => new("WrongSlotType");
            public static EquipItem WrongGender => new("WrongGender");
            public static EquipItem WrongClass => new("WrongClass");
            public static EquipItem RequiresAC => new("RequiresAC");
            public static EquipItem RequiresDC => new("RequiresDC");
            public static EquipItem RequiresSC => new("RequiresSC");
            public static EquipItem RequiresMC => new("RequiresMC");
            public static EquipItem RequiresMAC => new("RequiresMAC");
            public static EquipItem SoulBoundToOtherPlayer => new("SoulBoundToOtherPlayer");
            public static EquipItem CannotRemoveWeddingRing => new("CannotRemoveWeddingRing");
            public static EquipItem InvalidMove  => new("InvalidMove");
        }
    }
}
