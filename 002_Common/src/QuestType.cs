namespace Common;

/// <summary>
/// Picks the icon colour: General and Repeatable yellow, Daily blue, Story green.
/// </summary>
public enum QuestType : byte
{
    General,
    Repeatable,
    Daily,
    Story
}
