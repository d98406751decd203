/*
 * Declares internal state enums for loading character info and follower leaderboard data, each
 * with explicit values starting at zero.
 */
using UnityEngine;

internal enum CharacterLoadState
{
    StartReloadAllCharacterInfo = 0,
    StartLoadCharacterInfo = 1,
    PendingReloadingAllInfo = 2,
    PendingLoadingCharacterInfo = 3,
    PendingRequests = 4
}

internal enum FollowerLeaderboardLoadState
{
    StartReloadAllLeaderboardInfo = 0,
    StartLoadLeaderboardInfo = 1,
    PendingReloadingAllLeaderboardInfo = 2,
    PendingLeaderboardRequests = 3
}
