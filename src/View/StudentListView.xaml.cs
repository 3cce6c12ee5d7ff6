/*
 * Builds one button per school account in CurrentSettings, each sending its ProfileId to
 * SelectSchoolCmd. Tapping a student runs the select command, and a context menu item hands its
 * Student to DeleteStudent.
 */
using System;
using Xamarin.Forms;
using ZalroVel.Models;
using ZalroVel.ViewModel;

namespace ZalroVel
{
	public partial class StudentListView : ContentPage
	{
		public StudentListView ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// One button per linked school; each switches to that school's profile.
		/// </summary>
		public void SetupButtons ()
		{
			// When the context is not a StudentListVM, the buttons are still built but carry no
			// command.
			var vm = BindingContext as StudentListVM;
			// Clearing first means a repeated call replaces the buttons instead of adding
			// duplicates.
			SchoolButtons.Children.Clear ();
			foreach (var school in CurrentSettings.UniqueInstance.Schools)
			{
				SchoolButtons.Children.Add (new Button
				{
					Text = school.SchoolName,
					Command = vm?.SelectSchoolCmd,
					CommandParameter = school.ProfileId
				});
			}
		}

		void OnItemTapped (object sender, ItemTappedEventArgs e)
		{
			((StudentListVM)BindingContext).SelectSearchItemCmd.Execute (null);
		}

		async void OnDelete (object sender, EventArgs e)
		{
			await ((StudentListVM)BindingContext).DeleteStudent ((Student)((MenuItem)sender).CommandParameter);
		}
	}
}
