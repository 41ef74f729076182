namespace Veldanix.Arcolib
{
	/// <summary>
	/// Whether a symbol is tracked; NotTracked, the zero value, is the enum's default.
	/// </summary>
	public enum TrackingState
	{
		NotTracked,
		Tracked
	}
}
