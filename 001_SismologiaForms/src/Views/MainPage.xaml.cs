using System;
using System.Threading;
using System.Threading.Tasks;
using Sismologia.Forms.Controls;
using Sismologia.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sismologia.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        private readonly MainPageViewModel _vm;
        private AdControlView ad;
        public static bool AdsInitialized;

        private CancellationTokenSource cancel;

        public MainPage()
        {
            InitializeComponent();
            _vm = (MainPageViewModel)BindingContext;
        }

        /// <summary>
        /// async void because OnAppearing is a framework override; an exception from AskForReview
        /// cannot be awaited by the caller and goes to the synchronization context.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (ad == null)
            {
                // AdsInitialized is static, so only the first page instance in the process waits;
                // later instances and reappearances add the banner at once.
                if (!AdsInitialized)
                {
                    cancel = new CancellationTokenSource();
                    Task.Run(
                        async () =>
                        {
                            await Task.Delay(2000, cancel.Token);

                            // Adding to Container touches the view tree, so LoadAds must run on
                            // the UI thread, not the pool thread.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                LoadAds();
                            });
                        });
                }
                else LoadAds();
            }
            await _vm.AskForReview();
        }

        private void LoadAds()
        {
            ad = new AdControlView
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };

            if (ad != null) Grid.SetRow(ad, 2);
            // Visibility follows AdsService.AdsVisible on the page's binding context, which the
            // banner inherits once added.
            ad?.SetBinding(IsVisibleProperty, "AdsService.AdsVisible");
            if (Container != null && ad != null) Container.Children.Add(ad);
            // Set after the first load so later calls skip the two-second delay.
            AdsInitialized = true;
        }
    }
}
