namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>
    /// The return type for an attempt to accept a quest.
    /// </summary>
    public enum QuestAcceptStatus
    {
        /// <summary> quest was accepted </summary>
        Success = 0,
        /// <summary> Input was invalid. </summary>
        BadInput = 1,
        /// <summary> The service reported an error code. </summary>
        InternalError = 2,
        /// <summary> The player is not authorized to accept quests. </summary>
        NotAuthorized = 3,
        /// <summary> The request timed out. </summary>
        Timeout = 4,
        /// <summary> Quest is no longer available </summary>
        QuestNoLongerAvailable = 5,
        /// <summary> Quest is not yet started </summary>
        QuestNotStarted = 6
    };
}
