/*
 * Holds one auction listing: its id, owned item, seller, price and consignment time.
 */
using System;

namespace Common.MirDatabase
{
    public class ClientAuction
    {
        public Guid AuctionId { get; set; }
        public UserItem Item { get; set; }
        public string Seller { get; set; }
        public uint Price { get; set; }
        public DateTime ConsignmentDate { get; set; }
    }
}
