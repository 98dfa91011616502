/*
 * Binds the settings page to IPreferenciasService. The constructor loads each stored value into
 * its backing field. Each property setter uses SetProperty and saves only when the value really
 * changed. The notification, alert magnitude and distance setters also refresh the push
 * registration. Commands apply the theme, sign out, and open the privacy policy and about pages.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sismologia.Forms.ViewModels
{
    /// <summary>
    /// Each setting is saved as soon as it changes; the ones the push registration carries
    /// (notifications, alert magnitude, distance) also update it.
    /// </summary>
    public class PreferenciasViewModel : ViewModelBase
    {
        private readonly IPreferenciasService _preferencias;
        private readonly IPushTokenUpdater _pushTokenUpdater;
        private readonly ILoginService _loginService;
        private readonly IMobileService _mobileService;

        private bool _enableLocation;
        private bool _enableNotifications;
        private int _filtroMagnitudMinima;
        private int _magnitudMinima;
        private int _distanciaMaxima;
        private KeyValuePair<int, string> _temaSeleccionado;

        public PreferenciasViewModel(IPreferenciasService preferencias,
            IPushTokenUpdater pushTokenUpdater,
            ILoginService loginService,
            IMobileService mobileService,
            INavigationService navigationService,
            IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
            _preferencias = preferencias;
            _pushTokenUpdater = pushTokenUpdater;
            _loginService = loginService;
            _mobileService = mobileService;

            // Fields are set here, not properties, so opening the page neither saves anything nor
            // calls UpdateToken.
            _enableLocation = preferencias.ObtieneEstadoUbicacion();
            _enableNotifications = preferencias.ObtieneEstadoNotificaciones();
            _filtroMagnitudMinima = preferencias.ObtieneFiltroMagnitudMinima();
            _magnitudMinima = preferencias.ObtieneGradosMinimos();
            _distanciaMaxima = preferencias.ObtieneDistanciaMaxima();
            // Temas is already filled here, because property initializers run before the
            // constructor body. If the stored key matches no entry, FirstOrDefault gives the
            // default pair: key 0, which is OSAppTheme.Unspecified, with null text.
            _temaSeleccionado = Temas.FirstOrDefault(t => t.Key == preferencias.ObtieneTemaSeleccionado());
        }

        public List<int> Magnitudes { get; } = new List<int> { 2, 3, 4, 5, 6, 7 };

        public List<int> Distancias { get; } = new List<int> { 100, 200, 500, 1000, 2000, 5000 };

        /// <summary>
        /// Keys are the values of OSAppTheme: follow the system, light, dark.
        /// </summary>
        public List<KeyValuePair<int, string>> Temas { get; } = new List<KeyValuePair<int, string>>
        {
            new KeyValuePair<int, string>((int)OSAppTheme.Unspecified, AppResources.TemaSistema),
            new KeyValuePair<int, string>((int)OSAppTheme.Light, AppResources.TemaClaro),
            new KeyValuePair<int, string>((int)OSAppTheme.Dark, AppResources.TemaOscuro)
        };

        public bool EnableLocation
        {
            get => _enableLocation;
            set
            {
                // Location is only saved; unlike the alert settings, it does not refresh the push
                // registration.
                if (SetProperty(ref _enableLocation, value))
                    _preferencias.GuardaEstadoUbicacion(value);
            }
        }

        public bool EnableNotifications
        {
            get => _enableNotifications;
            set
            {
                if (SetProperty(ref _enableNotifications, value))
                {
                    _preferencias.GuardaEstadoNotificaciones(value);
                    // The state is saved before UpdateToken starts. The returned task is not
                    // awaited, since a setter cannot await.
                    _pushTokenUpdater.UpdateToken();
                }
            }
        }

        public int FiltroMagnitudMinima
        {
            get => _filtroMagnitudMinima;
            set
            {
                // List filter only: TembloresModel reads it on every load, so it takes effect at
                // the next refresh without touching push.
                if (SetProperty(ref _filtroMagnitudMinima, value))
                    _preferencias.GuardaFiltroMagnitudMinima(value);
            }
        }

        public int MagnitudMinima
        {
            get => _magnitudMinima;
            set
            {
                if (SetProperty(ref _magnitudMinima, value))
                {
                    // The alert magnitude is stored as GradosMinimos, apart from
                    // FiltroMagnitudMinima, which filters the lists.
                    _preferencias.GuardaGradosMinimos(value);
                    _pushTokenUpdater.UpdateToken();
                }
            }
        }

        public int DistanciaMaxima
        {
            get => _distanciaMaxima;
            set
            {
                if (SetProperty(ref _distanciaMaxima, value))
                {
                    // The same stored distance is the radius TembloresModel passes when it loads
                    // the nearby list.
                    _preferencias.GuardaDistanciaMaxima(value);
                    _pushTokenUpdater.UpdateToken();
                }
            }
        }

        public KeyValuePair<int, string> TemaSeleccionado
        {
            get => _temaSeleccionado;
            set
            {
                // Only the key, an OSAppTheme value, is stored; the theme is applied by
                // CambiarTemaCommand, not here.
                if (SetProperty(ref _temaSeleccionado, value))
                    _preferencias.GuardaTemaSeleccionado(value.Key);
            }
        }

        private ICommand _cambiarTemaCommand;
        /// <summary>
        /// Each command is built on first read and cached in its field, so bindings get the same
        /// instance every time.
        /// </summary>
        public ICommand CambiarTemaCommand => _cambiarTemaCommand ?? (_cambiarTemaCommand = new Command(() =>
        {
            // Casts the stored key back to OSAppTheme; Unspecified makes the app follow the system
            // theme.
            Application.Current.UserAppTheme = (OSAppTheme)TemaSeleccionado.Key;
        }));

        private ICommand _cerrarSesionCommand;
        public ICommand CerrarSesionCommand => _cerrarSesionCommand ?? (_cerrarSesionCommand = new Command(async () =>
        {
            // Local sign-out runs first, then the backend session ends. If either call throws, the
            // later steps and the confirmation alert do not run.
            await _loginService.CerrarSesion();
            await _mobileService.CerrarSesion();
            await PageDialogService.DisplayAlertAsync(AppResources.TitleMessage, AppResources.SesionCerrada, "Ok");
        }));

        private ICommand _privacyPolicyCommand;
        public ICommand PrivacyPolicyCommand => _privacyPolicyCommand ?? (_privacyPolicyCommand = new Command(async () =>
            await Browser.OpenAsync(Constants.PrivacyPolicyUrl)));

        private ICommand _aboutCommand;
        /// <summary>
        /// Navigates by the page name registered with Prism, so the name must match that
        /// registration.
        /// </summary>
        public ICommand AboutCommand => _aboutCommand ?? (_aboutCommand = new Command(async () =>
            await NavigationService.NavigateAsync("AboutPage")));
    }
}
