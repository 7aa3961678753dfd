namespace Common;

/// <summary>
/// None is 0, the set of files before version 17.
/// </summary>
public enum ItemSet : byte
{
    None
}
