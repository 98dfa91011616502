/*
 * Acts as a short-lived relay page. Half a second after it is shown, it goes back again if it was
 * reached by back navigation. Otherwise it navigates to the page named by the "vista" parameter
 * and passes the same parameters along.
 */
using System;
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Essentials;

namespace Sismologia.Forms.ViewModels
{
    public class BlankPageViewModel : ViewModelBase
    {
        public BlankPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if(parameters.GetNavigationMode() == NavigationMode.Back)
            {
                // The wait runs on a pool thread, and the navigation call is posted back to the
                // main thread, where page changes happen.
                Task.Run(async () =>
                {
                    await Task.Delay(500);
                    MainThread.InvokeOnMainThreadAsync(() => NavigationService.GoBackAsync());
                });
            }
            else
            {
                Task.Run(async () =>
                {
                    await Task.Delay(500);
                    // The cast requires "vista" to hold a string page name.
                    MainThread.InvokeOnMainThreadAsync(() => NavigationService.NavigateAsync((string)parameters["vista"], parameters));
                });                
            }
        }
    }
}
