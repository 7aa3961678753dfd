/*
 * Converts a ClientRecipeInfo to and from a binary stream: the result item, then a 32-bit
 * ingredient count, then that many ingredients, each item handled by the injected UserItem
 * factory.
 */
using System.Collections.Generic;
using System.IO;

namespace Common.MirDatabase.Factories
{
    public class ClientRecipeInfoPacketFactory : IPacketFactory<ClientRecipeInfo>
    {
        private readonly IPacketFactory<UserItem> _userItemFactory;

        public ClientRecipeInfoPacketFactory(IPacketFactory<UserItem> userItemFactory)
        {
            _userItemFactory = userItemFactory;
        }

        public ClientRecipeInfo FromReader(BinaryReader reader, int version = int.MaxValue,
            int customVersion = int.MaxValue)
        {
            var item = _userItemFactory.FromReader(reader);
            // The count decides how many items follow; zero or a negative value gives an empty
            // ingredient list.
            var count = reader.ReadInt32();

            var ingredients = new List<UserItem>();
            for (var i = 0; i < count; i++) ingredients.Add(_userItemFactory.FromReader(reader));

            return new ClientRecipeInfo
            {
                Item = item,
                Ingredients = ingredients
            };
        }

        public void ToWriter(ClientRecipeInfo entity, BinaryWriter writer)
        {
            _userItemFactory.ToWriter(entity.Item, writer);

            // Written before the ingredients because FromReader needs it to know how many items to
            // read.
            writer.Write(entity.Ingredients.Count);
            foreach (var ingredient in entity.Ingredients) _userItemFactory.ToWriter(ingredient, writer);
        }
    }
}
