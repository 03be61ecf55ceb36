/*
 * Shows a page without a navigation bar, bound to a view model whose command pops the app's main
 * navigation stack back to its root page.
 */
using Xamarin.Forms;
using System.Windows.Input;

namespace classroom.Turorial
{
	public partial class FindOutHowPage : ContentPage
	{
		public FindOutHowPage ()
		{
			NavigationPage.SetHasNavigationBar (this, false);
			InitializeComponent ();

			BindingContext = new FindOutHowViewModel ();
		}
	}

	public class FindOutHowViewModel
	{
		ICommand returnToLoginCommand;
		public ICommand ReturnToLoginCommand => returnToLoginCommand;

		public FindOutHowViewModel()
		{
			returnToLoginCommand = new Command(OnReturnToLogin);
		}

		void OnReturnToLogin()
		{
			// Navigates through the application's main page rather than through this page.
			Application.Current.MainPage.Navigation.PopToRootAsync ();
		}
	}
}
