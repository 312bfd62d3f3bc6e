/*
 * Builds a fixed-size image and an Entry side by side in a horizontal StackLayout. Its
 * placeholder, password mode and icon are bindable properties of the outer view. The inner
 * controls are bound to those properties with this view as their source, so a page binds only to
 * CustomInput and the values pass through to the inner controls. The entry is kept so that focus
 * can be moved to it from outside.
 */
using System;
using Xamarin.Forms;

namespace meltetix
{
    /// <summary>
    /// An entry with an icon in front of it. Value follows the entry's text both ways, and
    /// Completed is raised when the user confirms the entry.
    /// </summary>
    public class CustomInput : ContentView
    {
        /// <summary>
        /// The default mode is TwoWay, so a page that binds Value without naming a mode still gets
        /// the typed text written back to its own source.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(string), typeof(CustomInput), null, BindingMode.TwoWay);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(CustomInput), null);

        public static readonly BindableProperty IsPasswordProperty =
            BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(CustomInput), false);

        public static readonly BindableProperty HeaderIconSourceProperty =
            BindableProperty.Create(nameof(HeaderIconSource), typeof(ImageSource), typeof(CustomInput), null);

        /// <summary>
        /// Created once in the constructor; SetFocus reaches the inner entry through this field.
        /// </summary>
        private readonly Entry _entry;

        public event EventHandler Completed;

        public CustomInput()
        {
            var icon = new Image
            {
                WidthRequest = 25,
                HeightRequest = 25,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit
            };
            // Giving the binding an explicit source makes it ignore the BindingContext the image
            // inherits from the page, so HeaderIconSource is read from this view and not from the
            // page's view model.
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(HeaderIconSource), source: this));

            _entry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            // Typing sets Entry.Text, this binding writes it to Value, and Value's own two-way
            // binding then carries it on to the page's model.
            _entry.SetBinding(Entry.TextProperty, new Binding(nameof(Value), BindingMode.TwoWay, source: this));
            _entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            _entry.SetBinding(Entry.IsPasswordProperty, new Binding(nameof(IsPassword), source: this));
            // The sender is replaced with this view, so handlers receive the CustomInput and not
            // the inner Entry.
            _entry.Completed += (sender, e) => Completed?.Invoke(this, e);

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { icon, _entry }
            };
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set { SetValue(IsPasswordProperty, value); }
        }

        public ImageSource HeaderIconSource
        {
            get { return (ImageSource)GetValue(HeaderIconSourceProperty); }
            set { SetValue(HeaderIconSourceProperty, value); }
        }

        /// <summary>
        /// Moves the focus to the entry inside.
        /// </summary>
        public void SetFocus()
        {
            _entry.Focus();
        }
    }
}
