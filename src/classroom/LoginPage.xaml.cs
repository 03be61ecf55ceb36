using Xamarin.Forms;

namespace classroom
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// With stay-signed-in on, the stored credentials are used to sign in as soon as the page
        /// shows.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            var viewModel = (LoginViewModel)BindingContext;
            if (viewModel.AutoLogin)
            {
                viewModel.DoAutoLogin();
            }
        }
    }
}
