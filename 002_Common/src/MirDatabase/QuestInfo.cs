using System;

namespace Common.MirDatabase
{
    /// <summary>
    /// With SameFinishNPC the quest is handed in at NPCId, where it was taken; FinishNPCId is
    /// always a finish NPC.
    /// </summary>
    public class QuestInfo
    {
        public QuestType Type { get; set; }
        public Guid NPCId { get; set; }
        public Guid FinishNPCId { get; set; }
        public bool SameFinishNPC { get; set; }
    }
}
