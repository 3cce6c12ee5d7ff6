namespace ZalroVel.ViewModel
{
	/// <summary>
	/// Menu of the tablet master page; the app registers it but never builds that page.
	/// </summary>
	public class MainMenuVM : BaseVM
	{
	}
}
