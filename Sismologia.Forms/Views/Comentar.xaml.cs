/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sismologia.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Comentar : ContentPage
    {
        public Comentar()
        {
            // Builds the controls declared in XAML; it must run before any are used.
            InitializeComponent();
        }
    }
}
