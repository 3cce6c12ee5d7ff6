/*
 * Sets the bar text colour from app resources and, when a page is popped, calls
 * UnsubscribeMessages on its view model if it implements IUnsubscribeMessages.
 */
using Xamarin.Forms;

namespace ZalroVel
{
	public class SRNavigationPage : NavigationPage
	{
		public SRNavigationPage(Page root) : base(root)
		{
			this.BarTextColor = (Color) Application.Current.Resources["NavBarTextColour"];


			this.Popped += (sender, e) => {
				var vm = e.Page.BindingContext as IUnsubscribeMessages;
				if (vm != null)
				{
					vm.UnsubscribeMessages();
				}
			}; 
		}
	}
}
