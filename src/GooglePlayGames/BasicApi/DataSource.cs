/*
 * Chooses whether a read may be served from cache or must use the network.
 */
namespace GooglePlayGames.BasicApi
{
    public enum DataSource {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }
}
