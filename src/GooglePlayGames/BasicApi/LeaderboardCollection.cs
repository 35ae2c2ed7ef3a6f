/*
 * Leaderboard collections, Public or Social, numbered from one, so default zero names none.
 */
namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardCollection
    {
        Public = 1,
        Social = 2,
    }
}
