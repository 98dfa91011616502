/*
 * Provides the about page's commands for contacting the publisher from the device. One dials a
 * fixed phone number, one opens a fixed mailto link in the mail app, and one opens the maps app at
 * fixed coordinates with a display name. Each command catches any exception from its platform call
 * and shows a generic localized error alert through the injected dialog service.
 */
using System;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using Sismologia.Forms.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sismologia.Forms.ViewModels
{
    public class AboutPageViewModel : ViewModelBase
    {
        private readonly IPageDialogService _pageDialogService;

        private ICommand _llamarCommand;
        private ICommand _emailCommand;
        private ICommand _mapaCommand;

        public AboutPageViewModel(
            INavigationService navigationService, 
            IPageDialogService pageDialogService) : base(navigationService)
        {
            _pageDialogService = pageDialogService;
        }

        /// <summary>
        /// The command is built on first read and cached in its backing field, so every binding
        /// gets the same Command instance; the other two commands work the same way.
        /// </summary>
        public ICommand LlamarCommand =>
            _llamarCommand ?? (_llamarCommand = new Command(async () =>
            {
                try
                {
                    PhoneDialer.Open("+56200000000");
                }
                catch (Exception)
                {
                    await _pageDialogService.DisplayAlertAsync(AppResources.TitleError, AppResources.Error, "Ok");
                }
            }));

        public ICommand EmailCommand =>
            _emailCommand ?? (_emailCommand = new Command(async () =>
            {
                try
                {
                    // If the launcher reports that the link cannot be opened, nothing happens and
                    // no alert is shown; only a thrown exception leads to the error dialog.
                    if (await Xamarin.Essentials.Launcher.CanOpenAsync("mailto:contacto@contoso.example"))
                    {
                        await Xamarin.Essentials.Launcher.OpenAsync("mailto:contacto@contoso.example");
                    }
                }
                catch (Exception)
                {
                    await _pageDialogService.DisplayAlertAsync(AppResources.TitleError, AppResources.Error, "Ok");
                }
            }));

        public ICommand MapaCommand =>
            _mapaCommand ?? (_mapaCommand = new Command(async () =>
            {
                try
                {
                    var location = new Location(-33.421106, -70.604488);
                    var options = new MapLaunchOptions { Name = "Contoso" };

                    await Map.OpenAsync(location, options);
                }
                catch (Exception)
                {
                    await _pageDialogService.DisplayAlertAsync(AppResources.TitleError, AppResources.Error, "Ok");
                }
            }));
    }
}
