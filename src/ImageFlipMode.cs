namespace Veldanix.Arcolib
{
	/// <summary>
	/// Mirroring choices, where Both, value 3, is Vertical (1) and Horizontal (2) combined.
	/// </summary>
	public enum ImageFlipMode
	{
		None = 0,
		Vertical = 1,
		Horizontal = 2,
		Both = 3
	}
}
