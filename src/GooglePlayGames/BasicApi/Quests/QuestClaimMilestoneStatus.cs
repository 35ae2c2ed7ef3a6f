namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>
    /// The return type for an attempt to claim a quest milestone.
    /// </summary>
    public enum QuestClaimMilestoneStatus
    {
        /// <summary> milestone was claimed. </summary>
        Success = 0,
        /// <summary> Input was invalid. </summary>
        BadInput = 1,
        /// <summary> The service reported an error code. </summary>
        InternalError = 2,
        /// <summary> The player is not authorized to claim milestones. </summary>
        NotAuthorized = 3,
        /// <summary> The request timed out. </summary>
        Timeout = 4,
        /// <summary> The given milestone has already been claimed. </summary>
        MilestoneAlreadyClaimed = 5,
        /// <summary> The given milestone was not claimable. </summary>
        MilestoneClaimFailed = 6
    };
}
