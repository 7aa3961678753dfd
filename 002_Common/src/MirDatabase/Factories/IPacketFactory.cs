using System.IO;

namespace Common.MirDatabase.Factories
{
    /// <summary>
    /// Binary codec for T. The default versions read the newest layout, the one ToWriter writes.
    /// </summary>
    public interface IPacketFactory<T>
    {
        T FromReader(BinaryReader reader, int version = int.MaxValue, int customVersion = int.MaxValue);
        void ToWriter(T entity, BinaryWriter writer);
    }
}
