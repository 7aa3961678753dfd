/*
 * Chooses a quest marker icon from a quest's progress, optionally as seen at a given NPC. Colour
 * follows the quest type; an untaken quest gets an exclamation, a taken or completed one a
 * question mark, white unless completed and finished at this NPC.
 */
using System;

namespace Common.MirDatabase.Resolvers
{
    public class QuestIconResolver
    {
        public QuestIcon GetQuestIcon(ClientQuestProgress questProgress, Guid? atNpcId = null)
        {
            // A quest with no QuestInfo is handled as General.
            var questType = questProgress.QuestInfo?.Type ?? QuestType.General;
            var completed = questProgress.Completed;
            var taken = questProgress.Taken;
            var isFinish = false;
            var questInfo = questProgress.QuestInfo;

            // This NPC finishes the quest if it is the finish NPC, or if it is the start NPC and
            // the quest finishes where it started; with no NPC given, isFinish stays false.
            // Example: a completed Daily quest gives QuestionBlue at its finish NPC and
            // QuestionWhite elsewhere.
            if (atNpcId.HasValue && questInfo != null)
            {
                if (questInfo.NPCId.Equals(atNpcId) && questInfo.SameFinishNPC)
                    isFinish = true;

                if (questInfo.FinishNPCId.Equals(atNpcId))
                    isFinish = true;
            }

            return questType switch
            {
                QuestType.General or QuestType.Repeatable => completed
                    ? isFinish ? QuestIcon.QuestionYellow : QuestIcon.QuestionWhite
                    : taken
                        ? QuestIcon.QuestionWhite
                        : QuestIcon.ExclamationYellow,
                QuestType.Daily => completed
                    ? isFinish ? QuestIcon.QuestionBlue : QuestIcon.QuestionWhite
                    : taken
                        ? QuestIcon.QuestionWhite
                        : QuestIcon.ExclamationBlue,
                QuestType.Story => completed
                    ? isFinish ? QuestIcon.QuestionGreen : QuestIcon.QuestionWhite
                    : taken
                        ? QuestIcon.QuestionWhite
                        : QuestIcon.ExclamationGreen,
                _ => QuestIcon.None
            };
        }
    }
}
