/*
 * Converts a GuildStorageItem to and from a binary stream as the item, handled by the injected
 * UserItem factory, followed by the 16 bytes of the character Id.
 */
using System;
using System.IO;

using Common.Structs;
using Common.Structs.Ids;

namespace Common.MirDatabase.Factories
{
    public class GuildStorageItemFactory : IPacketFactory<GuildStorageItem>
    {
        private readonly IPacketFactory<UserItem> _userItemFactory;

        public GuildStorageItemFactory(IPacketFactory<UserItem> userItemFactory)
        {
            _userItemFactory = userItemFactory;
        }

        public GuildStorageItem FromReader(BinaryReader reader, int version = int.MaxValue,
            int customVersion = int.MaxValue)
        {
            return new GuildStorageItem
            {
                Item = _userItemFactory.FromReader(reader),
                CharacterId = (Id<Character>)new Guid(reader.ReadBytes(16))
            };
        }

        public void ToWriter(GuildStorageItem guildStorageItem, BinaryWriter writer)
        {
            _userItemFactory.ToWriter(guildStorageItem.Item, writer);
            // The Id is cast to Guid to get its 16 bytes, which FromReader turns back with a cast
            // to Id<Character> after reading the item.
            writer.Write(((Guid)guildStorageItem.CharacterId).ToByteArray());
        }
    }
}
