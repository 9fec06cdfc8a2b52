/*
 * Runs a Menu/Game/Pause/Over state machine around a timed driving round. Update first freezes and
 * mutes the car, then releases it only in Game state. In Game it also shows cached ad textures,
 * checks for a fall or rollover, and ends the round on timeout. OnGUI draws the timer and the
 * camera and retry buttons during play, and a menu window in the other states. In-house ad images
 * come in through the IAS.OnAdReceived event and are stored by slot. CacheAds requests the missing
 * images one at a time, and ResetAndRepair restores the car to one of several levels.
 */
using UnityEngine;
using FOG2.Events;

public class GUIControl : MonoBehaviour {
	public GameObject world;
	public GameObject car;
	public GameObject dashboard;
	public GameObject toMakeInvisible;
	protected CarController[] carControls;
	public MobileCarController.TouchButton retry;
	public MobileCarController.TouchButton camera;
	
	/// <summary>
	/// Screen size is read at Start, so a later resize or rotation does not move the menu.
	/// </summary>
	protected Rect menuRect;
	
	protected CarDynamics dynamix;
	
	protected MeshCollider worldCollider;
	protected MeshCollider carCollider;
	protected CarCamerasController cameras;
	protected Vector3 p0;
	protected Vector3 r0;
	static public int currentCamera = 0;
	protected CarCamerasController minimap;
	protected GameState state = GameState.Menu;
	
	public Material[] ads;
	protected float timeOfPlay = 0.0f;
	public float TimeToPlay = 200;
	
	protected bool offCliff = false;
	protected bool upsideDown = false;
	protected GUIStyle timerStyle;
	
	/// <summary>
	/// Next(1,9) gives 1 to 8. Mod 8, this picks the first of three consecutive ad slots; for
	/// example, slot 7 shows indices 7, 0 and 1.
	/// </summary>
	protected int slot = new System.Random().Next(1,9);
	protected bool hasBeenShownBefore = false;
	protected bool mustLoadIAS = true;
	
	protected Texture2D[] adTextures;
	
	public Texture2D Title;
	public Texture2D TimeUpTex;
	public Texture2D PauseTex;
	
	public Font menuFont;

	// Use this for initialization
	void Start () {
		menuRect = new Rect(Screen.width * 0.05f, Screen.height * 0.05f, 
			Screen.width * 0.9f, Screen.height * 0.9f);
		
		worldCollider = world.GetComponent<MeshCollider>();
		carControls = car.GetComponentsInChildren<CarController>();
		
					
		carCollider = car.GetComponentInChildren<MeshCollider>();
		cameras = Camera.main.GetComponent<CarCamerasController>();
		
		// The car's starting pose, which a full ResetAndRepair puts back.
		p0 = carCollider.attachedRigidbody.transform.position;
		r0 = carCollider.attachedRigidbody.transform.rotation.eulerAngles;
		
		minimap = GameObject.FindWithTag("MapCamera").GetComponent<CarCamerasController>();
		
		dynamix = car.GetComponentInChildren<CarDynamics>();
		timerStyle = dashboard.GetComponent<DashBoard>().gearMonitorStyle;
		
		DisableControls();
		
		IAS.OnAdReceived += OnInHouseAd;
		
		adTextures = new Texture2D[8];
		
		if(toMakeInvisible) {
			foreach(Renderer mr in toMakeInvisible.GetComponentsInChildren<Renderer>()) {
				mr.enabled = false;
			}
		}
	}
	
	private bool canCache = false;	
	/// <summary>
	/// Requests only the first missing texture, then clears canCache, so the next request waits
	/// until OnInHouseAd delivers an image. Index 0 is requested as slot 8 because 8 % 8 maps back
	/// to 0. When all 8 are present, adIndex ends at 8 and an interstitial reload is flagged.
	/// </summary>
	protected void CacheAds() {
		
		if(!canCache) {
			return;
		}
		int adIndex = 0;
		for(adIndex = 0; adIndex < adTextures.Length; adIndex++) {
			if(!adTextures[adIndex]) {
				Global.LoadInHouse(adIndex==0?8:adIndex);
				canCache = false;
				return;
			}
		}
		
		if(adIndex >= 8) {
			mustLoadIAS = true;
			canCache = false;
		}
	}
	protected void OnInHouseAd(object sender, EventAdArgs args) {
		print ("GUI control says InHouseReceived");
		// The slot id is reduced mod 8, so slot 8 fills index 0.
		int index = int.Parse(args.AdInfo.SlotId)%8;
		adTextures[index] = Global.clone(args.Image);
		canCache = true;
		if(state == GameState.Game) {
			CacheAds();
		}
	}
	
	protected bool fallOffCliffReported = false;
	// Update is called once per frame
	
	public void Update () {
		
		// Each frame starts from the default ad; in Game state, cached textures replace it further
		// down.
		ads[0].mainTexture = Global.myInstance.defaultAd;
    	ads[1].mainTexture = Global.myInstance.defaultAd;
    	ads[2].mainTexture = Global.myInstance.defaultAd;

		Global.myInstance.OnAdExit = OnAdExit;

		
		if(mustLoadIAS) {
    		Global.LoadInterstitial(slot);
    		mustLoadIAS = false;
    	}

		KeysAndOtherInput();
		// The car is frozen and silent by default; only the Game branch below releases it, so
		// physics stays stopped in Menu, Pause and Over.
		carCollider.attachedRigidbody.isKinematic = true;
		AudioListener.volume = 0;
		
		
		if(state != GameState.Game) {
			DisableControls();
			return;
		}
		
		
		CacheAds();
		if(adTextures[slot%8]) {
        	ads[0].mainTexture = adTextures[slot%8];
	    }
	    if(adTextures[(slot+1)%8]) {
	        ads[1].mainTexture = adTextures[(slot+1)%8];
	    }
	    if(adTextures[(slot+2)%8]) {
	        ads[2].mainTexture = adTextures[(slot+2)%8];
	    }
		
		minimap.gameObject.SetActive(true);
		carCollider.attachedRigidbody.isKinematic = false;
		AudioListener.volume = 1;
		
		offCliff = CarIsOffACliff();
		if(offCliff) {
			// The failure is reported once per fall; ResetAndRepair clears the flag.
			if(!fallOffCliffReported) {
				Global.OnPlayerFailed(carCollider.attachedRigidbody.transform.position);
				fallOffCliffReported = true;
			}
			DisableControls();
		}
		upsideDown = CarIsUpsideDown();
		
		CheckGameFlow();

	}

	public void OnGUI() {
		
		switch(state) {
		case GameState.Game:
			Rect timeRect = new Rect(Screen.width * 0.3f, Screen.height * 0.05f, Screen.width * 0.4f, Screen.height * 0.1f);
			
			//Taking care of timer GUI.
				int currFontSize = timerStyle.fontSize;
				// timerStyle is the dashboard's gear style object, so its settings are saved here
				// and restored after drawing; otherwise the dashboard would keep the timer's look.
				TextAnchor currAlignment = timerStyle.alignment;
				Color currColor = timerStyle.normal.textColor;
			timerStyle.normal.textColor = Color.white;
			timerStyle.fontSize = (int)(Screen.height * 0.05);
			timerStyle.alignment = TextAnchor.UpperCenter;
		
			// The remaining time is TimeToPlay minus the time since the round started, truncated.
			// For example, 200 - (80.7 - 50) gives 169.
			Global.borderLabel(timeRect,(int)(TimeToPlay-Time.time+timeOfPlay)+" seconds remaining",Color.black,2,timerStyle);
			
				timerStyle.normal.textColor = currColor;
				timerStyle.fontSize = currFontSize;
				timerStyle.alignment = currAlignment;
			//Done with timer GUI.
			
			if(dashboard.activeInHierarchy && minimap.gameObject.activeInHierarchy) {
			camera.draw();
			if(GUI.Button(camera.getActualRect(),string.Empty,GUIStyle.none)) {
					currentCamera = cameras.SwitchCamera();
					print("Current camera: " + GUIControl.currentCamera);
				}
			retry.draw();
			if(GUI.Button(retry.getActualRect(),string.Empty,GUIStyle.none)) {
				ResetAndRepair();	
			}
			break;
			} else {
				
				// When the dashboard or minimap is hidden, as after a fall, the buttons are drawn
				// at adjusted positions. Retrying here can also pause the game for an interstitial
				// if the car went off a cliff.
				Rect crect = camera.getActualRect();
				Rect rrect = retry.getActualRect();
				
				crect.y = rrect.y;
				rrect.x = rrect.y;
				
				GUI.DrawTexture(crect,camera.texture);
				if(GUI.Button(crect,string.Empty,GUIStyle.none)) {
					currentCamera = cameras.SwitchCamera();
					print ("Current camera: " + GUIControl.currentCamera);
				}
				GUI.DrawTexture(rrect,retry.texture);
				if(GUI.Button(rrect,string.Empty,GUIStyle.none)) {
					ResetAndRepair();
					if(offCliff && Global.hasInterstitial) {
						state = GameState.Pause;
						Global.ShowInterstitial();
						AudioListener.volume = 0;
					}
				}
			}
			break;
		default:
			// MenuPopup draws the window's contents for each non-Game state.
			menuRect = GUI.Window(0,menuRect,MenuPopup,string.Empty);
		break;
		}
	}

	public void MenuPopup(int id) {

		float pad = menuRect.height * 0.05f;

		// The main button sits right of center. The quit/continue button is placed one pad above
		// it, "More Games" one pad below, and a square message image above the quit button.
		Rect buttonRect = new Rect(menuRect.center.x + 0.1f * menuRect.width, 
			menuRect.center.y, 0.3f*menuRect.width,menuRect.height*0.15f);
		Rect moreButtonRect = new Rect(buttonRect.xMin, buttonRect.yMax+pad,
			buttonRect.width,buttonRect.height);
		Rect quitButtonRect = new Rect(buttonRect.xMin,buttonRect.yMin-pad-buttonRect.height,
			buttonRect.width,buttonRect.height);
		Rect pauseMessageRect = new Rect(quitButtonRect.center.x - quitButtonRect.width/4, 
			quitButtonRect.yMin - pad - quitButtonRect.width/2,quitButtonRect.width/2,
			quitButtonRect.width/2);
		Rect fullTitleRect = new Rect(menuRect.xMin, 0, menuRect.width * 0.9f,
			((float)Title.height/Title.width)*menuRect.width*0.9f);
		Rect fullTitleRectPause = new Rect(0, menuRect.yMin/2, menuRect.width * 0.7f,
			((float)Title.height/Title.width)*menuRect.width*0.7f);

		GUI.skin.button.font = menuFont;

		// The font size scales with button height and screen aspect. For a 100-pixel button at
		// 16:9, 100/3*1.778/1.6 gives 37.
		GUI.skin.button.fontSize = (int)(buttonRect.height/3*((float)Screen.width/Screen.height)/1.6f);

		switch(state) {
		case GameState.Menu:
			GUI.DrawTexture(fullTitleRect,Title);
			if(GUI.Button(buttonRect,"Play!")) {
				state = GameState.Game;
				ResetAndRepair();
				timeOfPlay = Time.time;
				// A fresh slot each round changes which three cached ads are shown.
				slot = new System.Random().Next(1,9);
				print ("Slot is now " + slot);
				Global.ShowInterstitial();
			}
			break;
		case GameState.Pause:
			GUI.DrawTexture(fullTitleRectPause,Title);
			GUI.DrawTexture(pauseMessageRect,PauseTex);
			if(GUI.Button(quitButtonRect,"Continue!")) {
				state = GameState.Game;
				// Restore keeps the car's position and rotation; it only zeroes the velocities and
				// turns the controls back on.
				ResetAndRepair(RestorationType.Restore);
				mustLoadIAS = true;
				timeOfPlay = Time.time;
				slot = new System.Random().Next(1,9);
				print ("Slot is now " + slot);
			}
			if(GUI.Button(buttonRect,"Quit")) {
				Application.Quit();
			}
			break;
		case GameState.Over:
			GUI.DrawTexture(fullTitleRectPause,Title);
			GUI.DrawTexture(pauseMessageRect,TimeUpTex);
			if(GUI.Button(quitButtonRect,"Play Again!")) {
				state = GameState.Game;
				ResetAndRepair();
				timeOfPlay = Time.time;
				mustLoadIAS = true;
				slot = new System.Random().Next(1,9);
				print ("Slot is now " + slot);
			}
			if(GUI.Button(buttonRect,"Quit")) {
				Application.Quit();
			}
			break;
		default:
		break;
		}
		
		if(GUI.Button(moreButtonRect,"More Games")) {
			print ("Moar Gamez!");
			Global.moreGames();
		}
		
		// The ad is a square at the lower left, sized from the menu width and scaled by 1.6 over
		// the aspect ratio.
		Rect adRect = new Rect(0.1f*menuRect.width/2,menuRect.height - 0.9f*menuRect.width/2*1.6f/((float)Screen.width/Screen.height),
			0.8f*menuRect.width/2*1.6f/((float)Screen.width/Screen.height),
			0.8f*menuRect.width/2*1.6f/((float)Screen.width/Screen.height));
		// The shown flag is passed in and replaced by the returned value.
		hasBeenShownBefore = Global.drawInHouseAd(adRect,hasBeenShownBefore);
		
	}

	protected void KeysAndOtherInput()
	{
		if(Input.GetKeyUp(KeyCode.R)) {
			ResetAndRepair();	
		}

		// Escape quits from the menu; from any other state it returns to the menu with a full
		// reset.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(state == GameState.Menu) {
				Application.Quit();
			} else {
				state = GameState.Menu;
				ResetAndRepair();
				carCollider.attachedRigidbody.isKinematic = true;
				AudioListener.volume = 0;
				Global.hasInHouseAd = false;
				mustLoadIAS = true;
			}
		}
		// A hidden dashboard, as after falling off a cliff, keeps the minimap and driving controls
		// off until ResetAndRepair shows it again.
		if(!dashboard.activeInHierarchy) {
		minimap.gameObject.SetActive(false);
		foreach(CarController cc in carControls) {
			cc.enabled = false;
		}
		}
	}
	
	protected bool CarIsUpsideDown() {
		// The car counts as stuck only when its up vector points below horizontal and it has
		// nearly stopped (speed under 0.005), so a roll in progress is not counted.
		if(Vector3.Dot(car.transform.up, Vector3.up) < 0) {
			if(carCollider.attachedRigidbody.velocity.magnitude < 0.005) {
				print ("Upside down!");
				return true;
			}
		}
		return false;
	}
	
	protected bool CarIsOffACliff() {
		// The car counts as off a cliff once its collider's lowest point drops below the world
		// collider's lowest point. Hiding the dashboard here is what switches OnGUI and
		// KeysAndOtherInput into their fallen mode.
		if(Mathf.Min(carCollider.bounds.min.y,
			carCollider.bounds.max.y,
			carCollider.bounds.center.y)< worldCollider.bounds.min.y) {
			print ("Off a cliff!!");
			dashboard.SetActive(false);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The levels build on each other. Restore only re-enables the car and clears its velocities.
	/// Repair also resets the rotation and flags CarDamage to repair. Reset, the default, also
	/// moves the car back to p0. Nothing does nothing at all.
	/// </summary>
	protected void ResetAndRepair( RestorationType rt = RestorationType.Reset) {
		if(rt == RestorationType.Nothing) {
			return;
		}
		print ("Restore!");
		
		DisableControls();
		dashboard.SetActive(true);
		dynamix.controller = CarDynamics.Controller.mobile;
		foreach(CarController cc in carControls) {
			// In the editor the axis controller is enabled; on a device, the touch controller.
			if(Application.isEditor && cc is AxisCarController) {
				cc.enabled = true;
			} else if(!Application.isEditor && cc is MobileCarController) {
				cc.enabled = true;
			}
		}
		
		minimap.gameObject.active = true;
		carCollider.attachedRigidbody.isKinematic = false;
	
		AudioListener.volume = 1;
		fallOffCliffReported = false;
		
		carCollider.attachedRigidbody.angularVelocity = Vector3.zero;
		carCollider.attachedRigidbody.velocity = Vector3.zero;
		if(rt == RestorationType.Restore) {
			return;
		}
		print ("Repair");
		carCollider.attachedRigidbody.transform.eulerAngles = r0;
		carCollider.attachedRigidbody.gameObject.GetComponent<CarDamage>().repair = true;
		if(rt == RestorationType.Repair) {
			return;
		}
		print ("Reset!");
		carCollider.attachedRigidbody.transform.position = p0;
	}
	
	protected void DisableControls() {
		minimap.gameObject.active = false;
		dashboard.SetActive(false);
		foreach(CarController cc in carControls) {
			cc.enabled = false;
		}
	}
	
	protected void CheckGameFlow() {
		// On timeout, the round ends in Over if no interstitial is ready. If one is ready, the
		// game pauses and shows it, first resetting a fallen or overturned car.
		if(Time.time-timeOfPlay > TimeToPlay) {
			carCollider.attachedRigidbody.isKinematic = true;
			AudioListener.volume = 0;
			if(!Global.hasInterstitial) {
			state = GameState.Over;	
			} else {
				state = GameState.Pause;
				if(offCliff || upsideDown) {
					ResetAndRepair();
				}
				Global.ShowInterstitial();
			}
		}
	}
	protected void OnAdExit() {
		// Closing an ad restarts the round timer and queues a fresh interstitial load.
		timeOfPlay = Time.time;
		mustLoadIAS = true;
	}
}
