using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix {
	[XamlFilePath("Logic\\Transport\\View\\TransportPage.xaml")]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TransportPage : ContentPage {
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private ContentPage TransportControl;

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
