using Common.Structs;
using Common.Structs.Ids;

namespace Common.MirDatabase
{
    /// <summary>
    /// An item in guild storage with the character who put it there.
    /// </summary>
    public class GuildStorageItem
    {
        public UserItem Item { get; set; }
        public Id<Character> CharacterId { get; set; }
    }
}
