/*
 * Builds the row template for the page's picture list: each item is bound directly as the image
 * source and shown in a ViewCell as an aspect-fit image with zoom and auto-framing turned on.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix
{
	public partial class TransportDetailStatePage : ContentPage
	{
		DataTemplate CreatePictureTemplate()
		{
			return new DataTemplate(() =>
			{
				var image = new CustomImage
				{
					Margin = new Thickness(3),
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.StartAndExpand,
					Aspect = Aspect.AspectFit
				};
				image.SetValue(CustomImage.EnableZoomProperty, true);
				image.SetValue(CustomImage.EnableAutoFrameProperty, true);
				image.SetBinding(CachedImage.SourceProperty, ".");
				return new ViewCell { View = image };
			});
		}
	}
}
