/*
 * Loads the contact page layout from XAML, binds it to a new ContactUsViewModel, and hides the
 * navigation bar.
 */
using Xamarin.Forms;

namespace classroom.Turorial
{
    public partial class ContactUsPage : ContentPage
    {
        public ContactUsPage()
        {
            InitializeComponent();
            this.BindingContext = new ContactUsViewModel();
            // This only has an effect when the page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
