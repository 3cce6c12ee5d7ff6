using System.Threading.Tasks;
using XLabs;

namespace ZalroVel.ViewModel
{
	/// <summary>
	/// Lists the information pages, Terms and Fees.
	/// </summary>
	public class InfoMenuVM : BaseVM
	{
		public RelayCommand<string> ShowInfoCmd { get; set; }

		public InfoMenuVM ()
		{
			ShowInfoCmd = new RelayCommand<string> (async (pageName) => await ShowInfo (pageName), (pageName) => true);
		}

		private async Task ShowInfo (string pageName)
		{
			await PushPage<InfoVM> (pageName);
		}
	}
}
