// Stands in for the Play Games plugin (PlayGamesPlatform, local user, events, achievements, player stats); a plain stand-in:
// sign-in always succeeds and is remembered in PlayerPrefs until SignOut.
using System;
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes { Success = 0, SignInRequired = 4 }

    public class PlayerStats
    {
        // No churn estimate exists here: reads 0 (no risk known).
        public float ChurnProbability { get; internal set; }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        internal const string SignedInKey = "playgames_standin_signed_in";

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        // Recorded calls, for tests to observe.
        public static List<string> IncrementedEvents = new List<string>();   // "eventId+steps"
        public static List<string> ReportedProgress = new List<string>();    // "achievementId=progress"
        public static int AchievementsUIShown;

        public PlayGamesLocalUser localUser { get; } = new PlayGamesLocalUser();
        public EventsClient Events { get; } = new EventsClient();

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = localUser.authenticated;
            if (ok) ReportedProgress.Add(achievementID + "=" + progress.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (callback != null) callback(ok);
        }

        /// <summary>
        /// Only counts and logs in this stub; the Play Games plugin opens the achievements screen.
        /// </summary>
        public void ShowAchievementsUI()
        {
            AchievementsUIShown++;
            Debug.Log("PlayGames: achievements UI shown");
        }

        public void SignOut()
        {
            PlayerPrefs.DeleteKey(SignedInKey);
            PlayerPrefs.Save();
        }
    }

    public class EventsClient
    {
        public void IncrementEvent(string eventId, uint stepsToIncrement)
        {
            PlayGamesPlatform.IncrementedEvents.Add(eventId + "+" + stepsToIncrement);
        }
    }

    public class PlayGamesLocalUser
    {
        public bool authenticated => PlayerPrefs.GetInt(PlayGamesPlatform.SignedInKey, 0) == 1;

        /// <summary>
        /// Unlike the Play Games plugin, whose sign-in can fail, this stub always marks the user
        /// signed in and calls back true.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            PlayerPrefs.SetInt(PlayGamesPlatform.SignedInKey, 1);
            PlayerPrefs.Save();
            if (callback != null) callback(true);
        }

        public void GetStats(Action<CommonStatusCodes, PlayerStats> callback)
        {
            var rc = authenticated ? CommonStatusCodes.Success : CommonStatusCodes.SignInRequired;
            callback(rc, new PlayerStats());
        }
    }
}
