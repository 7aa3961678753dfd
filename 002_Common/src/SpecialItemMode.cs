namespace Common;

/// <summary>
/// Stored as a short. None is 0; a ring with any other value gains NoWeddingRing in files
/// before version 70.
/// </summary>
public enum SpecialItemMode : short
{
    None
}
