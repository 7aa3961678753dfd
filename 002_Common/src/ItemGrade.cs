namespace Common;

/// <summary>
/// None is 0, the grade of files before version 40.
/// </summary>
public enum ItemGrade : byte
{
    None
}
