/*
 * Leaderboard query scopes: three global time windows, then one friends-only all-time scope.
 */
using GooglePlayGames.BasicApi;

public enum LeaderboardScope {
    GlobalAllTime,
    GlobalWeek,
    GlobalDay,
    FriendsAllTime,
};
