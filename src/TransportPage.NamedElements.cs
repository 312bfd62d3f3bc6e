using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix {
	[XamlFilePath("Logic\\Transport\\View\\TransportPage.xaml")]
	public partial class TransportPage : ContentPage {
		/// <summary>
		/// Points at the page itself.
		/// </summary>
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private ContentPage TransportControl;

		/// <summary>
		/// One template instance serves both the ListView's ItemTemplate and the
		/// "detailViewTemplate" resource, so both use the same cell factory.
		/// </summary>
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private DataTemplate DetailViewTemplate;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private ListView DetailViewList;

		private void __InitComponentRuntime() {
			Extensions.LoadFromXaml(this, typeof(TransportPage));
			TransportControl = this.FindByName<ContentPage>("TransportControl");
			DetailViewTemplate = this.FindByName<DataTemplate>("DetailViewTemplate");
			DetailViewList = this.FindByName<ListView>("DetailViewList");
		}
	}
}
