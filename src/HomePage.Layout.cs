/*
 * Builds the home page's view tree in code. Styled frame buttons stack in a scrolling grid, with
 * texts, counts and visibility bound to BindingContext properties, and a footer shows the clock
 * and version.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;
using Xamarin.Essentials;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;


namespace meltetix
{
    public partial class HomePage : ContentPage
    {
		private Frame missions;
		private Grid missionsGrid;
		private Frame trucks;
		private Grid trucksGrid;
		/// <summary>
		/// Shares mainGrid row 2 with a faded label grid; the ShowSleptOutButton and
		/// ShowSleptOutLabel bindings decide which of the two shows.
		/// </summary>
		private Frame sleptOut;
		private Grid sleptGrid;
		private Frame settings;
		private Grid settingsGrid;
		private Frame dataQueue;
		private Grid DataQueueGrid;
		private Frame check;
		private Grid CheckListGrid;
		private Frame flotta;
		private Grid flottaGrid;
		private Label clock;
		private Label ver;

		private void InitializeComponent()
		{
			Resources = new ResourceDictionary();
			Resources.Add("imgwidth", 45d);
			var imgWidth = new GridLength((double)Resources["imgwidth"]);

			this.SetBinding(Page.TitleProperty, "Username");
			NavigationPage.SetHasNavigationBar(this, false);

			var templateView = new ContentView();
			templateView.SetDynamicResource(TemplatedView.ControlTemplateProperty, "HomePageTemplate");

			var scroll = new ScrollView();
			var pageStack = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var mainGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(10),
				RowSpacing = 0
			};
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			// Missions
			missions = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 2)
			};
			missions.SetDynamicResource(VisualElement.StyleProperty, "frameContainerStyle");
			var missionsButton = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			missionsButton.SetDynamicResource(VisualElement.StyleProperty, "frameButtonStyle");
			missionsGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(5)
			};
			missionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = imgWidth });
			missionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			missionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			missionsGrid.Children.Add(new Image
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Source = "list.png",
				Margin = new Thickness(2)
			}, 0, 0);
			var missionText = new Label
			{
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			missionText.SetBinding(Label.TextProperty, "MissionText");
			missionsGrid.Children.Add(missionText, 1, 0);
			var missionNumber = new Label
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				FontAttributes = FontAttributes.Bold,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			missionNumber.SetBinding(Label.TextProperty, "MissionNumberText");
			missionsGrid.Children.Add(missionNumber, 2, 0);
			missionsButton.Content = missionsGrid;
			missions.Content = missionsButton;
			mainGrid.Children.Add(missions, 0, 0);

			// Trucks
			trucks = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 2)
			};
			trucks.SetDynamicResource(VisualElement.StyleProperty, "frameContainerStyle");
			var trucksButton = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			trucksButton.SetDynamicResource(VisualElement.StyleProperty, "frameButtonStyle");
			trucksGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(5)
			};
			trucksGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = imgWidth });
			trucksGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			trucksGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			trucksGrid.Children.Add(new Image
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Source = "truck.png"
			}, 0, 0);
			var trucksText = new Label
			{
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			trucksText.SetBinding(Label.TextProperty, "TrucksText");
			trucksGrid.Children.Add(trucksText, 1, 0);
			var trucksNumber = new Label
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				FontAttributes = FontAttributes.Bold,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			trucksNumber.SetBinding(Label.TextProperty, "TrucksNumberText");
			trucksGrid.Children.Add(trucksNumber, 2, 0);
			trucksButton.Content = trucksGrid;
			trucks.Content = trucksButton;
			mainGrid.Children.Add(trucks, 0, 1);

			// Return to base on Saturday (button)
			sleptOut = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 2)
			};
			sleptOut.SetDynamicResource(VisualElement.StyleProperty, "frameContainerStyle");
			sleptOut.SetBinding(VisualElement.IsVisibleProperty, "ShowSleptOutButton");
			var sleptOutStack = new StackLayout();
			var sleptOutButton = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			sleptOutButton.SetDynamicResource(VisualElement.StyleProperty, "frameButtonStyle");
			var sleptOutButtonStack = new StackLayout();
			sleptGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Padding = new Thickness(5)
			};
			sleptGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowSleptOutButton");
			sleptGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = imgWidth });
			sleptGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			sleptGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			sleptGrid.Children.Add(new Image
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Source = "bed.png"
			}, 0, 0);
			var sleptText = new Label
			{
				Text = "Ritorno in sede Sabato",
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumnSpan(sleptText, 2);
			sleptGrid.Children.Add(sleptText, 1, 0);
			sleptOutButtonStack.Children.Add(sleptGrid);
			sleptOutButton.Content = sleptOutButtonStack;
			sleptOutStack.Children.Add(sleptOutButton);
			sleptOut.Content = sleptOutStack;
			mainGrid.Children.Add(sleptOut, 0, 2);

			// Return to base on Saturday (label)
			var sleptLabelGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Padding = new Thickness(5),
				HeightRequest = 30
			};
			sleptLabelGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowSleptOutLabel");
			sleptLabelGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = imgWidth });
			sleptLabelGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			sleptLabelGrid.Children.Add(new Image
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Source = "bed.png",
				Opacity = 0.5
			}, 0, 0);
			var sleptLabelText = new Label
			{
				Text = "Ritorno in sede Sabato",
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumnSpan(sleptLabelText, 2);
			sleptLabelGrid.Children.Add(sleptLabelText, 1, 0);
			mainGrid.Children.Add(sleptLabelGrid, 0, 2);

			// Settings
			settings = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 2)
			};
			settings.SetDynamicResource(VisualElement.StyleProperty, "frameContainerStyle");
			var settingsButton = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			settingsButton.SetDynamicResource(VisualElement.StyleProperty, "frameButtonStyle");
			settingsGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Padding = new Thickness(5)
			};
			settingsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = imgWidth });
			settingsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			settingsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			settingsGrid.Children.Add(new Image
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Source = "settings.png",
				Margin = new Thickness(2)
			}, 0, 0);
			settingsGrid.Children.Add(new Label
			{
				Text = "Impostazioni",
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.Center
			}, 1, 0);
			settingsButton.Content = settingsGrid;
			settings.Content = settingsButton;
			mainGrid.Children.Add(settings, 0, 3);

			// Data queue and checklist
			var queueCheckGrid = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 2)
			};
			queueCheckGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			queueCheckGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });

			dataQueue = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			dataQueue.SetDynamicResource(VisualElement.StyleProperty, "frameContainerStyle");
			var dataQueueButton = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			dataQueueButton.SetDynamicResource(VisualElement.StyleProperty, "frameButtonStyle");
			DataQueueGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Padding = new Thickness(5)
			};
			DataQueueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			DataQueueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			DataQueueGrid.Children.Add(new Label
			{
				Text = "Coda dati da inviare",
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.Center
			}, 0, 0);
			var dataQueueNumber = new Label
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				FontAttributes = FontAttributes.Bold,
				VerticalOptions = LayoutOptions.Center
			};
			dataQueueNumber.SetBinding(Label.TextProperty, "DataQueueNumberText");
			DataQueueGrid.Children.Add(dataQueueNumber, 1, 0);
			dataQueueButton.Content = DataQueueGrid;
			dataQueue.Content = dataQueueButton;
			queueCheckGrid.Children.Add(dataQueue, 0, 0);

			check = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			check.SetDynamicResource(VisualElement.StyleProperty, "frameContainerStyle");
			var checkButton = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			checkButton.SetDynamicResource(VisualElement.StyleProperty, "frameButtonStyle");
			CheckListGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Padding = new Thickness(5)
			};
			CheckListGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			CheckListGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			CheckListGrid.Children.Add(new Image
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Source = "note.png",
				WidthRequest = 30
			}, 0, 0);
			CheckListGrid.Children.Add(new Label
			{
				Text = "Check",
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.Center
			}, 1, 0);
			checkButton.Content = CheckListGrid;
			check.Content = checkButton;
			queueCheckGrid.Children.Add(check, 1, 0);
			mainGrid.Children.Add(queueCheckGrid, 0, 4);

			// Fleet
			flotta = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness(0, 2)
			};
			flotta.SetDynamicResource(VisualElement.StyleProperty, "frameContainerStyle");
			flotta.SetBinding(VisualElement.IsVisibleProperty, "IsAdmin");
			var flottaButton = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start
			};
			flottaButton.SetDynamicResource(VisualElement.StyleProperty, "frameButtonStyle");
			flottaGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start,
				Padding = new Thickness(5)
			};
			flottaGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			flottaGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			flottaGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			flottaGrid.Children.Add(new Label
			{
				Text = "Flotta",
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.Center
			}, 1, 0);
			flottaButton.Content = flottaGrid;
			flotta.Content = flottaButton;
			mainGrid.Children.Add(flotta, 0, 5);

			// Mission times
			var smallSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
			var missionDataGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.Center,
				Padding = new Thickness(5),
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 2)
			};
			missionDataGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowMissionData");
			missionDataGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			missionDataGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			missionDataGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			missionDataGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			missionDataGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			missionDataGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			missionDataGrid.Children.Add(new Label { Text = "Tempo rimasto: ", FontSize = smallSize }, 0, 0);
			var remainingTime = new Label { FontSize = smallSize, FontAttributes = FontAttributes.Bold };
			remainingTime.SetBinding(Label.TextProperty, "RemainingTime");
			missionDataGrid.Children.Add(remainingTime, 1, 0);

			missionDataGrid.Children.Add(new Label { Text = "Fine prevista: ", FontSize = smallSize }, 0, 1);
			var missionEndTime = new Label { FontSize = smallSize, FontAttributes = FontAttributes.Bold };
			missionEndTime.SetBinding(Label.TextProperty, "MissionEndTime");
			missionEndTime.SetBinding(Label.TextColorProperty, "TimeColor");
			missionDataGrid.Children.Add(missionEndTime, 1, 1);

			missionDataGrid.Children.Add(new Label { Text = "Fine programmata: ", FontSize = smallSize }, 0, 2);
			var missionEndTimeCalc = new Label { FontSize = smallSize };
			missionEndTimeCalc.SetBinding(Label.TextProperty, "MissionEndTimeCalc");
			missionDataGrid.Children.Add(missionEndTimeCalc, 1, 2);
			mainGrid.Children.Add(missionDataGrid, 0, 6);

			pageStack.Children.Add(mainGrid);

			// Footer
			var footer = new Frame
			{
				HasShadow = false,
				CornerRadius = 0,
				HeightRequest = 40,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.EndAndExpand,
				Padding = new Thickness(0),
				Margin = new Thickness(0)
			};
			footer.SetDynamicResource(VisualElement.BackgroundColorProperty, "primaryColor");
			var footerStack = new StackLayout { Spacing = 1 };
			clock = new Label
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				TextColor = Color.White,
				FontSize = smallSize
			};
			clock.SetBinding(Label.TextProperty, "ClockText");
			footerStack.Children.Add(clock);
			ver = new Label
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				FontAttributes = FontAttributes.Italic,
				TextColor = Color.White,
				FontSize = smallSize
			};
			ver.SetBinding(Label.TextProperty, "Version", stringFormat: "ver: {0}");
			footerStack.Children.Add(ver);
			footer.Content = footerStack;
			pageStack.Children.Add(footer);

			scroll.Content = pageStack;
			templateView.Content = scroll;
			Content = templateView;
		}
	}
}

public class Prenotazione
{
	Int64 id;
	Int64 id_pren;
	String data;
	String local;
	String url;
	String root;
	String imp;
}

public class Prenotazioni
{
	Prenotazione pren;
}
