/*
 * Internal token source: email and access token are returned directly, an ID token for a server
 * client ID arrives through a callback, and a rationale string can be set.
 */
using System;

namespace GooglePlayGames
{
    internal interface TokenClient
    {
        string GetEmail();

        string GetAccessToken();

        void GetIdToken(
            string serverClientId,
            Action<string> idTokenCallback);

        void SetRationale(string rationale);
    }
}
