// Stand-in for the Supersonic rewarded-video ads SDK. Not the maker's code; only what the game
// calls. After initRewardedVideo a video is available; showing one raises opened, start, end,
// rewarded and closed, as a watched video does.
using System;

public class SupersonicError {}

public class SupersonicPlacement {}

public static class SupersonicEvents {
	public static event Action onRewardedVideoInitSuccessEvent;
	public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<bool> onVideoAvailabilityChangedEvent;
	public static event Action onVideoStartEvent;
	public static event Action onVideoEndEvent;

	internal static void Initialized() {
		onRewardedVideoInitSuccessEvent?.Invoke();
		onVideoAvailabilityChangedEvent?.Invoke(true);
	}

	internal static void Watched(SupersonicPlacement placement) {
		onRewardedVideoAdOpenedEvent?.Invoke();
		onVideoStartEvent?.Invoke();
		onVideoEndEvent?.Invoke();
		onRewardedVideoAdRewardedEvent?.Invoke(placement);
		onRewardedVideoAdClosedEvent?.Invoke();
	}
}

public class SupersonicAgent {
	private bool videoReady;

	public void start() {}
	public void onPause() {}
	public void onResume() {}

	public void initRewardedVideo(string appKey, string userId) {
		videoReady = true;
		SupersonicEvents.Initialized();
	}

	public bool isRewardedVideoAvailable() {
		return videoReady;
	}

	public void showRewardedVideo() {
		if (videoReady) SupersonicEvents.Watched(new SupersonicPlacement());
	}

	public void showRewardedVideo(string placementName) {
		showRewardedVideo();
	}
}

public static class SupersonicMain {
	public static SupersonicAgent Agent { get; } = new SupersonicAgent();
}
