/*
 * Lists notifications through a view binder set as the binding context, and clears device
 * notifications when the page is built. Tapping a row parses its Content as an integer and opens
 * that transport's detail. A row's delete action removes the item by its Guid.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NotificationsPage : ContentPage
	{
		private NotificationsPageViewBinder _viewBinder;

		public NotificationsPage()
		{
			InitializeComponent();

			_viewBinder = new NotificationsPageViewBinder(this);

			BindingContext = _viewBinder;

			Title = "Notifiche";

			PageExtensions.SetUseSafeArea(this, true);

			lstView.ItemSelected += LstView_ItemSelected;


			DependencyService.Get<INotificationService>().ClearNotifications();
		}

		private void LstView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e == null || e.SelectedItem == null)
			{
				return;
			}

			try
			{
				var notification = (NotificationsPageViewBinder.ListViewModel) e.SelectedItem;
				if (notification.Content == null)
				{
					return;
				}

				// A non-numeric Content throws here, and the catch ignores it.
				_viewBinder.GoToTransportDetail(int.Parse(notification.Content));
			}
			catch (Exception)
			{
				return;
			}
			finally
			{
				// Clearing the selection lets the same row fire ItemSelected again on a later tap.
				lstView.SelectedItem = null;
			}
		}

		public ICommand BackCommand => new Command(() =>
		{
			_viewBinder.GoBack();
		});

		public void OnDelete(object sender, EventArgs e)
		{
			var menuItem = (MenuItem)sender;
			// The menu item's CommandParameter must be the row's ListViewModel, or the cast
			// throws.
			_viewBinder.RemoveItem(((NotificationsPageViewBinder.ListViewModel)menuItem.CommandParameter).Guid);
		}
	}
}
