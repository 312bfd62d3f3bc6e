/*
 * Builds the row template for TransportPage's list in code rather than XAML. Each call gives a new
 * ViewCell whose controls bind by property name to the row's item, which the cell receives as its
 * BindingContext. Converters come from the application's resource dictionary by key, and font
 * sizes come from the platform's named sizes. Theme colors are attached as dynamic resources, so
 * they follow later changes to "primaryColor" and "secondaryColor". The tree is an optional date
 * header above a bordered card; the card holds a main grid and a closing-state bar below it.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix
{
    public partial class TransportPage : ContentPage
    {
        /// <summary>
        /// The factory of DetailViewTemplate: one new row for each item of the list.
        /// </summary>
        private object CreateDetailViewCell()
        {
            // A new TransportCellTemplate is built on every call, and every row gets its own
            // control tree, because a view can belong to only one parent at a time and can't be
            // shared between cells.
            return new TransportCellTemplate().LoadDataTemplate();
        }

        /// <summary>
        /// Holds no fields; its two static helpers read Application.Current.Resources and the
        /// platform, so Application.Current and the converter keys must exist before the first row
        /// is built.
        /// </summary>
        private sealed class TransportCellTemplate
        {
            /// <summary>
            /// Builds the tree from the leaves up and wraps it in a ViewCell. No binding names a
            /// source, so every path resolves against the item the list assigns to the cell. Paths
            /// are plain strings, so each must match the item's property name exactly as written
            /// here, including "LocationFullAdress". A wrong name gives an empty value rather than
            /// an exception.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Date header
                var dateLabel = new Label
                {
                    FontSize = GetFontSize(NamedSize.Large),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(0, 5, 0, 5)
                };
                // A dynamic resource keeps the link to the "primaryColor" key, so replacing that
                // resource later recolors rows that already exist.
                dateLabel.SetDynamicResource(Label.TextColorProperty, "primaryColor");
                dateLabel.SetBinding(Label.TextProperty, "OperationDate");

                var dateHeader = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 5, 0, 0)
                };
                // When DateHeaderIsVisible is false the header takes no space, and the row shows
                // only the card.
                dateHeader.SetBinding(VisualElement.IsVisibleProperty, "DateHeaderIsVisible");
                dateHeader.SetDynamicResource(VisualElement.BackgroundColorProperty, "secondaryColor");
                dateHeader.Children.Add(dateLabel);

                // Distance, cancelled badge and plates
                var distanceLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = GetFontSize(NamedSize.Small)
                };
                // The format puts a space before the value, so a LocationDistance of 12.5 shows as
                // " 12.5 Km".
                distanceLabel.SetBinding(Label.TextProperty, new Binding("LocationDistance", stringFormat: " {0} Km"));
                distanceLabel.SetDynamicResource(Label.TextColorProperty, "primaryColor");
                // The same LocationDistance path is bound twice: once for the text and once,
                // through the converter, for visibility. The label therefore disappears when there
                // is no distance instead of showing " Km".
                distanceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("LocationDistance", converter: GetConverter("isNotEmptyOrNullConverter")));

                var cancelledLabel = new Label
                {
                    Text = "CANCELLATO",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.Red,
                    TextColor = Color.White
                };
                // FillAndExpand lets the red badge take the width left between the distance label
                // and the plates.
                cancelledLabel.SetBinding(VisualElement.IsVisibleProperty, "IsDeletedState");

                var platesLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal
                };
                // ShowTruckPlate hides both plates together. Each plate frame also hides itself
                // when its own plate text is empty, so one plate can appear without the other.
                platesLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowTruckPlate");
                platesLayout.Children.Add(CreatePlateFrame(Color.Blue, "DrivingTruckPlate"));
                // Driving plate first, trailer plate second, both right-aligned by the container's
                // EndAndExpand.
                platesLayout.Children.Add(CreatePlateFrame(Color.Violet, "TrailerTruckPlate"));

                var topRow = new StackLayout
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 18,
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Placed in row 0, column 1 of mainGrid, which is the star-width column, so the
                // strip starts to the right of the 35-unit icon column.
                Grid.SetRow(topRow, 0);
                Grid.SetColumn(topRow, 1);
                // PlatesVisibility hides the whole strip, including the distance and cancelled
                // badge. Plates therefore need both PlatesVisibility and ShowTruckPlate to be
                // true.
                topRow.SetBinding(VisualElement.IsVisibleProperty, "PlatesVisibility");
                topRow.Children.Add(distanceLabel);
                topRow.Children.Add(cancelledLabel);
                topRow.Children.Add(platesLayout);

                // Operation type icon
                var typeImage = new CachedImage
                {
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(1)
                };
                // The path "." hands the entire item to tdToImageConverter, so the converter picks
                // the icon from the whole item rather than from a single property.
                typeImage.SetBinding(CachedImage.SourceProperty, new Binding(".", converter: GetConverter("tdToImageConverter")));

                var imageGrid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                // Sits in mainGrid row 1, the star-height middle row, inside the 35-unit column,
                // so the icon is scaled to that width by AspectFit.
                Grid.SetRow(imageGrid, 1);
                Grid.SetColumn(imageGrid, 0);
                imageGrid.Children.Add(typeImage);

                // Modified state
                var modifiedLabel = new Label
                {
                    Text = "CONFERMA MODIFICA",
                    FontSize = GetFontSize(NamedSize.Large),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Neither label sets a row or column, so both occupy the first cell of
                // modifiedGrid and are told apart only by the IsPiamod and IsPiainv flags.
                modifiedLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPiamod");

                var newLabel = new Label
                {
                    Text = "* NUOVO *",
                    FontSize = GetFontSize(NamedSize.Large),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    FontAttributes = FontAttributes.Italic
                };
                newLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPiainv");

                var modifiedGrid = new Grid
                {
                    Padding = new Thickness(2),
                    Margin = new Thickness(0),
                    RowSpacing = 2,
                    ColumnSpacing = 2
                };
                // Shares row 1, column 1 with detailsGrid. The Modified binding below decides
                // which of the two panels is shown there.
                Grid.SetRow(modifiedGrid, 1);
                Grid.SetColumn(modifiedGrid, 1);
                modifiedGrid.SetBinding(VisualElement.IsVisibleProperty, "Modified");
                modifiedGrid.Children.Add(modifiedLabel);
                modifiedGrid.Children.Add(newLabel);

                // Location details
                var locationNameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = GetFontSize(NamedSize.Medium),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                // Row 0, column 0 of locationGrid: the star-width column, leaving column 1 for the
                // grouped-count badge.
                Grid.SetRow(locationNameLabel, 0);
                Grid.SetColumn(locationNameLabel, 0);
                locationNameLabel.SetBinding(Label.TextProperty, "LocationViewName");

                var inStockLabel = new Label
                {
                    Text = "PRENDI DA MAGAZZINO",
                    TextColor = Color.Red,
                    Margin = new Thickness(0, 0, 10, 0)
                };
                // IsInStock and IsFromStock each control one red notice, shown before the time on
                // the same line.
                inStockLabel.SetBinding(VisualElement.IsVisibleProperty, "IsInStock");

                var fromStockLabel = new Label
                {
                    Text = "PORTA IN MAGAZZINO",
                    TextColor = Color.Red,
                    Margin = new Thickness(0, 0, 10, 0)
                };
                fromStockLabel.SetBinding(VisualElement.IsVisibleProperty, "IsFromStock");

                var timeLabel = new Label
                {
                    FontSize = GetFontSize(NamedSize.Micro),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                Grid.SetRow(timeLabel, 1);
                Grid.SetColumn(timeLabel, 0);
                timeLabel.SetBinding(Label.TextProperty, "OperationTime");
                // Both the text and its color come from the item, so each row can color its own
                // time.
                timeLabel.SetBinding(Label.TextColorProperty, "OperationTimeColor");

                var stockLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                // Row 1 of locationGrid holds a horizontal line with the stock notices first and
                // then the time.
                Grid.SetRow(stockLayout, 1);
                Grid.SetColumn(stockLayout, 0);
                stockLayout.Children.Add(inStockLabel);
                stockLayout.Children.Add(fromStockLabel);
                stockLayout.Children.Add(timeLabel);

                var addressLabel = new Label
                {
                    FontSize = GetFontSize(NamedSize.Micro),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                // No column is set, so the address stays in the star column. TailTruncation keeps
                // it on one line and cuts the end when it is too long.
                Grid.SetRow(addressLabel, 2);
                addressLabel.SetBinding(Label.TextProperty, "LocationFullAdress");

                var groupedCountLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Color.White,
                    FontSize = GetFontSize(NamedSize.Medium)
                };
                groupedCountLabel.SetBinding(Label.TextProperty, "NGrouped");

                // A 30×30 request with CornerRadius 15 draws the brown badge as a circle around
                // the NGrouped count.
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
                // Column 1 is the Auto-width column, and the span of 3 lets the badge stand beside
                // all three text rows instead of stretching any one of them.
                Grid.SetRowSpan(groupedFrame, 3);
                groupedFrame.SetBinding(VisualElement.IsVisibleProperty, "IsGrouped");

                // Star column for the text and Auto column for the badge. Three Auto rows hold the
                // name, the stock/time line and the address in that order.
                var locationGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                Grid.SetRow(locationGrid, 0);
                locationGrid.Children.Add(locationNameLabel);
                locationGrid.Children.Add(stockLayout);
                locationGrid.Children.Add(addressLabel);
                locationGrid.Children.Add(groupedFrame);

                var detailsGrid = new Grid
                {
                    Padding = new Thickness(2),
                    Margin = new Thickness(0),
                    RowSpacing = 2,
                    ColumnSpacing = 2
                };
                Grid.SetRow(detailsGrid, 1);
                Grid.SetColumn(detailsGrid, 1);
                // Modified passed through inverseBoolConverter, so this panel takes turns with
                // modifiedGrid in the same cell: one shows the location details and the other the
                // modification notice.
                detailsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Modified", converter: GetConverter("inverseBoolConverter")));
                detailsGrid.Children.Add(locationGrid);

                // Column 0 is a fixed 35 units for the icon and column 1 takes the rest. Row 0
                // sizes to the top strip, and row 1 takes the remaining height.
                var mainGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0),
                    Padding = new Thickness(2),
                    RowSpacing = 2,
                    ColumnSpacing = 2,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(35) },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                // Children added later are drawn above earlier ones, which matters only where
                // cells are shared, as for modifiedGrid and detailsGrid.
                mainGrid.Children.Add(topRow);
                mainGrid.Children.Add(imageGrid);
                mainGrid.Children.Add(modifiedGrid);
                mainGrid.Children.Add(detailsGrid);

                // Closing state bar
                var stateDescriptionLabel = new Label
                {
                    FontSize = GetFontSize(NamedSize.Micro),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The description fills the star column, and the time sits in the Auto column at
                // the right edge.
                Grid.SetColumn(stateDescriptionLabel, 0);
                stateDescriptionLabel.SetBinding(Label.TextProperty, "StateDescription");

                var stateTimeLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    FontSize = GetFontSize(NamedSize.Micro),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.White
                };
                Grid.SetColumn(stateTimeLabel, 1);
                // For a StateTimeOut of 14:30 the label reads "Alle: 14:30".
                stateTimeLabel.SetBinding(Label.TextProperty, new Binding("StateTimeOut", stringFormat: "Alle: {0}"));

                var stateGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    Padding = new Thickness(1),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                // The item carries its state color as text, and stringToColorConverter turns it
                // into the bar's background.
                stateGrid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("StateColor", converter: GetConverter("stringToColorConverter")));
                stateGrid.SetBinding(VisualElement.IsVisibleProperty, "IsCloseState");
                stateGrid.Children.Add(stateDescriptionLabel);
                stateGrid.Children.Add(stateTimeLabel);

                var stateLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                stateLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "primaryColor");
                // The outer layout is bound to IsCloseState as well, so when the state is not
                // closing the bar's space collapses too, not only the inner grid.
                stateLayout.SetBinding(VisualElement.IsVisibleProperty, "IsCloseState");
                stateLayout.Children.Add(stateGrid);

                var contentLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                contentLayout.Children.Add(mainGrid);
                contentLayout.Children.Add(stateLayout);

                // The integer overload of FromRgba takes 0–255 values, so alpha 34 is about 13%
                // opacity: a faint grey behind the card content.
                var cardFrame = new Frame
                {
                    HasShadow = false,
                    Margin = new Thickness(2),
                    BackgroundColor = Color.FromRgba(199, 199, 199, 34),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0),
                    CornerRadius = 2,
                    Content = contentLayout
                };
                // The border follows "primaryColor" dynamically, like the date text and the state
                // bar's backing.
                cardFrame.SetDynamicResource(Frame.BorderColorProperty, "primaryColor");

                var rootLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The header is added before the card, so the date appears above the row it
                // introduces.
                rootLayout.Children.Add(dateHeader);
                rootLayout.Children.Add(cardFrame);

                // The ViewCell wraps the whole tree and is returned as object to the caller.
                return new ViewCell
                {
                    View = rootLayout
                };
            }

            /// <summary>
            /// Builds one plate badge. A white label is centered between two transparent 5-unit
            /// columns inside a frame of the given color, so the color shows as bands on each side.
            /// The same platePath drives both the text and the visibility.
            /// </summary>
            private static Frame CreatePlateFrame(Color backgroundColor, string platePath)
            {
                var leftSpacer = new BoxView
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Color = Color.Transparent
                };
                Grid.SetColumn(leftSpacer, 0);

                var plateLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(2, 0, 2, 0),
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = GetFontSize(NamedSize.Micro),
                    TextColor = Color.Black,
                    BackgroundColor = Color.White
                };
                Grid.SetColumn(plateLabel, 1);
                // platePath is a property name on the row's item, for example "DrivingTruckPlate".
                plateLabel.SetBinding(Label.TextProperty, platePath);

                var rightSpacer = new BoxView
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Color = Color.Transparent
                };
                Grid.SetColumn(rightSpacer, 2);

                // The 5 + star + 5 columns with zero spacing keep the colored bands equal, and the
                // label takes the rest of the 80-unit frame width.
                var plateGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    ColumnSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(5) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(5) }
                    }
                };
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
                // The frame hides itself when the plate text is empty or null, independently of
                // the container's ShowTruckPlate binding.
                plateFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding(platePath, converter: GetConverter("isNotEmptyOrNullConverter")));
                return plateFrame;
            }

            /// <summary>
            /// Looks the key up in the application resources every time it is called, so all rows
            /// share the single converter instance stored under each key. A missing key or a value
            /// that isn't an IValueConverter fails here while the row is built.
            /// </summary>
            private static IValueConverter GetConverter(string key)
            {
                return (IValueConverter)Application.Current.Resources[key];
            }

            private static double GetFontSize(NamedSize size)
            {
                // Returns the platform's size for the named size as it applies to Label, so the
                // fonts follow each platform's defaults rather than fixed numbers.
                return Device.GetNamedSize(size, typeof(Label));
            }
        }
    }
}
