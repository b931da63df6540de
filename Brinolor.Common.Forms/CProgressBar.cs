namespace BRINOLOR
{
	/// <summary>
	/// Progress bar handed to ISKKMainWindow.AddProgressBar / RemoveProgressBar.
	/// </summary>
	public class CProgressBar
	{
	}
}
