using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sismologia.Forms.Controls
{
    /// <summary>
    /// One row of a quake list: magnitude circle, comment count, place and date.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemblorControl : ContentView
    {
        public TemblorControl()
        {
            InitializeComponent();
        }
    }
}
