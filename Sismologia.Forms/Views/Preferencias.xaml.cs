/*
 * Builds the preferences page in code rather than from markup. InitializeComponent adds the page's
 * own icon resource, a toolbar item and a two-column grid of twelve auto-sized rows plus a final
 * star row. It fills the grid with labels, switches and pickers whose values bind by path to a
 * view model that Prism's ViewModelLocator wires up. Pickers come from CrearPicker, and styles and
 * theme colors come through Recurso. The icon must therefore be in Resources before it is looked
 * up, and any application key that is missing makes the constructor throw.
 */
#pragma warning disable CS1591
using System.Collections.Generic;
using Prism.Behaviors;
using Prism.Mvvm;
using Sismologia.Forms.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Sismologia.Forms.Views {
    
    
    /// <summary>
    /// Preferencias
    /// </summary>
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/Preferencias.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Preferencias : global::Xamarin.Forms.ContentPage {
        
        #pragma warning disable 169, 414, 649
        /// <summary>
        /// Set by InitializeComponent and never read, so its unused-field warnings are silenced.
        /// </summary>
        global::Xamarin.Forms.Grid ContentPanel;
        
        #pragma warning restore 169, 414, 649
        
        public Preferencias() {
            // Builds the layout in code; ContentPanel stays null until this call.
            this.InitializeComponent();
        }

        /// <summary>
        /// Row 2 is left empty as spacing. Rows 5–8 show only while notifications are enabled.
        /// </summary>
        private void InitializeComponent()
        {
            var iconoAcercaDe = new FontImageSource
            {
                FontFamily = "FASolid",
                Glyph = "\uF05A",
                Size = 24,
                Color = Color.White
            };
            Resources = new ResourceDictionary { { "IconAbout", iconoAcercaDe } };

            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            Title = AppResources.TitlePreferencias;
            this.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                (Color)Recurso("LightTertiaryColor"), (Color)Recurso("DarkPrimaryColor"));

            var acercaDe = new ToolbarItem
            {
                Text = AppResources.TitleAbout,
                IconImageSource = (ImageSource)Recurso("IconAbout")
            };
            acercaDe.SetBinding(MenuItem.CommandProperty, new Binding("AboutCommand"));
            ToolbarItems.Add(acercaDe);

            var panel = new Grid { Margin = new Thickness(20) };
            panel.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            panel.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            for (int fila = 0; fila < 12; fila++)
            {
                panel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            panel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var ambito = NameScope.GetNameScope(this);
            if (ambito == null)
            {
                ambito = new NameScope();
            }
            NameScope.SetNameScope(this, ambito);
            ambito.RegisterName("ContentPanel", panel);
            if (panel.StyleId == null)
            {
                panel.StyleId = "ContentPanel";
            }
            ContentPanel = panel;

            var ubicacionLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                Text = AppResources.EnableLocationServices,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 0, 10),
                Style = (Style)Recurso("Textos")
            };
            panel.Children.Add(ubicacionLabel);

            var ubicacionSwitch = new Switch { VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(ubicacionSwitch, 1);
            ubicacionSwitch.SetBinding(Switch.IsToggledProperty, new Binding("EnableLocation", BindingMode.TwoWay));
            panel.Children.Add(ubicacionSwitch);

            var notificacionesLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                Text = AppResources.NotificationsNearby,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 0, 10),
                Style = (Style)Recurso("Textos")
            };
            Grid.SetRow(notificacionesLabel, 1);
            panel.Children.Add(notificacionesLabel);

            var notificacionesSwitch = new Switch { VerticalOptions = LayoutOptions.Center };
            Grid.SetRow(notificacionesSwitch, 1);
            Grid.SetColumn(notificacionesSwitch, 1);
            notificacionesSwitch.SetBinding(Switch.IsToggledProperty, new Binding("EnableNotifications", BindingMode.TwoWay));
            panel.Children.Add(notificacionesSwitch);

            var filtroLabel = new Label
            {
                Margin = new Thickness(0, 20, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                Text = AppResources.MostrarMagnitudMinima,
                LineBreakMode = LineBreakMode.WordWrap,
                Style = (Style)Recurso("Textos")
            };
            Grid.SetRow(filtroLabel, 3);
            panel.Children.Add(filtroLabel);

            var filtroPicker = CrearPicker(4, new Thickness(0, 0, 0, 15));
            filtroPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("Magnitudes"));
            filtroPicker.SetBinding(Picker.SelectedItemProperty, new Binding("FiltroMagnitudMinima", BindingMode.TwoWay));
            panel.Children.Add(filtroPicker);

            var magnitudLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                Text = AppResources.MinimumMagnitude,
                LineBreakMode = LineBreakMode.WordWrap,
                Style = (Style)Recurso("Textos")
            };
            Grid.SetRow(magnitudLabel, 5);
            magnitudLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableNotifications", BindingMode.OneWay));
            panel.Children.Add(magnitudLabel);

            var magnitudPicker = CrearPicker(6, new Thickness(0));
            magnitudPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableNotifications", BindingMode.OneWay));
            magnitudPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("Magnitudes"));
            magnitudPicker.SetBinding(Picker.SelectedItemProperty, new Binding("MagnitudMinima", BindingMode.TwoWay));
            panel.Children.Add(magnitudPicker);

            var distanciaLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                Margin = new Thickness(0, 15, 0, 0),
                Text = AppResources.MaximumDistance,
                LineBreakMode = LineBreakMode.WordWrap,
                Style = (Style)Recurso("Textos")
            };
            Grid.SetRow(distanciaLabel, 7);
            distanciaLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableNotifications", BindingMode.OneWay));
            panel.Children.Add(distanciaLabel);

            var distanciaPicker = CrearPicker(8, new Thickness(0));
            distanciaPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableNotifications", BindingMode.OneWay));
            distanciaPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("Distancias"));
            distanciaPicker.SetBinding(Picker.SelectedItemProperty, new Binding("DistanciaMaxima", BindingMode.TwoWay));
            panel.Children.Add(distanciaPicker);

            var temaLabel = new Label
            {
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                Text = AppResources.AppTheme,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 10, 0, 0),
                Style = (Style)Recurso("Textos")
            };
            Grid.SetRow(temaLabel, 9);
            panel.Children.Add(temaLabel);

            var temaPicker = CrearPicker(10, new Thickness(0));
            temaPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("Temas"));
            temaPicker.ItemDisplayBinding = new Binding("Value");
            temaPicker.SetBinding(Picker.SelectedItemProperty, new Binding("TemaSeleccionado", BindingMode.TwoWay));
            var cambioTema = new EventToCommandBehavior { EventName = "SelectedIndexChanged" };
            cambioTema.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("CambiarTemaCommand"));
            temaPicker.Behaviors.Add(cambioTema);
            panel.Children.Add(temaPicker);

            var cerrarSesion = new Button
            {
                Text = AppResources.CerrarSesion,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.FromHex("#FF7211"),
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                Margin = new Thickness(0, 10, 0, 0),
                Padding = new Thickness(20, 10, 20, 10),
                CornerRadius = 15
            };
            Grid.SetRow(cerrarSesion, 11);
            Grid.SetColumnSpan(cerrarSesion, 2);
            cerrarSesion.SetBinding(Button.CommandProperty, new Binding("CerrarSesionCommand"));
            panel.Children.Add(cerrarSesion);

            var privacidad = new Label
            {
                Margin = new Thickness(0, 12, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                TextDecorations = TextDecorations.Underline,
                VerticalOptions = LayoutOptions.End,
                Style = (Style)Recurso("Textos"),
                FontSize = 15,
                Text = AppResources.PrivacyPolicy
            };
            Grid.SetRow(privacidad, 12);
            Grid.SetColumnSpan(privacidad, 2);
            var toque = new TapGestureRecognizer();
            toque.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("PrivacyPolicyCommand"));
            privacidad.GestureRecognizers.Add(toque);
            panel.Children.Add(privacidad);

            Content = panel;
        }

        /// <summary>
        /// Every picker spans both grid columns, so it fills the width below its label; the callers
        /// pass rows 4, 6, 8 and 10.
        /// </summary>
        private Picker CrearPicker(int fila, Thickness margen)
        {
            var picker = new Picker { FontSize = 18, Margin = margen };
            Grid.SetRow(picker, fila);
            Grid.SetColumnSpan(picker, 2);
            // The light and dark colors are the reverse of the page background's, so pickers
            // contrast with the page in both themes.
            picker.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                (Color)Recurso("DarkSecondaryColor"), (Color)Recurso("LightSecondaryColor"));
            picker.SetAppThemeColor(Picker.TextColorProperty,
                (Color)Recurso("DarkPrimaryColor"), (Color)Recurso("LightTertiaryColor"));
            return picker;
        }

        /// <summary>
        /// Looks up a resource the way StaticResource does: the page's own dictionary first, then
        /// the application's. A missing key throws instead of returning null, so a typo fails at
        /// page build time.
        /// </summary>
        private object Recurso(string clave)
        {
            if (Resources != null && Resources.TryGetValue(clave, out var valor))
            {
                return valor;
            }
            // Application.Current is null when no application is running, and then only the page's
            // own dictionary can resolve a key.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(clave, out valor))
            {
                return valor;
            }
            throw new KeyNotFoundException($"StaticResource not found for key {clave}");
        }
    }
}
#pragma warning restore CS1591
