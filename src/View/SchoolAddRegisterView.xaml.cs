/*
 * The School button opens the school search picker modally with the item's current school, and the
 * callback stores the chosen SchoolInfo, or null for a cleared choice, on
 * SchoolAddRegisterVM.Item.
 */
using System;
using Xamarin.Forms;
using ZalroVel.Controls;
using ZalroVel.Models;
using ZalroVel.ViewModel;

namespace ZalroVel
{
	public partial class SchoolAddRegisterView : ContentPage
	{
		public SchoolAddRegisterView ()
		{
			InitializeComponent ();
		}

		async void OnSchool (object sender, EventArgs e)
		{
			var vm = (SchoolAddRegisterVM)BindingContext;
			await vm.ShowDetailModalPage<SchoolSearchPickerVM> (new SRSearchPickerArgs { Title = "School", CurrentValue = vm.Item.School },
				r => vm.Item.School = (SchoolInfo)((SRSearchPickerResult)r).NewValue);
		}
	}
}
