#pragma warning disable CS1591
namespace Sismologia.Forms.Views {
    
    
    /// <summary>
    /// Preferencias
    /// </summary>
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/Preferencias.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Preferencias : global::Xamarin.Forms.ContentPage {
        
        #pragma warning disable 169, 414, 649
        /// <summary>
        /// Never assigned in this file, so unused-field warnings are silenced around it.
        /// </summary>
        global::Xamarin.Forms.Grid ContentPanel;
        
        #pragma warning restore 169, 414, 649
        
        public Preferencias() {
            // Loads the layout from Views/Preferencias.xaml; ContentPanel stays null until this
            // call.
            this.InitializeComponent();
        }
    }
}
#pragma warning restore CS1591
