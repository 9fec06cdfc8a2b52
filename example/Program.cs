/*
 * Builds a fixed scene in code, sends Awake and then Start to every object, and prints the
 * follower's vertices and each disabled renderer. Main passes each console line to Run, which
 * advances a frame, queues a click or key for the next frame, or places the car. Frame sends
 * Update, LateUpdate and OnGUI in that order, then clears the one-frame input and prints the
 * scene's state.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Plays the engine's part: builds the scene in code, then runs a frame for each "frame" line.
public class Scene {
	public GameObject world, car, dashboard, mainCamera, mapCamera, ads, scenery, body;
	public GUIControl gui;

	public Scene() {
		GameObject.all.Clear();
		Time.time = 0;
		AudioListener.volume = 1;
		Application.quit = false;
		Input.keys.Clear();
		GUI.click = null;
		Global.hasInterstitial = Global.hasInHouseAd = false;
		IAS.OnAdReceived = null;

		world = new GameObject("World");
		world.AddComponent<MeshCollider>().size = new Vector3(1000, 1, 1000);
		car = new GameObject("Car");
		car.transform.position = new Vector3(0, 1, 0);
		car.AddComponent<Rigidbody>();
		car.AddComponent<MeshCollider>().size = new Vector3(2, 1, 4);
		car.AddComponent<MeshRenderer>();
		car.AddComponent<CarDynamics>();
		car.AddComponent<CarDamage>();
		car.AddComponent<AxisCarController>();
		car.AddComponent<MobileCarController>();
		dashboard = new GameObject("Dashboard");
		dashboard.AddComponent<DashBoard>();
		mainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
		mainCamera.AddComponent<Camera>();
		// Three views make successive SwitchCamera calls return 1, 2, 0; the map camera keeps one
		// view, so it always returns 0.
		mainCamera.AddComponent<CarCamerasController>().views = 3;
		mapCamera = new GameObject("Map Camera") { tag = "MapCamera" };
		mapCamera.AddComponent<CarCamerasController>();
		ads = new GameObject("Ads");
		ads.AddComponent<Global>().defaultAd = Blank("default");
		scenery = new GameObject("Scenery");
		scenery.AddComponent<MeshRenderer>();
		GameObject tree = new GameObject("Tree");
		// Parenting the tree puts its renderer among the scenery's children.
		tree.transform.parent = scenery.transform;
		tree.AddComponent<MeshRenderer>();

		body = new GameObject("Body");
		body.transform.position = new Vector3(0, 2, 0);
		body.transform.eulerAngles = new Vector3(0, 90, 0);
		body.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1) } };
		CopyMovement follow = body.AddComponent<CopyMovement>();
		follow.from = car.transform;
		follow.permanentRotation = 90;
		follow.makeOriginalInvisible = true;

		gui = new GameObject("GUI").AddComponent<GUIControl>();
		gui.world = world;
		gui.car = car;
		gui.dashboard = dashboard;
		gui.toMakeInvisible = scenery;
		// Rects are fractions of the screen: at 1280 by 800 this one becomes (1088, 640, 128,
		// 120).
		gui.camera = new MobileCarController.TouchButton { texture = Blank("camera"), rect = new Rect(0.85f, 0.8f, 0.1f, 0.15f) };
		gui.retry = new MobileCarController.TouchButton { texture = Blank("retry"), rect = new Rect(0.7f, 0.8f, 0.1f, 0.15f) };
		gui.ads = Enumerable.Range(0, 3).Select(i => new Material()).ToArray();
		gui.Title = Blank("title");
		gui.PauseTex = Blank("pause");
		gui.TimeUpTex = Blank("timeup");
		gui.menuFont = new Font();
		gui.TimeToPlay = 200;

		// Every object gets Awake before any gets Start; Send walks a snapshot, so objects made
		// during a message only get the next one.
		Send("Awake");
		Send("Start");
		Console.WriteLine("Body vertices: " + string.Join(" ", body.GetComponent<MeshFilter>().mesh.vertices));
		Console.WriteLine("Hidden: " + string.Join(" ", GameObject.all.Select(g => g.GetComponent<Renderer>()).Where(r => r && !r.enabled).Select(r => r.name)));
	}

	static Texture2D Blank(string name) => new Texture2D(512, 256) { name = name };

	static void Send(string message) {
		foreach(GameObject g in GameObject.all.ToArray()) {
			g.SendMessage(message);
		}
	}

	public void Frame(float seconds) {
		Time.time += seconds;
		Send("Update");
		Send("LateUpdate");
		Send("OnGUI");
		// Keys and the click last one frame: they are cleared after OnGUI has seen them.
		Input.keys.Clear();
		GUI.click = null;
		Console.WriteLine($"Frame {Time.time:F2}: car {car.transform.position} {car.transform.eulerAngles} body {body.transform.position} {body.transform.eulerAngles} ads {string.Join(",", gui.ads.Select(m => m.mainTexture.name))} volume {AudioListener.volume}");
	}

	public void Run(string line) {
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Numbers are the later words whose last character is a digit, so "car 0 -5 0" gives 0,
		// -5, 0 and "key R" gives none.
		float[] n = w.Skip(1).Where(s => char.IsDigit(s[^1])).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
		// An empty line or an unknown command matches no case and is ignored.
		switch(w.FirstOrDefault()) {
		case "frame":
			Frame(n.Length > 0 ? n[0] : 0.02f);
			break;
		case "click":
			GUI.click = new Vector2(n[0], n[1]);
			break;
		case "key":
			// Names other than R or Escape make Enum.Parse throw.
			Input.keys.Add(Enum.Parse<KeyCode>(w[1]));
			break;
		case "car":
			car.transform.position = new Vector3(n[0], n[1], n[2]);
			// A rotation needs six numbers; with three, only the position changes.
			if(n.Length > 3) {
				car.transform.eulerAngles = new Vector3(n[3], n[4], n[5]);
			}
			break;
		}
	}

	public static void Main() {
		Scene scene = new Scene();
		string line;
		// Quit is checked before each read, so no line after the quitting frame runs.
		while(!Application.quit && (line = Console.ReadLine()) != null) {
			scene.Run(line);
		}
	}
}
