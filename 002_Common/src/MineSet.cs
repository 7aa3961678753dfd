namespace Common
{
    /// <summary>
    /// The kind of mine a MineSpot draws its stones from.
    /// </summary>
    public class MineSet
    {
    }
}
