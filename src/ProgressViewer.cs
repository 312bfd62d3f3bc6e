/*
 * Draws a segmented progress bar as a grid with one equal-width column per step, plus a bold
 * percentage label laid over it. Columns up to the current progress are filled with the progress
 * color. Each bindable property's change callback calls the matching property setter, which stores
 * the value and calls Refresh. Every change therefore rebuilds the grid columns, their fill and
 * the label. Progress is a fraction, so 0.5 shows as "50 %".
 */
using System;
using Xamarin.Forms;

namespace meltetix
{
    public class ProgressViewer : ContentView
    {
        /// <summary>
        /// Created once in the constructor and reused, because Refresh only replaces the grid's
        /// columns and children and the label's text and color.
        /// </summary>
        Grid grid;
        Label label;

        /// <summary>
        /// Defaults to null, which Refresh draws as empty segments and "0 %". The callback casts
        /// its target to ProgressViewer, so the property only works on this view.
        /// </summary>
        public static BindableProperty ProgressProperty
            = BindableProperty.CreateAttached("Progress", typeof(double?), typeof(BindableObject),
                null, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate((bindable, oldvalue, newvalue) =>
                {
                    var viewer = (ProgressViewer)bindable;
                    viewer.Progress = (double?)newvalue;
                }), null, null, null);

        public double? Progress
        {
            get { return (double?)GetValue(ProgressProperty); }
            set
            {
                SetValue(ProgressProperty, value);
                Refresh();
            }
        }



        public static BindableProperty ProgressStepsProperty
            = BindableProperty.CreateAttached("ProgressSteps", typeof(int), typeof(BindableObject),
                10, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate((bindable, oldvalue, newvalue) =>
                {
                    var viewer = (ProgressViewer)bindable;
                    viewer.ProgressSteps = (int)newvalue;
                }), null, null, null);

        public int ProgressSteps
        {
            get { return (int)GetValue(ProgressStepsProperty); }
            set
            {
                SetValue(ProgressStepsProperty, value);
                Refresh();
            }
        }


        public static BindableProperty ProgressColorProperty
            = BindableProperty.CreateAttached("ProgressColor", typeof(Color), typeof(BindableObject),
                Color.Orange, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate((bindable, oldvalue, newvalue) =>
                {
                    var viewer = (ProgressViewer)bindable;
                    viewer.ProgressColor = (Color)newvalue;
                }), null, null, null);

        public Color ProgressColor
        {
            get { return (Color)GetValue(ProgressColorProperty); }
            set
            {
                SetValue(ProgressColorProperty, value);
                Refresh();
            }
        }


        public static BindableProperty TextColorProperty
            = BindableProperty.CreateAttached("TextColor", typeof(Color), typeof(BindableObject),
                Color.Black, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate((bindable, oldvalue, newvalue) =>
                {
                    var viewer = (ProgressViewer)bindable;
                    viewer.TextColor = (Color)newvalue;
                }), null, null, null);

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set
            {
                SetValue(TextColorProperty, value);
                Refresh();
            }
        }


        public ProgressViewer()
        {
            this.grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
            };

            this.label = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = TextColor
            };

            RelativeLayout rel = new RelativeLayout();
            rel.Children.Add(grid, Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => {
                    return parent.Width;
                }),
                Constraint.RelativeToParent((parent) => {
                    return parent.Height;
                }));

            // The label's left edge is pinned to half the parent's width and its height to the
            // parent's, with no width constraint, so the text starts at the middle rather than
            // being centred on it.
            rel.Children.Add(label,
                Constraint.RelativeToParent((parent) => {
                    return (parent.Width / 2);
                }), null, null,
                Constraint.RelativeToParent((parent) => {
                    return parent.Height;
                }));

            this.Content = rel;

            // Draws the initial state from the defaults: ten empty columns and "0 %".
            Refresh();

        }

        public void Refresh()
        {
            grid.Children.Clear();
            label.TextColor = TextColor;

            // With zero steps the method stops right after clearing the children, so no segments
            // are drawn and the label text keeps its previous value.
            if (ProgressSteps == 0)
                return;

            grid.ColumnDefinitions = new ColumnDefinitionCollection();

            for (int i = 0; i < ProgressSteps; i++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            double perc_per_step = 100d / this.ProgressSteps;

            // Converts progress to a segment index. For example, 0.37 with 10 steps gives 10 % per
            // step and floor(37 / 10) = 3.
            double curr = Progress == null ? 0 : Math.Floor(Progress.Value * 100 / perc_per_step);

            // A null Progress makes this comparison false, so null, zero or negative progress adds
            // no segment layouts and every column stays empty.
            if (this.ProgressSteps > 0 && Progress > 0)
            {
                for (int i = 0; i < ProgressSteps; i++)
                {
                    StackLayout layout = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    };

                    // Uses <= so the segment holding the current value is filled too. At 0.37 the
                    // columns at indices 0 to 3 are colored, and even 0.01 fills the first column.
                    if (i <= curr)
                        layout.BackgroundColor = ProgressColor;

                    grid.Children.Add(layout, i, 0);
                }
            }

            // Rounds to one decimal, so 0.375 shows as "37.5 %". The number is formatted with the
            // current culture's decimal separator.
            label.Text = Progress == null ? "0 %" : Math.Round(Progress.Value * 100, 1) + " %";
        }
    }
}
