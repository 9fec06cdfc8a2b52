/// <summary>
/// The screens that GUIControl switches between; a new GUIControl starts in the menu.
/// </summary>
public enum GameState {
	Menu,
	Game,
	Pause,
	Over
}
