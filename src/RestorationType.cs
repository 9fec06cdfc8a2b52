/// <summary>
/// Cumulative levels for GUIControl.ResetAndRepair: each one does what the one before it does.
/// </summary>
public enum RestorationType {
	Nothing,
	Restore,
	Repair,
	Reset
}
