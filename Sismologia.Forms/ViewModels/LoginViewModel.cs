/*
 * Signs the user in with a chosen identity provider and then hands a pending earthquake value on
 * to the comment page. The value arrives through Initialize from navigation parameters, or through
 * Init, and is kept until login succeeds. DoLoginCommand raises Conectando while authentication is
 * awaited. On success it stores the user's profile in Preferences and navigates to Comentar with
 * the value. A null user shows an error alert instead.
 */
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Models;
using Sismologia.Forms.Services;
using Sismologia.Forms.Views;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sismologia.Forms.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        private readonly ILoginService _loginService;
        private readonly IResourceService _resourceService;
        private readonly IPageDialogService _pageDialogService;
        /// <summary>
        /// Kept as object and passed on unchanged in the navigation parameters to Comentar.
        /// </summary>
        private object _temblor;
        private readonly ILogger _logger;

        public LoginViewModel(ILoginService loginService,
            IPageDialogService pageDialogService,
            IResourceService resourceService,
            INavigationService navigationService,
            ILogger logger) : base(navigationService)
        {
            this._loginService = loginService;
            this._resourceService = resourceService;
            this._pageDialogService = pageDialogService;
            _logger = logger;
        }

        public void Init(string temblor)
        {
            _temblor = temblor;
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // Overwrites any value previously set through Init.
            _temblor = parameters["temblor"];
        }

        private bool _conectando;

        /// <summary>
        /// Set to true just before AutenticarAsync is awaited and back to false once it returns, so
        /// the view can bind a busy indicator.
        /// </summary>
        public bool Conectando
        {
            get { return _conectando; }
            set { SetProperty(ref _conectando, value); }
        }

        private Command<ProveedorIdentidad> _doLoginCommand;

        public Command<ProveedorIdentidad> DoLoginCommand
        {
            get
            {
                // Built once on first access and reused afterwards.
                if (_doLoginCommand == null)
                {
                    _doLoginCommand = new Command<ProveedorIdentidad>(async (pi) =>
                    {
                        Conectando = true;

                        var usuario = await _loginService.AutenticarAsync(pi);

                        Conectando = false;

                        // A null user is how a failed authentication is reported here.
                        if (usuario != null)
                        {
                            // Xamarin.Essentials Preferences persist across app restarts, so these
                            // keys outlive this page.
                            Preferences.Set("UserName", usuario.UserName);
                            Preferences.Set("UserProfilePicture", usuario.UserProfilePicture);
                            Preferences.Set("UserId", usuario.Id);
                            // Stored as text because the provider value is converted with
                            // ToString.
                            Preferences.Set("ProveedorIdentidad", usuario.ProveedorIdentidad.ToString());

                            _logger.Trace("LoginViewModel: cerrando");
                            var parameters = new NavigationParameters();
                            parameters.Add("temblor", _temblor);
                            // The "../" prefix removes the login page from the stack before
                            // pushing Comentar, so Back does not return to login.
                            await NavigationService.NavigateAsync("../Comentar", parameters);
                        }
                        else
                        {
                            await _pageDialogService.DisplayAlertAsync("Error", "Ocurrió un error al autenticar.", "Ok");
                        }


                    });
                }

                return _doLoginCommand;
            }
        }
    }
}
