/*
 * Hosts a password-reset screen shown without a navigation bar, and a view model that asks the app
 * repository to reset the password for the entered email. Its command broadcasts the outcome
 * through MessagingCenter and then pops the current page off the main page's navigation stack.
 */
using System;

using Xamarin.Forms;
using MvvmHelpers;
using JWT;
using Newtonsoft.Json;

namespace classroom
{
    public partial class PasswordRecoverPage : ContentPage
    {
        public PasswordRecoverPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }
    }

    public class PasswordRecoveryViewModel : BaseViewModel
    {
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged();
            }
        }

        public Command PasswordRecoveryCommand => recoverPasswordCommand ??
            (recoverPasswordCommand = new Command(OnPasswordRecoveryClickedCommand));

        async void OnPasswordRecoveryClickedCommand()
        {
            bool resetResult = false;
            // A null or empty email skips the repository call, so false is still broadcast and the
            // page still closes.
            if (!String.IsNullOrEmpty(Email))
            {
                resetResult = await App.repository.ResetPasswordAsync(Email);
            }

            MessagingCenter.Send(Application.Current,"RecoveryResult", resetResult);
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        string _email;
        Command recoverPasswordCommand;
    }
}
