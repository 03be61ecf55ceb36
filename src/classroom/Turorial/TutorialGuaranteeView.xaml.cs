/*
 * Xamarin.Forms content view whose layout comes from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace classroom.Turorial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorialGuaranteeView : ContentView
    {
        public TutorialGuaranteeView()
        {
            // Builds the XAML-defined content before the view is shown.
            InitializeComponent();
        }
    }
}
