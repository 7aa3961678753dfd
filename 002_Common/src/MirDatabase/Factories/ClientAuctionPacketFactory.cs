/*
 * Converts a ClientAuction to and from a binary stream as a 16-byte auction Guid, the item through
 * the injected UserItem factory, the seller string, a 32-bit price and the consignment date.
 * ToWriter writes the fields in the order FromReader reads them, so both must change together.
 */
using System;
using System.IO;

namespace Common.MirDatabase.Factories
{
    public class ClientAuctionPacketFactory : IPacketFactory<ClientAuction>
    {
        private readonly IPacketFactory<UserItem> _userItemFactory;

        public ClientAuctionPacketFactory(IPacketFactory<UserItem> userItemFactory)
        {
            _userItemFactory = userItemFactory;
        }

        public ClientAuction FromReader(BinaryReader reader, int version = int.MaxValue,
            int customVersion = int.MaxValue)
        {
            return new ClientAuction
            {
                AuctionId = new Guid(reader.ReadBytes(16)),
                Item = _userItemFactory.FromReader(reader),
                Seller = reader.ReadString(),
                Price = reader.ReadUInt32(),
                ConsignmentDate = DateTime.FromBinary(reader.ReadInt64())
            };
        }

        public void ToWriter(ClientAuction entity, BinaryWriter writer)
        {
            writer.Write(entity.AuctionId.ToByteArray());
            _userItemFactory.ToWriter(entity.Item, writer);
            writer.Write(entity.Seller);
            writer.Write(entity.Price);
            // ToBinary keeps the DateTime Kind, which FromBinary restores on read.
            writer.Write(entity.ConsignmentDate.ToBinary());
        }
    }
}
