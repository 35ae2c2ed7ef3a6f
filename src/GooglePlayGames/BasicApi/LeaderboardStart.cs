/*
 * Where a leaderboard listing starts, at top scores or around the player; numbered from one.
 */
namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart {
        TopScores = 1,
        PlayerCentered = 2,
    }
}
