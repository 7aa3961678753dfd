/*
 * Turns trade failures into string keys, grouped into five nested classes: Complete, Request,
 * Deposit, Retrieve and AddGold. Each class has a private constructor that prefixes its argument
 * with "Error.Trade.", the class name and a dot, and exposes one static property per failure.
 * Every property access builds a fresh object, so two reads of the same property are equal only by
 * Value, not by reference. Because Value has a public setter, changing it affects only that one
 * instance.
 */
namespace Common.Errors
{
    public class Trade
    {
        public class Complete
        {
            /// <summary>
            /// Only these static properties can call the private constructor. For example,
            /// Complete.PartnerOutOfRange.Value is "Error.Trade.Complete.PartnerOutOfRange".
            /// </summary>
            Complete(string value) { Value = $"Error.Trade.Complete.{value}"; }
            public string Value { get; set; }
            public static Complete NoTradeInProgress => new("NoTradeInProgress");
            public static Complete NoRoomForItems => new("NoRoomForItems");
            public static Complete PartnerNoRoomForItems => new("PartnerNoRoomForItems");
            public static Complete PartnerOutOfRange => new("PartnerOutOfRange");
        }
        public class Request
        {
            /// <summary>
            /// Request.PartnerOutOfRange yields "Error.Trade.Request.PartnerOutOfRange". The prefix
            /// keeps it distinct from the same-named member in Complete.
            /// </summary>
            Request(string value) {Value = $"Error.Trade.Request.{value}";}
            public string Value { get; set; }
            public static Request AlreadyTrading => new("AlreadyTrading");
            public static Request NotFacingAnyone => new("NotFacingAnyone");
            public static Request CannotTradeWithSelf => new("CannotTradeWithSelf");
            public static Request PlayerIsDead => new("PlayerIsDead");
            public static Request PartnerHasPendingTradeInvite => new("PartnerHasPendingTradeInvite");
            public static Request PartnerDisallowsTrade => new("PartnerDisallowsTrade");
            public static Request PartnerOutOfRange => new("PartnerOutOfRange");
            public static Request PartnerAlreadyTrading => new("PartnerAlreadyTrading");
            public static Request PartnerNotFound => new("PartnerNotFound");
        }
        public class Deposit
        {
            /// <summary>
            /// InvalidMove here gives "Error.Trade.Deposit.InvalidMove". This differs from
            /// Retrieve's key because the class name is part of the prefix.
            /// </summary>
            Deposit(string value) {Value = $"Error.Trade.Deposit.{value}";}
            public string Value { get; set; }
            public static Deposit NoTradeInProgress => new("NoTradeInProgress");
            public static Deposit NoItemInSlot => new("NoItemInSlot");
            public static Deposit ItemCannotBeTraded => new("ItemCannotBeTraded");
            public static Deposit RentedItemCannotBeTraded => new("RentedItemCannotBeTraded");
            
            public static Deposit InvalidMove => new("InvalidMove");
            
            public static Deposit TradeInventoryCannotAcceptItem => new("TradeInventoryCannotAcceptItem");
        }
        public class Retrieve
        {
            Retrieve(string value) {Value = $"Error.Trade.Retrieve.{value}";}
            public string Value { get; set; }
            public static Retrieve InvalidMove => new("InvalidMove");
            public static Retrieve TooHeavy => new("TooHeavy");
            
        }
        public class AddGold
        {
            /// <summary>
            /// AddGold follows the same pattern as the other classes. For example, NotEnoughGold
            /// gives "Error.Trade.AddGold.NotEnoughGold".
            /// </summary>
            AddGold(string value) {Value = $"Error.Trade.AddGold.{value}";}
            public string Value { get; set; }
            public static AddGold NoTradeInProgess => new("NoTradeInProgess");
            public static AddGold NotEnoughGold => new("NotEnoughGold");
            public static AddGold MaxGoldReached => new("MaxGoldReached");
        }
    }
}
