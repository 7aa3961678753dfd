/*
 * Chat message categories stored in one byte, numbered from 0 in declaration order, eighteen in
 * all.
 */
namespace Common;

public enum ChatType : byte
{
    Normal,
    Shout,
    System,
    Hint,
    Announcement,
    Group,
    WhisperIn,
    WhisperOut,
    Guild,
    Trainer,
    LevelUp,
    System2,
    Relationship,
    Mentor,
    Shout2,
    Shout3,
    TrainerPublic,
    LineMessage
}
