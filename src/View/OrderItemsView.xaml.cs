/*
 * Builds the order's rows in code for an OrderItemsVM context. The page follows the view model's
 * PropertyChanged and rebuilds itemsLayout when Order, or every property, is reported changed.
 * Each quantity label binds to its own item, so the - and + commands, which get that item as their
 * parameter, update the shown quantity without a rebuild.
 */
using System.ComponentModel;
using Xamarin.Forms;
using ZalroVel.Models;
using ZalroVel.ViewModel;

namespace ZalroVel
{
	public partial class OrderItemsView : ContentPage
	{
		OrderItemsVM vm;
		Order shownOrder;

		public OrderItemsView ()
		{
			InitializeComponent ();
		}

		protected override void OnBindingContextChanged ()
		{
			base.OnBindingContextChanged ();
			// The old view model is unsubscribed before the new one is taken, so a replaced
			// context no longer drives rebuilds of this page.
			if (vm != null)
				vm.PropertyChanged -= OnViewModelPropertyChanged;
			vm = BindingContext as OrderItemsVM;
			if (vm != null)
				vm.PropertyChanged += OnViewModelPropertyChanged;
			BuildItems ();
		}

		void OnViewModelPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			// A null or empty name means every property changed.
			if (string.IsNullOrEmpty (e.PropertyName) || e.PropertyName == "Order")
				BuildItems ();
		}

		/// <summary>
		/// One header per option group, then a row per item with its price, quantity and - / +
		/// buttons; rebuilt only when another order is shown.
		/// </summary>
		void BuildItems ()
		{
			var order = vm?.Order;
			// This compares references: the same Order instance keeps its rows even if its menus
			// changed, and null after null does nothing.
			if (order == shownOrder)
				return;
			shownOrder = order;
			itemsLayout.Children.Clear ();
			if (order?.OrderMenus == null)
				return;

			foreach (var orderMenu in order.OrderMenus)
			{
				// A menu "Drinks" with Surcharge 1.5 shows "Drinks (+$1.50)" in a dollar culture;
				// a surcharge of zero or less shows the name alone.
				var header = orderMenu.Surcharge > 0 ? string.Format ("{0} (+{1:C})", orderMenu.Name, orderMenu.Surcharge) : orderMenu.Name;
				itemsLayout.Children.Add (new Label { Text = header, FontAttributes = FontAttributes.Bold });

				foreach (var item in orderMenu.OrderItems)
				{
					var qtyLabel = new Label { VerticalOptions = LayoutOptions.Center };
					qtyLabel.SetBinding (Label.TextProperty, "Qty");
					var row = new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						BindingContext = item,
						Children =
						{
							new Label { Text = item.Name, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center },
							new Label { Text = string.Format ("{0:C}", item.Price), VerticalOptions = LayoutOptions.Center },
							qtyLabel,
							new Button { Text = "-", Command = vm.DecQtyCmd, CommandParameter = item },
							new Button { Text = "+", Command = vm.IncQtyCmd, CommandParameter = item }
						}
					};
					itemsLayout.Children.Add (row);
				}
			}
		}
	}
}
