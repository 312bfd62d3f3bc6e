/*
 * Builds the home dashboard page, binding it to a HomePageViewBinder that it owns and sending each
 * tile tap or button click to a navigation or action method on that binder. Tile taps dim their
 * grid to 0.3 opacity, run the binder call, then fade the grid back to full. On each appearance
 * the page loads content through the binder, listens for "RELOAD" messages to load it again on the
 * main thread, and starts a clock timer. Disappearing stops both by unsubscribing and bumping the
 * run counter.
 */
using System;
using System.Windows.Input;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Now = System.DateTime;
using System.Runtime.CompilerServices;
using Device = Xamarin.Forms.Device;
using System.Timers;

namespace meltetix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPage
	{
		/// <summary>
		/// Created once in the constructor and also set as BindingContext, so XAML bindings and
		/// code-behind act on the same instance.
		/// </summary>
		private readonly HomePageViewBinder _viewBinder;
		/// <summary>
		/// Run counter for the clock: incremented on every appearance and disappearance, and a
		/// timer keeps ticking only while its captured value still equals this field.
		/// </summary>
		private int _clockRun;

		public HomePage()
		{
			InitializeComponent();
			_viewBinder = new HomePageViewBinder(this);
			BindingContext = _viewBinder;
			this.SetUseSafeArea(true);

			var tapTrasporti = new TapGestureRecognizer();
			tapTrasporti.Tapped += async (sender, e) =>
			{
				// The fade-out is awaited before the binder call, so the action starts about 150
				// ms after the tap.
				await missionsGrid.FadeTo(0.3, 150);
				_viewBinder.GoTransport();
				await missionsGrid.FadeTo(1, 100);
			};
			missions.GestureRecognizers.Add(tapTrasporti);

			var tapTrucks = new TapGestureRecognizer();
			tapTrucks.Tapped += async (sender, e) =>
			{
				await trucksGrid.FadeTo(0.3, 150);
				
				_viewBinder.GoTruck();
				await trucksGrid.FadeTo(1, 100);
			};
			trucks.GestureRecognizers.Add(tapTrucks);

			var tapDataQueue = new TapGestureRecognizer();
			tapDataQueue.Tapped += async (sender, e) =>
			{
				await DataQueueGrid.FadeTo(0.3, 150);

				_viewBinder.GoToDataQueue();
				await DataQueueGrid.FadeTo(1, 100);
			};
			dataQueue.GestureRecognizers.Add(tapDataQueue);

			var tapSettings = new TapGestureRecognizer();
			tapSettings.Tapped += async (sender, e) =>
			{
				await settingsGrid.FadeTo(0.3, 150);

				_viewBinder.GoSettings();
				await settingsGrid.FadeTo(1, 100);
			};
			settings.GestureRecognizers.Add(tapSettings);

			var tapFlotta = new TapGestureRecognizer();
			tapFlotta.Tapped += async (sender, e) =>
			{
				await flottaGrid.FadeTo(0.3, 150);
				
				_viewBinder.GoTrucks();
				
				await flottaGrid.FadeTo(1, 100);
			};
			flotta.GestureRecognizers.Add(tapFlotta);

			var tapCheckList = new TapGestureRecognizer();
			tapCheckList.Tapped += async (sender, e) =>
			{
				await CheckListGrid.FadeTo(0.3, 150);
				
				_viewBinder.GoCheckList();

				
				await CheckListGrid.FadeTo(1, 100);
			};
			check.GestureRecognizers.Add(tapCheckList);

			var tapSlept = new TapGestureRecognizer();
			tapSlept.Tapped += async (sender, e) =>
			{
				await sleptGrid.FadeTo(0.3, 150);
				
				_viewBinder.SetSpleptOut();
				
				await sleptGrid.FadeTo(1, 100);
			};
			// Unlike the other tiles, this recognizer is attached to the same grid that is faded.
			sleptGrid.GestureRecognizers.Add(tapSlept);
		}

		private void NewTransport_Clicked(object sender, EventArgs e)
		{
			_viewBinder.GoTransport();
		}

		/// <summary>
		/// A new Command is created each time the property is read.
		/// </summary>
		public ICommand LogoutCommand => new Command(() =>
		{
			_viewBinder.Logout();
		});

		private void Truck_Clicked(object sender, EventArgs e)
		{
			_viewBinder.GoTruck();
		}

		private void Setting_Clicked(object sender, EventArgs e)
		{
			_viewBinder.GoSettings();
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// Example: the first appearance sets 1, disappearing makes it 2 so that timer's next
			// tick stops it, and the next appearance sets 3 for a new timer.
			int clockRun = ++_clockRun;
			try
			{
				// Removing any earlier subscription first keeps repeated appearances from
				// registering the handler twice.
				MessagingCenter.Unsubscribe<string>(this, "RELOAD");
				await _viewBinder.LoadInitialContent();
				
				// Subscribed only after the initial load completes, so a RELOAD sent during that
				// load is not received.
				MessagingCenter.Subscribe<string>(this, "RELOAD", (sender) =>
				{
					try
					{
						Device.BeginInvokeOnMainThread(async () =>
						{
							await _viewBinder.LoadInitialContent();
						});
					}
					catch { }
					
				});

				// The clock ticks every 5 seconds, so the seconds shown can lag by up to that
				// much. Each appearance starts a timer that runs until the page disappears.
				Device.StartTimer(new TimeSpan(0, 0, 5), delegate 
				{
					clock.Text = DateTime.Now.ToString("HH:mm:ss - dd/MM/yyyy");

					// Returning false tells Device.StartTimer to stop rescheduling this delegate.
					return clockRun == _clockRun;

				});

				await RefreshDeviceData();
			}
			catch(Exception ex)
			{
				// Exceptions are reported here and swallowed; if the initial load throws, the
				// subscription, clock timer and device refresh are all skipped.
				ex.TrackException();
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			MessagingCenter.Unsubscribe<string>(this, "RELOAD");
			// Makes the running clock timer's captured value stale, ending it on its next tick.
			_clockRun++;
		}

		public void Reload()
        {
			_viewBinder.Reload();
        }

        private void Flotta_Clicked(object sender, EventArgs e)
        {
			_viewBinder.GoTrucks();
		}
    }
}
