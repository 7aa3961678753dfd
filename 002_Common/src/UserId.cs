/*
 * Pairs a user's Guid with a name, both starting out empty.
 */
using System;

namespace Common
{
    public class UserId
    {
        public Guid Id = Guid.Empty;
        public string UserName = "";
    }
}
