namespace Common.Structs.Ids
{
    /// <summary>
    /// Tags Id&lt;Character&gt; as a character's id; it holds no data.
    /// </summary>
    public class Character
    {
    }
}
