/*
 * Signs the player in to Google Play Games at start-up and shows the high-score leaderboard on
 * request.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

public class PlayGameServices : MonoBehaviour {
	static System.Action<bool> firstCallback = null;
	static System.Action<bool> secondCallback = null;

	// Use this for initialization
	void Start () {
		// A default configuration is built and Play Games becomes the active Social platform
		// before signing in. The sign-in result is only logged.
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder ()
			.Build();
		
		PlayGamesPlatform.InitializeInstance (config);
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate ((bool success) => {
			if (success)
			{
				Debug.Log("You've successfully logged in");
			}
			else 
			{
				Debug.Log("Login failed for some reason");
			}});
	}
	public void OpenLeaderboard() {
		if (Social.localUser.authenticated) {
			PlayGamesPlatform.Instance.ShowLeaderboardUI (CONSTANTSCLASS.leaderboard_highscore);
		} else {
			// When not signed in, sign-in is tried first, and the leaderboard is shown only if it
			// succeeds.
			Social.localUser.Authenticate((bool success) => {
				if (success)
				{
					PlayGamesPlatform.Instance.ShowLeaderboardUI (CONSTANTSCLASS.leaderboard_highscore);
				}});
		}
	}
}
