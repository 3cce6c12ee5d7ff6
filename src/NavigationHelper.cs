/*
 * Holds one app-wide MasterDetailPage reference in a settable static property.
 */
using Xamarin.Forms;

namespace ZalroVel
{
	public class NavigationHelper
	{
		public static MasterDetailPage MasterDetailPage { get; set; }
	}
}
