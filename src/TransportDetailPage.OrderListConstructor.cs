/*
 * Builds the transport detail page from a list item. The item's JSON is deserialized into the page
 * model, which becomes the page's binding context. Then one rounded button per MpOrder entry is
 * created in code and added to the Grp layout. Each button sits in a Frame inside a StackLayout
 * whose binding context is that entry, so its text, command parameter and highlight all bind to
 * the entry's Idx and Selected values. Clicks go to GrpButton_Clicked.
 */
using Newtonsoft.Json;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace meltetix
{
    public partial class TransportDetailPage : ContentPage
    {

        #region Constructor
        /// <summary>
		/// Initializes a new instance of the <see cref="TransportDetailPage"/> class.
		/// </summary>
        public TransportDetailPage(TransportOrderListView item)
        {
            // Named elements such as LeftCarousel and Grp are created here, so this call must come
            // before any use of them.
            InitializeComponent();
            BindingContext = JsonConvert.DeserializeObject<TransportDetailPageModel>(item.Json);
            LeftCarousel.IsBounceEnabled = false;

            for(int i=0;i<((TransportDetailPageModel)BindingContext).MpOrder.Length;i++) {
                Button GrpButton = new Button { BackgroundColor = Color.Transparent, HeightRequest = 30, CornerRadius = 10, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)), Margin = new Thickness(1), VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, WidthRequest = 40, BorderWidth = 1, Padding = new Thickness(5, 1), };
                // The label shows Idx passed through intPlusConverter. The converter is looked up
                // first in the page's own resources and otherwise in the application's, and that
                // second lookup throws if the key is missing there too.
                GrpButton.SetBinding(Button.TextProperty, new Binding { Path = "Idx", Converter = (IValueConverter)(Resources.TryGetValue("intPlusConverter", out var intPlusConverter) ? intPlusConverter : Application.Current.Resources["intPlusConverter"]) });
                GrpButton.SetDynamicResource(Button.TextColorProperty, "primaryColor");
                GrpButton.SetDynamicResource(Button.BorderColorProperty, "primaryColor");
                GrpButton.Clicked += GrpButton_Clicked;
                // The command parameter carries the raw Idx, not the converted label text.
                GrpButton.SetBinding(Button.CommandParameterProperty, new Binding { Path = "Idx" });
                // While the entry's Selected value matches "True", the button fills with
                // primaryColor and shows white text. Otherwise it keeps the transparent background
                // and primaryColor text and border set above.
                GrpButton.Triggers.Add(new DataTrigger(typeof(Button)){
                    Value="True",
                    Binding = new Binding { Path = "Selected" },
                    Setters = {
                        new Setter {
                            Property = Button.BackgroundColorProperty, Value = new DynamicResource("primaryColor")
                        },
                        new Setter {
                            Property = Button.TextColorProperty, Value = Color.White
                        }
                    }
                });

                var groupContainer = new StackLayout();
                // Attaches a CommonStates group to the container, whose Selected state sets a
                // white background.
                VisualStateManager.SetVisualStateGroups(groupContainer,
                            new VisualStateGroupList
                            {
                                new VisualStateGroup
                                {
                                    Name = "CommonStates",
                                    States =
                                    {
                                        new VisualState
                                        {
                                            Name = "Selected",
                                            Setters = {
                                                new Setter {
                                                    Property = Button.BackgroundColorProperty, Value = Color.White
                                                }
                                            }
                                        }
                                    }
                                }
                            });

                var groupItemContainer = new Frame
                {
                    Margin = new Thickness(2),
                    HasShadow = false,
                    CornerRadius=10,
                    HorizontalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0, 0, 0, 0),
                    BorderColor = Color.Transparent,
                    Content = GrpButton
                };

                groupContainer.Children.Add(groupItemContainer);
                // Setting the context on the outer container lets it flow through the Frame to the
                // button, so every binding above resolves against this MpOrder entry.
                groupContainer.BindingContext = ((TransportDetailPageModel)BindingContext).MpOrder[i];
                // Containers are appended in array order, so each one's position in Grp equals its
                // MpOrder index.
                Grp.Children.Add(groupContainer);
            }

        }
		#endregion

	}
}
