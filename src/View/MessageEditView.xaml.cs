/*
 * A message-editing page. Its type button opens a list-info picker over the view model's message
 * types, and the callback stores the picked type and relabels the button.
 */
using System;
using Xamarin.Forms;
using ZalroVel.Controls;
using ZalroVel.ViewModel;

namespace ZalroVel
{
	public partial class MessageEditView : ContentPage
	{
		public MessageEditView ()
		{
			InitializeComponent ();
		}

		async void OnMessageType (object sender, EventArgs e)
		{
			var vm = (MessageEditVM)BindingContext;
			await vm.ShowDetailModalPage<BaseListInfoPickerVM> (new SRListInfoPickerArgs { Title = "Message Type", Items = vm.MessageTypes, CurrentValue = vm.MessageType },
				r =>
				{
					// MessageType raises no PropertyChanged, so the button shows the choice here.
					vm.MessageType = ((SRListInfoPickerResult)r).NewValue;
					// Clearing the pick gives a null type, and the button goes back to its prompt
					// text.
					typeButton.Text = vm.MessageType?.Name ?? "Select message type";
				});
		}
	}
}
