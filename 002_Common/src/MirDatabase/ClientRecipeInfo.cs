/*
 * Holds a recipe's result item and its list of ingredient items.
 */
using System.Collections.Generic;

namespace Common.MirDatabase
{
    public class ClientRecipeInfo
    {
        public UserItem Item { get; set; }
        public List<UserItem> Ingredients { get; set; }
    }
}
