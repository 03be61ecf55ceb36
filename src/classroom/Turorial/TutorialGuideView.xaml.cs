/*
 * Code-behind for a Xamarin.Forms content view whose layout is declared in XAML.
 */
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace classroom.Turorial {
    public partial class TutorialGuideView : ContentView
    {
        public TutorialGuideView()
        {
            // Builds the XAML-declared elements, which must exist before any code uses them.
            InitializeComponent();
        }
    }
}
