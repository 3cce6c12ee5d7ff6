/*
 * A row's context menu item carries its SchoolAccount as CommandParameter; this is handed to
 * SettingsVM.DeleteSchool and awaited.
 */
using System;
using Xamarin.Forms;
using ZalroVel.Models;
using ZalroVel.ViewModel;

namespace ZalroVel
{
	public partial class SettingsView : ContentPage
	{
		public SettingsView ()
		{
			InitializeComponent ();
		}

		async void OnDelete (object sender, EventArgs e)
		{
			await ((SettingsVM)BindingContext).DeleteSchool ((SchoolAccount)((MenuItem)sender).CommandParameter);
		}
	}
}
