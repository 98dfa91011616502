/*
 * Prepares and sends a user's comment about an earthquake. On navigation it reads the quake from
 * the "temblor" parameter and the logged-in user from the login service. It then fills the shared
 * NuevoComentario with their ids, name, picture, stored subscription id and whole-number
 * magnitude. CambiarEstadoCommand toggles the felt-it flag on that same object. ComentarCommand
 * stamps the time, adds the device location when permission is already granted, submits the
 * comment, and either goes back or shows an error. The Comentando flag keeps ComentarCommand
 * disabled while a send is in flight.
 */
using System;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sismologia.Forms.ViewModels
{
    public class ComentarViewModel : ViewModelBase
    {
        private readonly ILoginService _loginService;
        private readonly IComentariosService _comentariosService;
        private readonly ILocationService _locationService;
        private readonly IResourceService _resourceService;
        private readonly IPageDialogService _pageDialogService;

        /// <summary>
        /// True while a send is in progress; its setter refreshes the can-execute state of
        /// ComentarCommand.
        /// </summary>
        private bool _comentando;
        private Comentario _nuevoComentario;
        private Temblor _temblor;

        private Usuario _usuario;

        private ICommand _cambiarEstadoCommand;
        /// <summary>
        /// Typed as Command rather than ICommand so that the Comentando setter can call
        /// ChangeCanExecute on it.
        /// </summary>
        private Command _comentarCommand;

        public ComentarViewModel(
            ILoginService loginService, 
            IComentariosService comentariosService, 
            ILocationService location,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IResourceService resourceService) : base(navigationService)
        {
            _loginService = loginService;
            _comentariosService = comentariosService;
            _locationService = location;
            _resourceService = resourceService;
            _pageDialogService = pageDialogService;
            // Created once here; navigation and the commands change this instance rather than
            // replacing it.
            NuevoComentario = new Comentario();
        }
        public bool Comentando
        {
            get => _comentando;
            set
            {
                SetProperty(ref _comentando, value);
                // Null-conditional because the setter can run before ComentarCommand has been read
                // and built.
                _comentarCommand?.ChangeCanExecute();
            }
        }
        public Comentario NuevoComentario
        {
            get => _nuevoComentario;
            set => SetProperty(ref _nuevoComentario, value);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Temblor = parameters["temblor"] as Temblor;
            Usuario = _loginService.EstaLogeado();

            // With no logged-in user the comment is not refilled, so it keeps whatever values an
            // earlier navigation set.
            if (Usuario == null)
                return;

            NuevoComentario.ComentarioLoSenti = true;
            NuevoComentario.ComentarioTexto = string.Empty;
            NuevoComentario.ProveedorIdentidad = Usuario.ProveedorIdentidad;
            NuevoComentario.TemblorId = Temblor.Id;
            NuevoComentario.UserId = Usuario.Id;
            NuevoComentario.UserName = Usuario.UserName;
            NuevoComentario.UserProfilePicture = Usuario.UserProfilePicture;
            // Reads the subscription id saved in app preferences, or an empty string if none was
            // stored.
            NuevoComentario.SuscripcionId = Preferences.Get("SuscripcionId", string.Empty);
            // The cast drops any fraction, e.g. a magnitude of 5.8 becomes 5.
            NuevoComentario.Magnitud = (int)Temblor.Magnitud;
        }

        public void Init(string temblor)
        {

        }
        public Temblor Temblor
        {
            get => _temblor;
            set => SetProperty(ref _temblor, value);
        }
        public Usuario Usuario
        {
            get => _usuario;
            set => SetProperty(ref _usuario, value);
        }
        public ICommand CambiarEstadoCommand
        {
            get
            {
                if (_cambiarEstadoCommand == null)
                {
                    _cambiarEstadoCommand = new Command(() =>
                    {
                        NuevoComentario.ComentarioLoSenti = !NuevoComentario.ComentarioLoSenti;
                    });
                }
                return _cambiarEstadoCommand;
            }
        }
        public Command ComentarCommand
        {
            get
            {
                if (_comentarCommand == null)
                {
                    _comentarCommand = new Command(async () =>
                    {
                        // Set before the first await so the command is disabled at once, which
                        // stops a second tap from sending the comment twice.
                        Comentando = true;
                        NuevoComentario.ComentarioFecha = DateTime.Now;

                        Location loc = null;
                        try
                        {
                            // Only checks the permission and never requests it; if it is not
                            // granted, or if the check or the lookup throws, the comment is sent
                            // without coordinates.
                            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                            if (status == PermissionStatus.Granted)
                            {
                                try
                                {
                                    loc = await _locationService.ObtenerUbicacion();
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // When no location was obtained, Latitud and Longitud keep their previous
                        // values.
                        if (loc != null)
                        {
                            NuevoComentario.Latitud = loc.Latitude;
                            NuevoComentario.Longitud = loc.Longitude;
                        }

                        var resultado = await _comentariosService.EnviarComentario(NuevoComentario);
                        // Reset before the outcome is handled, so the command is enabled again
                        // whether the service reported success or failure.
                        Comentando = false;
                        if (resultado)
                        {
                            await NavigationService.GoBackAsync();
                        }
                        else
                        {
                            // The dialog texts are looked up by key in the resource service.
                            await _pageDialogService.DisplayAlertAsync("Error", _resourceService["ErrorEnviarComentario"], _resourceService["Cancelar"]);
                        }

                    }, () => !Comentando);
                }
                return _comentarCommand;
            }
        }
       
    }

}
