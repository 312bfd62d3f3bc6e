/*
 * Builds the transport page's whole visual tree in code and binds every element by property name
 * to the page's BindingContext. A tappable card shows the next transport, with a pull-to-refresh
 * list of mission details below it and an empty-list panel sharing the same grid row. A
 * read-confirmation bar, to-do/done buttons and a notes search bar complete the page.
 */
using FFImageLoading.Forms;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix
{
    public partial class TransportPage : ContentPage
    {
        /// <summary>
        /// The converter instances are created once and used both as page resources and directly in
        /// bindings. In column 1 of the transport grid, modifiedLayout shows when
        /// NextTransport.Modified is true and locationGrid when it is false, via the inverse
        /// converter, so only one of them is visible at a time.
        /// </summary>
        private void InitializeComponent()
        {
            var typeToImageConverter = new TypeToImageConverter();
            var tdToImageConverter = new TDToImageConverter();
            var isNotEmptyOrNullConverter = new IsNotEmptyOrNullConverter();
            var boolToColorConverter = new BoolToColorConverter();
            var inverseBoolConverter = new InverseBoolConverter();
            var stringToColorConverter = new StringToColorConverter();

            TransportControl = this;
            DetailViewTemplate = new DataTemplate(CreateDetailViewCell);

            Resources = new ResourceDictionary
            {
                { "typeToImageConverter", typeToImageConverter },
                { "tdToImageConverter", tdToImageConverter },
                { "isNotEmptyOrNullConverter", isNotEmptyOrNullConverter },
                { "boolToColorConverter", boolToColorConverter },
                { "inverseBoolConverter", inverseBoolConverter },
                { "stringToColorConverter", stringToColorConverter },
                { "detailViewTemplate", DetailViewTemplate }
            };

            this.SetBinding(Page.TitleProperty, "Username");
            NavigationPage.SetHasNavigationBar(this, false);

            // Next transport header
            var headerLabel = new Label
            {
                Margin = new Thickness(43, 0, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            headerLabel.SetBinding(Label.TextProperty, "HeaderText");
            headerLabel.SetDynamicResource(Label.TextColorProperty, "primaryColor");

            var operationDateLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            operationDateLabel.SetDynamicResource(Label.TextColorProperty, "primaryColor");
            operationDateLabel.SetBinding(Label.TextProperty, "NextTransport.OperationDate");

            var drivingPlateFrame = CreatePlateFrame(Color.Blue, "NextTransport.DrivingTruckPlate", isNotEmptyOrNullConverter);
            var trailerPlateFrame = CreatePlateFrame(Color.Violet, "NextTransport.TrailerTruckPlate", isNotEmptyOrNullConverter);

            var headerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HeightRequest = 18,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            headerLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "secondaryColor");
            headerLayout.Children.Add(headerLabel);
            headerLayout.Children.Add(operationDateLabel);
            headerLayout.Children.Add(drivingPlateFrame);
            headerLayout.Children.Add(trailerPlateFrame);

            // Next transport body
            var transportImage = new CachedImage
            {
                Margin = new Thickness(3),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(transportImage, 0);
            transportImage.SetBinding(CachedImage.SourceProperty, new Binding("NextTransport", converter: tdToImageConverter));

            var imageGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center
            };
            imageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            imageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            imageGrid.Children.Add(transportImage);

            var confirmModifyLabel = new Label
            {
                Text = "CONFERMA MODIFICA",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            confirmModifyLabel.SetBinding(VisualElement.IsVisibleProperty, "NextTransport.IsPiamod");

            var newLabel = new Label
            {
                Text = "* NUOVO *",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Italic
            };
            newLabel.SetBinding(VisualElement.IsVisibleProperty, "NextTransport.IsPiainv");

            var modifiedLayout = new StackLayout();
            Grid.SetColumn(modifiedLayout, 1);
            modifiedLayout.SetBinding(VisualElement.IsVisibleProperty, "NextTransport.Modified");
            modifiedLayout.Children.Add(confirmModifyLabel);
            modifiedLayout.Children.Add(newLabel);

            var locationNameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                VerticalOptions = LayoutOptions.Center
            };
            locationNameLabel.SetBinding(Label.TextProperty, "NextTransport.LocationViewName");

            var locationNameLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            locationNameLayout.Children.Add(locationNameLabel);

            var distanceLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center
            };
            distanceLabel.SetBinding(Label.TextProperty, "NextTransport.LocationDistance", stringFormat: "{0} Km");
            distanceLabel.SetDynamicResource(Label.TextColorProperty, "primaryColor");

            var distanceLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(distanceLayout, 1);
            distanceLayout.Children.Add(distanceLabel);

            var inStockLabel = new Label
            {
                Text = "PRENDI DA MAGAZZINO",
                TextColor = Color.Red,
                Margin = new Thickness(0, 0, 10, 0)
            };
            inStockLabel.SetBinding(VisualElement.IsVisibleProperty, "NextTransport.IsInStock");

            var fromStockLabel = new Label
            {
                Text = "PORTA IN MAGAZZINO",
                TextColor = Color.Red,
                Margin = new Thickness(0, 0, 10, 0)
            };
            fromStockLabel.SetBinding(VisualElement.IsVisibleProperty, "NextTransport.IsFromStock");

            var operationTimeLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.WordWrap
            };
            operationTimeLabel.SetBinding(Label.TextProperty, "NextTransport.OperationTime");
            operationTimeLabel.SetBinding(Label.TextColorProperty, "NextTransport.OperationTimeColor");

            var operationLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(operationLayout, 2);
            operationLayout.Children.Add(inStockLabel);
            operationLayout.Children.Add(fromStockLabel);
            operationLayout.Children.Add(operationTimeLabel);

            var fullAddressLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Italic,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(fullAddressLabel, 3);
            Grid.SetColumnSpan(fullAddressLabel, 2);
            fullAddressLabel.SetDynamicResource(Label.TextColorProperty, "primaryColor");
            fullAddressLabel.SetBinding(Label.TextProperty, "NextTransport.LocationFullAdress");

            var groupedCountLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            groupedCountLabel.SetBinding(Label.TextProperty, "NextTransport.NGrouped");

            var groupedFrame = new Frame
            {
                Margin = new Thickness(2),
                CornerRadius = 15,
                WidthRequest = 30,
                HasShadow = false,
                BackgroundColor = Color.Brown,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 30,
                Padding = new Thickness(1),
                Content = groupedCountLabel
            };
            Grid.SetRow(groupedFrame, 0);
            Grid.SetColumn(groupedFrame, 1);
            Grid.SetRowSpan(groupedFrame, 3);
            groupedFrame.SetBinding(VisualElement.IsVisibleProperty, "NextTransport.IsGrouped");

            var locationGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid.SetColumn(locationGrid, 1);
            locationGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("NextTransport.Modified", converter: inverseBoolConverter));
            locationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            locationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            locationGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            locationGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            locationGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            locationGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            locationGrid.Children.Add(locationNameLayout);
            locationGrid.Children.Add(distanceLayout);
            locationGrid.Children.Add(operationLayout);
            locationGrid.Children.Add(fullAddressLabel);
            locationGrid.Children.Add(groupedFrame);

            var transportGrid = new Grid();
            Grid.SetRow(transportGrid, 0);
            transportGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });
            transportGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            transportGrid.Children.Add(imageGrid);
            transportGrid.Children.Add(modifiedLayout);
            transportGrid.Children.Add(locationGrid);

            var noteLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation,
                FontAttributes = FontAttributes.Italic,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(noteLabel, 0);
            Grid.SetRow(noteLabel, 1);
            noteLabel.SetBinding(Label.TextProperty, "NextTransport.Note");

            var bodyGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(2),
                RowSpacing = 2,
                ColumnSpacing = 2
            };
            Grid.SetColumn(bodyGrid, 0);
            Grid.SetRow(bodyGrid, 0);
            bodyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            bodyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            bodyGrid.Children.Add(transportGrid);
            bodyGrid.Children.Add(noteLabel);

            var nextTappedGesture = new TapGestureRecognizer();
            nextTappedGesture.SetBinding(TapGestureRecognizer.CommandProperty, "NextTappedCommand");
            nextTappedGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, "NextTransport");

            var nextDetailLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            nextDetailLayout.GestureRecognizers.Add(nextTappedGesture);
            nextDetailLayout.Children.Add(headerLayout);
            nextDetailLayout.Children.Add(bodyGrid);

            var nextDetailFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                CornerRadius = 0,
                Content = nextDetailLayout
            };
            Grid.SetRow(nextDetailFrame, 0);
            nextDetailFrame.SetDynamicResource(Frame.BorderColorProperty, "secondaryColor");
            nextDetailFrame.SetBinding(VisualElement.IsVisibleProperty, "NextDetailVisible");

            // Mission details list
            DetailViewList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HasUnevenRows = true,
                ItemTemplate = DetailViewTemplate,
                SeparatorVisibility = SeparatorVisibility.None,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsPullToRefreshEnabled = true,
                BackgroundColor = Color.White
            };
            Grid.SetRow(DetailViewList, 1);
            DetailViewList.SetBinding(VisualElement.IsVisibleProperty, "ListIsPopulated");
            DetailViewList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "FilteredMissionDetails");
            DetailViewList.SetBinding(ListView.RefreshCommandProperty, "RefreshCommand");
            DetailViewList.SetBinding(ListView.IsRefreshingProperty, "ProjectIsRefreshing");
            DetailViewList.ItemSelected += ListView_ItemSelected;
            DetailViewList.ItemAppearing += DetailViewList_ItemAppearing;

            // Empty list
            var emptyListLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = "Elenco vuoto",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            var refreshButton = new Button
            {
                BorderWidth = 1,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                Text = "RICARICA",
                FontAttributes = FontAttributes.Bold,
                BorderColor = Color.Black,
                BackgroundColor = Color.White,
                Margin = new Thickness(0, 30, 0, 0)
            };
            refreshButton.SetDynamicResource(VisualElement.StyleProperty, "buttonStyle");
            refreshButton.SetBinding(Button.CommandProperty, "ReadCommand");
            refreshButton.Clicked += Handle_RefreshButton_Clicked;

            var emptyListLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(emptyListLayout, 1);
            emptyListLayout.SetBinding(VisualElement.IsVisibleProperty, "ListIsEmpty");
            emptyListLayout.Children.Add(emptyListLabel);
            emptyListLayout.Children.Add(refreshButton);

            // Read confirmation
            var confirmReadButton = new Button
            {
                BorderWidth = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                Text = "CONFERMA LETTURA",
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.End,
                BorderColor = Color.Black,
                BackgroundColor = Color.White
            };
            confirmReadButton.SetBinding(VisualElement.IsVisibleProperty, "IsMissionToRead");
            confirmReadButton.SetBinding(VisualElement.IsEnabledProperty, "IsListScrolledToEnd");
            confirmReadButton.SetBinding(Button.CommandProperty, "ReadCommand");

            var confirmReadLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(5)
            };
            Grid.SetRow(confirmReadLayout, 2);
            confirmReadLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowActiveMissionDetails");
            confirmReadLayout.Children.Add(confirmReadButton);

            var mainGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 3
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.Children.Add(nextDetailFrame);
            mainGrid.Children.Add(DetailViewList);
            mainGrid.Children.Add(emptyListLayout);
            mainGrid.Children.Add(confirmReadLayout);

            // To do / done buttons
            var toDoButton = new Button
            {
                CornerRadius = 0,
                BorderWidth = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(toDoButton, 0);
            toDoButton.SetBinding(Button.TextProperty, "ButtonToDoText");
            toDoButton.SetDynamicResource(Button.BorderColorProperty, "primaryColor");
            toDoButton.SetBinding(VisualElement.BackgroundColorProperty, "ToDoButtonBackground");
            toDoButton.SetBinding(Button.TextColorProperty, "ToDoButtonTextColor");
            toDoButton.Clicked += Handle_ToDoButton_Clicked;

            var doneButton = new Button
            {
                CornerRadius = 0,
                BorderWidth = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(doneButton, 1);
            doneButton.SetBinding(Button.TextProperty, "ButtonDoneText");
            doneButton.SetDynamicResource(Button.BorderColorProperty, "primaryColor");
            doneButton.SetBinding(VisualElement.BackgroundColorProperty, "DoneButtonBackground");
            doneButton.SetBinding(Button.TextColorProperty, "DoneButtonTextColor");
            doneButton.Clicked += Handle_DoneButton_Clicked;

            var buttonsGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 40,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            buttonsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonsGrid.Children.Add(toDoButton);
            buttonsGrid.Children.Add(doneButton);

            // Search on the rows' notes
            var searchBar = new SearchBar
            {
                Placeholder = "Cerca nelle note",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            searchBar.TextChanged += SearchBar_TextChanged;

            var rootLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rootLayout.Children.Add(searchBar);
            rootLayout.Children.Add(mainGrid);
            rootLayout.Children.Add(buttonsGrid);

            var pageContent = new ContentView
            {
                Content = rootLayout
            };
            pageContent.SetDynamicResource(TemplatedView.ControlTemplateProperty, "DefaultPageTemplate");

            Content = pageContent;
        }

        /// <summary>
        /// Builds a colored plate badge whose label text and frame visibility both come from the
        /// same platePath.
        /// </summary>
        private static Frame CreatePlateFrame(Color backgroundColor, string platePath, IValueConverter visibilityConverter)
        {
            var leftSpacer = new BoxView
            {
                HorizontalOptions = LayoutOptions.Start,
                Color = Color.Transparent
            };
            Grid.SetColumn(leftSpacer, 0);

            var plateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(2, 0, 2, 0),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = Color.Black,
                BackgroundColor = Color.White
            };
            Grid.SetColumn(plateLabel, 1);
            plateLabel.SetBinding(Label.TextProperty, platePath);

            var rightSpacer = new BoxView
            {
                HorizontalOptions = LayoutOptions.End,
                Color = Color.Transparent
            };
            Grid.SetColumn(rightSpacer, 2);

            var plateGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColumnSpacing = 0
            };
            // The two 5-unit side columns act as fixed padding, and the star column gives the
            // label the rest of the 80-unit frame width.
            plateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
            plateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            plateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
            plateGrid.Children.Add(leftSpacer);
            plateGrid.Children.Add(plateLabel);
            plateGrid.Children.Add(rightSpacer);

            var plateFrame = new Frame
            {
                HasShadow = false,
                CornerRadius = 3,
                Padding = new Thickness(1),
                Margin = new Thickness(0, 1, 0, 1),
                BackgroundColor = backgroundColor,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 80,
                VerticalOptions = LayoutOptions.Center,
                Content = plateGrid
            };
            // The plate value is passed through visibilityConverter, so the badge's visibility
            // follows that value rather than a separate flag.
            plateFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding(platePath, converter: visibilityConverter));
            return plateFrame;
        }
    }
}
