/*
 * Code-behind for a Xamarin.Forms view whose layout is compiled from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace classroom.Turorial
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TutorialServicesView : ContentView
    {
		public TutorialServicesView ()
		{
			// Builds the children declared in XAML; without this call the view stays empty.
			InitializeComponent ();
		}
	}
}
