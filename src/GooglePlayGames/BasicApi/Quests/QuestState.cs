namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>
    /// An interface representing a quest state. of the quest.
    /// The values in this enumeration may be cached on the client and must
    /// not ever be altered nor reordered nor should be ever deleted.
    /// </summary>
    public enum QuestState
    {
        /// <summary> When the quest is newly created, before the quest has been started (begins_at not reached) </summary>
        Upcoming = 1,
        /// <summary> Quest has started, but has not been accepted yet by the player. </summary>
        Open = 2,
        /// <summary> Quest has been accepted by the player, but still in progress</summary>
        Accepted = 3,
        /// <summary> Quest has been completed, but not expired</summary>
        Completed = 4,
        /// <summary> Quest is expired</summary>
        Expired = 5,
        /// <summary> Constraints were not met. So impossible to complete quest</summary>
        Failed = 6
    };
}
