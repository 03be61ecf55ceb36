/*
 * Image button whose ClassId holds the menu item id given at construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace classroom
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabButton : ImageButton
    {
        public TabButton(string menuItemId)
        {
            ClassId = menuItemId;
			InitializeComponent();
		}
    }
}
