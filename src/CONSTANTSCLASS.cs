/*
 * Holds string identifiers for achievements and a high-score leaderboard as compile-time
 * constants, so other code refers to them by name.
 */
using UnityEngine;

public static class CONSTANTSCLASS  {

	public const string achievement_complete_100_levels = "ACHIEVEMENT_COMPLETE_100_LEVELS_ID";
	public const string achievement_complete_first_level = "ACHIEVEMENT_COMPLETE_FIRST_LEVEL_ID";
	public const string achievement_power_up = "ACHIEVEMENT_POWER_UP_ID";
	public const string achievement_complete_10_levels = "ACHIEVEMENT_COMPLETE_10_LEVELS_ID";
	public const string leaderboard_highscore = "LEADERBOARD_HIGHSCORE_ID";
	public const string achievement_complete_50_levels = "ACHIEVEMENT_COMPLETE_50_LEVELS_ID";


}
