namespace ZalroVel.ViewModel
{
	/// <summary>
	/// Only registered; the app never opens it.
	/// </summary>
	public class TestVM : BaseVM
	{
	}
}
