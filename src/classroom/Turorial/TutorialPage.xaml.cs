/*
 * Shows the tutorial screen without a navigation bar, bound to a new TutorialViewModel.
 */
using Xamarin.Forms;

namespace classroom.Turorial
{
    public partial class TutorialPage : ContentPage
    {
        public TutorialPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            // Each page instance gets its own view model, so no state is shared between pages.
            BindingContext = new TutorialViewModel();
        }
    }
}
