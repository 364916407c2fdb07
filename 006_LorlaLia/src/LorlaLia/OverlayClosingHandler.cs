namespace LorlaLia
{
	/// <summary>
	/// Handler taking no arguments, raised when an overlay is closing.
	/// </summary>
	public delegate void OverlayClosingHandler();
}
