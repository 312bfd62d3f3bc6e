/*
 * Builds the view for one package row: a data template creates a black four-column grid whose
 * white labels bind to Width, Length, Height and Kg through a converter looked up in the page's
 * resources, then the application's. The black background shows through the one-unit column gaps
 * and padding as lines around the white cells.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix
{
	public partial class TransportDetailPage : ContentPage
	{
		/// <summary>
		/// The factory of the package rows: one row of the package template for each package.
		/// </summary>
		object CreatePackageDetailView()
		{
			// Each call builds a new template and instantiates it once, so every row gets its own
			// grid and labels.
			return CreateColliTemplate().CreateContent();
		}

		DataTemplate CreateColliTemplate()
		{
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					BackgroundColor = Color.Black,
					ColumnSpacing = 1,
					RowSpacing = 0,
					Padding = new Thickness(1, 0, 1, 1),
					Margin = new Thickness(0)
				};
				for (int column = 0; column < 4; column++)
					grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				var converter = ResolveDoubleNullConverter();
				grid.Children.Add(CreateColliCell("Width", converter), 0, 0);
				grid.Children.Add(CreateColliCell("Length", converter), 1, 0);
				grid.Children.Add(CreateColliCell("Height", converter), 2, 0);
				grid.Children.Add(CreateColliCell("Kg", converter), 3, 0);
				return grid;
			});
		}

		static Label CreateColliCell(string path, IValueConverter converter)
		{
			var label = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				BackgroundColor = Color.White
			};
			label.SetBinding(Label.TextProperty, new Binding(path, converter: converter));
			return label;
		}

		IValueConverter ResolveDoubleNullConverter()
		{
			object converter;
			// Page resources are checked before application ones; if neither holds the key, the
			// bindings get a null converter and use default conversion.
			if (Resources != null && Resources.TryGetValue("doubleNullConverter", out converter))
				return (IValueConverter)converter;
			if (Application.Current != null && Application.Current.Resources != null
				&& Application.Current.Resources.TryGetValue("doubleNullConverter", out converter))
				return (IValueConverter)converter;
			return null;
		}
	}
}
