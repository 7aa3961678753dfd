namespace Common.MirDatabase
{
    /// <summary>
    /// A player's state on one quest. QuestInfo may be null.
    /// </summary>
    public class ClientQuestProgress
    {
        public QuestInfo QuestInfo { get; set; }
        public bool Taken { get; set; }
        public bool Completed { get; set; }
    }
}
