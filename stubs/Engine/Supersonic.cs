// Stands in for the Supersonic (rewarded video ads) SDK; a plain stand-in: after initRewardedVideo a video is always
// available, and showing it raises opened, start, end, rewarded and closed at once.
using System;
using System.Collections.Generic;

public class SupersonicError
{
    public int Code;
    public string Description;
    public override string ToString() => Code + " " + Description;
}

public class SupersonicPlacement
{
    public string PlacementName { get; }
    public string RewardName { get; }
    public int RewardAmount { get; }

    public SupersonicPlacement(string placementName, string rewardName, int rewardAmount)
    {
        PlacementName = placementName;
        RewardName = rewardName;
        RewardAmount = rewardAmount;
    }

    public override string ToString() => PlacementName + " : " + RewardName + " x" + RewardAmount;
}

public static class SupersonicEvents
{
    public static event Action onRewardedVideoInitSuccessEvent;
#pragma warning disable CS0414 // never raised here: init always succeeds
    public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
#pragma warning restore CS0414
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onVideoAvailabilityChangedEvent;
    public static event Action onVideoStartEvent;
    public static event Action onVideoEndEvent;

    internal static void InitSuccess() => onRewardedVideoInitSuccessEvent?.Invoke();
    internal static void AvailabilityChanged(bool available) => onVideoAvailabilityChangedEvent?.Invoke(available);

    internal static void PlayVideo(SupersonicPlacement placement)
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onVideoStartEvent?.Invoke();
        onVideoEndEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
        onRewardedVideoAdClosedEvent?.Invoke();
    }

    // Drops every handler (handlers of destroyed components stay attached otherwise, as with the SDK).
    internal static void Clear()
    {
        onRewardedVideoInitSuccessEvent = null;
        onRewardedVideoInitFailEvent = null;
        onRewardedVideoAdOpenedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAdClosedEvent = null;
        onVideoAvailabilityChangedEvent = null;
        onVideoStartEvent = null;
        onVideoEndEvent = null;
    }
}

public class Supersonic
{
    public static Supersonic Agent { get; } = new Supersonic();

    // Recorded calls, for tests to observe.
    public static List<string> Calls = new List<string>();
    public static List<string> ShownPlacements = new List<string>();

    bool videoReady;

    public void start() { Calls.Add("start"); }

    public void initRewardedVideo(string appKey, string userId)
    {
        Calls.Add("initRewardedVideo " + appKey + " " + userId);
        videoReady = true;
        SupersonicEvents.InitSuccess();
        SupersonicEvents.AvailabilityChanged(true);
    }

    public bool isRewardedVideoAvailable() => videoReady;

    public void showRewardedVideo(string placementName)
    {
        if (!videoReady) return;
        ShownPlacements.Add(placementName);
        SupersonicEvents.PlayVideo(new SupersonicPlacement(placementName, "Virtual Item", 1));
    }

    public void validateIntegration() { Calls.Add("validateIntegration"); }

    // For tests: forget every handler, call and the loaded video.
    public static void ResetForTest()
    {
        SupersonicEvents.Clear();
        Calls.Clear();
        ShownPlacements.Clear();
        Agent.videoReady = false;
    }
}
