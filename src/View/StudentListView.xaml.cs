using Xamarin.Forms;

namespace ZalroVel
{
	public partial class StudentListView : ContentPage
	{
		public StudentListView ()
		{
			InitializeComponent ();
		}

		public void SetupButtons ()
		{
		}
	}
}
