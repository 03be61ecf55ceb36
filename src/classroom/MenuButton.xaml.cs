/*
 * Code-behind for a Frame-based menu button; its constructor only loads the compiled XAML layout.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace classroom
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuButton : Frame, INotifyPropertyChanged
    {
        
        public MenuButton()
        {
            InitializeComponent();
          

        }
    }
}
