namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>
    /// An interface representing a quest milestone state. of the quest.
    /// The values in this enumeration may be cached on the client and must
    /// not ever be altered nor reordered nor should be ever deleted.
    /// </summary>
    public enum MilestoneState
    {
        /// <summary> When the milestone is newly created, before the player has started quest </summary>
        NotStarted = 1,
        /// <summary> When the milestone is in DB, but not yet completed by the player </summary>
        NotCompleted = 2,
        /// <summary> When the milestone is completed and has not yet been claimed by the player </summary>
        CompletedNotClaimed = 3,
        /// <summary> When the milestone is completed and has been claimed by the player </summary>
        Claimed = 4
    }
}
