/*
 * Builds the transport detail view in code as a vertical stack with four sections: customer, note,
 * paired location and packages. Each section binds by property path to whatever binding context
 * the view receives. CreateDetailTemplateView assembles the sections, calling CreateSectionHeader
 * for each titled header, CreateHeaderCell for the four package column headings, and FindConverter
 * to fetch a value converter from page resources, then from application resources. Package rows
 * come from CreatePackageDetailView through a bindable layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace meltetix
{
    public partial class TransportDetailPage : ContentPage
    {
        private View CreateDetailTemplateView()
        {
            var content = new StackLayout();
            // The name scope attached to the root stack is where the RegisterName calls below
            // record "NoteBox" and "ColliBox", so those boxes can be found by name within this
            // built tree.
            var nameScope = new NameScope();
            NameScope.SetNameScope(content, nameScope);

            // Customer
            var customerBox = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            customerBox.Children.Add(CreateSectionHeader(new Label { Text = "Per conto di" }, new Thickness(5, 15, 5, 0)));
            var customerName = new Label
            {
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            customerName.SetBinding(Label.TextProperty, "Customer.Name");
            customerBox.Children.Add(customerName);
            content.Children.Add(customerBox);

            // Note
            var noteBox = new StackLayout { Margin = new Thickness(5, 5, 5, 0) };
            nameScope.RegisterName("NoteBox", noteBox);
            // StyleId is set to the registered name only when empty, so a value already present is
            // kept.
            if (noteBox.StyleId == null)
                noteBox.StyleId = "NoteBox";
            noteBox.Children.Add(CreateSectionHeader(new Label { Text = "Note" }, new Thickness(0)));
            var note = new Label
            {
                FontAttributes = FontAttributes.Italic,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            note.SetBinding(Label.TextProperty, "Note");
            noteBox.Children.Add(note);
            content.Children.Add(noteBox);

            // Paired location
            var locationBox = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            // Visibility of the whole location section depends on the converter found under this
            // key, applied to PairedLocation.FullAddress.
            locationBox.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("PairedLocation.FullAddress", converter: FindConverter("isNotEmptyOrNullConverter")));
            var locationTitle = new Label();
            locationTitle.SetBinding(Label.TextProperty, "PairedLocation.DescriptionTitle");
            locationBox.Children.Add(CreateSectionHeader(locationTitle, new Thickness(5, 5, 5, 0)));

            var locationGrid = new Grid { Margin = new Thickness(5, 5, 5, 0) };
            locationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Column 0 takes the remaining width and column 1 is fixed at 50 units, but the text
            // stack spans both columns, so the text can run across the full width.
            locationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            var mapTap = new TapGestureRecognizer();
            // The recognizer sits on the whole grid, so a tap anywhere on the name or address
            // calls MapCon_Tapped.
            mapTap.Tapped += MapCon_Tapped;
            locationGrid.GestureRecognizers.Add(mapTap);

            var locationText = new StackLayout();
            Grid.SetColumn(locationText, 0);
            Grid.SetColumnSpan(locationText, 2);
            var locationName = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
            locationName.SetBinding(Label.TextProperty, "PairedLocation.Name");
            locationText.Children.Add(locationName);
            var locationAddress = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
            locationAddress.SetBinding(Label.TextProperty, "PairedLocation.FullAddress");
            locationText.Children.Add(locationAddress);
            locationGrid.Children.Add(locationText);
            locationBox.Children.Add(locationGrid);
            content.Children.Add(locationBox);

            // Packages
            var colliBox = new StackLayout();
            nameScope.RegisterName("ColliBox", colliBox);
            if (colliBox.StyleId == null)
                colliBox.StyleId = "ColliBox";
            // Unlike the location section, this section's visibility binds straight to a bool
            // property with no converter.
            colliBox.SetBinding(VisualElement.IsVisibleProperty, "IsColliSectionVisible");
            var colliTitle = new Label();
            // The count is formatted into the title, so an NColli of 3 shows "Colli (3)".
            colliTitle.SetBinding(Label.TextProperty, new Binding("NColli", stringFormat: "Colli ({0})"));
            colliBox.Children.Add(CreateSectionHeader(colliTitle, new Thickness(5, 5, 5, 0)));

            var colliGrid = new Grid
            {
                Margin = new Thickness(5, 5, 5, 0),
                HorizontalOptions = LayoutOptions.Center,
                RowSpacing = 0
            };
            // The three star columns split the grid's width 1:15:1, and the header and package
            // rows go in the wide middle column.
            colliGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            colliGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15, GridUnitType.Star) });
            colliGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Row 0 sizes to the header, and row 1 takes the remaining height for the package
            // rows.
            colliGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            colliGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // The black background shows through the 1-unit column spacing and padding around the
            // white header cells, drawing thin grid lines.
            var headerGrid = new Grid
            {
                BackgroundColor = Color.Black,
                ColumnSpacing = 1,
                RowSpacing = 0,
                Padding = new Thickness(1)
            };
            Grid.SetRow(headerGrid, 0);
            Grid.SetColumn(headerGrid, 1);
            // Four equal columns, one for each of the headings added below at columns 0 to 3.
            for (int column = 0; column < 4; column++)
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.Children.Add(CreateHeaderCell("Larg.(m)", 0));
            headerGrid.Children.Add(CreateHeaderCell("Lung.(m)", 1));
            headerGrid.Children.Add(CreateHeaderCell("Alt.(m)", 2));
            headerGrid.Children.Add(CreateHeaderCell("Peso (kg)", 3));
            colliGrid.Children.Add(headerGrid);

            var packagesLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Spacing = 0
            };
            Grid.SetRow(packagesLayout, 1);
            Grid.SetColumn(packagesLayout, 1);
            // Each item in PackagesDetail becomes one child built by CreatePackageDetailView; an
            // empty or null source leaves only the header visible.
            packagesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "PackagesDetail");
            // Zero spacing, padding and margin stack the rows directly under the header with no
            // gaps.
            BindableLayout.SetItemTemplate(packagesLayout, new DataTemplate(CreatePackageDetailView));
            colliGrid.Children.Add(packagesLayout);
            colliBox.Children.Add(colliGrid);
            content.Children.Add(colliBox);

            return content;
        }

        /// <summary>
        /// Changes the label passed in (color, bold, small size) and places it above a 1-unit line.
        /// Both use the dynamic resource "primaryColor", so they follow later changes to that
        /// resource.
        /// </summary>
        private static StackLayout CreateSectionHeader(Label title, Thickness margin)
        {
            title.SetDynamicResource(Label.TextColorProperty, "primaryColor");
            title.FontAttributes = FontAttributes.Bold;
            title.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            var line = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            line.SetDynamicResource(VisualElement.BackgroundColorProperty, "primaryColor");

            // The caller supplies the margin, letting each section set its own top spacing, such
            // as 15 for the customer header and 0 for the note.
            var header = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 2,
                Margin = margin
            };
            header.Children.Add(title);
            header.Children.Add(line);
            return header;
        }

        private static Label CreateHeaderCell(string text, int column)
        {
            // A white background on each cell covers the black header grid except at the spacing
            // gaps.
            var cell = new Label
            {
                Text = text,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.White,
                Padding = new Thickness(0, 2)
            };
            // The caller's column index places the cell within headerGrid's four columns.
            Grid.SetColumn(cell, column);
            return cell;
        }

        private IValueConverter FindConverter(string key)
        {
            object converter;
            // The page's own Resources are searched first; application resources are tried only
            // when the key is missing there and Application.Current exists.
            if (!Resources.TryGetValue(key, out converter) && Application.Current != null)
                Application.Current.Resources.TryGetValue(key, out converter);
            // Returns null when the key is found nowhere, or when the object found is not an
            // IValueConverter.
            return converter as IValueConverter;
        }
    }
}
