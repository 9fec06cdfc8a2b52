// Stand-in for the car-physics package: only the members that GUIControl calls.
using UnityEngine;

public abstract class CarController : MonoBehaviour { }

public class AxisCarController : CarController { }

public class MobileCarController : CarController {
	[System.Serializable]
	public class TouchButton {
		public Texture2D texture;
		public Rect rect;

		public Rect getActualRect() {
			return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		}
		public void draw() {
			GUI.DrawTexture(getActualRect(), texture);
		}
	}
}

public class CarDynamics : MonoBehaviour {
	public enum Controller { axis, mobile }
	public Controller controller;
}

public class CarDamage : MonoBehaviour {
	public bool repair;
}

public class DashBoard : MonoBehaviour {
	public GUIStyle gearMonitorStyle = new GUIStyle();
}

public class CarCamerasController : MonoBehaviour {
	public int views = 1;
	int current;

	public int SwitchCamera() {
		current = (current + 1) % views;
		return current;
	}
}
