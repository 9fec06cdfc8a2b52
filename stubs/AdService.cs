// Stand-in for the ad service (Global, IAS, FOG2.Events): no network, ads are blank textures.
using System;
using UnityEngine;
using FOG2.Events;

namespace FOG2.Events {
	public class AdInfo {
		public string SlotId;
	}

	public class EventAdArgs : EventArgs {
		public AdInfo AdInfo;
		public Texture2D Image;
	}
}

public static class IAS {
	public static EventHandler<EventAdArgs> OnAdReceived;
}

public class Global : MonoBehaviour {
	public static Global myInstance;
	public static bool hasInterstitial, hasInHouseAd;
	static Texture2D inHouseAd;
	public Texture2D defaultAd;
	public Action OnAdExit;

	void Awake() {
		myInstance = this;
	}

	public static void LoadInterstitial(int slot) {
		print("Interstitial loaded for slot " + slot);
		hasInterstitial = true;
	}
	public static void ShowInterstitial() {
		if(!hasInterstitial) {
			return;
		}
		print("Interstitial shown");
		hasInterstitial = false;
		myInstance.OnAdExit?.Invoke();
	}

	public static void LoadInHouse(int id) {
		inHouseAd = new Texture2D(256, 256) { name = "inhouse" + id };
		hasInHouseAd = true;
		IAS.OnAdReceived?.Invoke(myInstance, new EventAdArgs { AdInfo = new AdInfo { SlotId = id.ToString() }, Image = inHouseAd });
	}
	public static bool drawInHouseAd(Rect rect, bool shownBefore) {
		if(!hasInHouseAd) {
			LoadInHouse(1);
		}
		GUI.DrawTexture(rect, inHouseAd);
		return true;
	}

	public static void moreGames() {
		print("More games page opens");
	}
	public static void OnPlayerFailed(Vector3 position) {
		print("Player failed at " + position);
	}

	public static Texture2D clone(Texture2D texture) {
		return new Texture2D(texture.width, texture.height) { name = texture.name };
	}
	public static void borderLabel(Rect rect, string text, Color borderColor, int width, GUIStyle style) {
		GUI.Label(rect, text, style);
	}
}
