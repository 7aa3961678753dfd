namespace Common;

/// <summary>
/// None is 0, the icon of an unknown quest type.
/// </summary>
public enum QuestIcon : byte
{
    None,
    ExclamationYellow,
    ExclamationBlue,
    ExclamationGreen,
    QuestionWhite,
    QuestionYellow,
    QuestionBlue,
    QuestionGreen
}
