/*
 * Builds the row template for a four-column table of transport dimensions. Each row is a black
 * grid whose one-unit column spacing and padding show through between white labels as borders.
 * Each label binds one property through a converter found in page or application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix
{
    public partial class TransportDetailPage : ContentPage
    {
        public TransportDetailPage()
        {
            InitializeComponent();
        }

        internal DataTemplate CreateDimensionsTemplate()
        {
            // The factory runs once for each row the template creates, so every row gets its own
            // grid and labels.
            return new DataTemplate(() =>
            {
                // Top padding is zero, so each row draws only left, right and bottom borders.
                var grid = new Grid
                {
                    BackgroundColor = Color.Black,
                    ColumnSpacing = 1d,
                    RowSpacing = 0d,
                    Padding = new Thickness(1d, 0d, 1d, 1d),
                    Margin = new Thickness(0d)
                };

                for (int column = 0; column < 4; column++)
                {
                    // Star widths split the row into four equal columns.
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                }

                AddDimensionLabel(grid, 0, "Width");
                AddDimensionLabel(grid, 1, "Length");
                AddDimensionLabel(grid, 2, "Height");
                AddDimensionLabel(grid, 3, "Kg");

                return grid;
            });
        }

        private void AddDimensionLabel(Grid grid, int column, string path)
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.White
            };
            Grid.SetColumn(label, column);
            // If no converter resource is found, the converter is null and the value binds
            // unconverted.
            label.SetBinding(Label.TextProperty, new Binding(path, BindingMode.Default, GetDoubleNullConverter()));
            grid.Children.Add(label);
        }

        private IValueConverter GetDoubleNullConverter()
        {
            object converter;
            // Page resources are checked first, so a page entry overrides an application entry
            // with the same key.
            if (Resources != null && Resources.TryGetValue("doubleNullConverter", out converter))
            {
                // A page resource under this key that is not an IValueConverter yields null, and
                // application resources are then not searched.
                return converter as IValueConverter;
            }
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue("doubleNullConverter", out converter))
            {
                return converter as IValueConverter;
            }
            return null;
        }
    }
}
