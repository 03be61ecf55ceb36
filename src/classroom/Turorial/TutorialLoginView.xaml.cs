/*
 * Button handlers for a tutorial view that navigate through the app's main page: one returns to
 * the previous page, two open new pages.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace classroom.Turorial
{
	public partial class TutorialLoginView : ContentView
	{
		public TutorialLoginView ()
		{
			InitializeComponent ();
		}

		void OnClickBack(object sender, EventArgs args)
        {
			// Returns to whichever page sits beneath the current one on the main page's navigation
			// stack.
			App.Current.MainPage.Navigation.PopAsync();
        }

		void OnClickFindOutHow(object sender, EventArgs args)
        {
			App.Current.MainPage.Navigation.PushAsync(new FindOutHowPage());
		}

		void OnClickContactUs(object sender, EventArgs args)
        {
			App.Current.MainPage.Navigation.PushAsync(new ContactUsPage());
		}
    }
}
