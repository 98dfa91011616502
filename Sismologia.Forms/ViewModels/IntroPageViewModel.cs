/*
 * Builds a five-card onboarding carousel from localized resource strings and tracks which card is
 * on screen. The view writes CurrentIndex, and each real change also raises LastSlide so bindings
 * to that computed flag refresh. When an item appears while the final card is showing, location
 * permission is checked and, if not yet granted, requested. An analytics event is logged only when
 * the request is granted. Finishing awaits push registration and then resets navigation to the
 * main page.
 */
using Microsoft.AppCenter.Analytics;
using Prism.Navigation;
using Prism.Services;
using Sismologia.Forms.Resources;
using Sismologia.Forms.Views;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Sismologia.Forms.Models;
using System.Net.Http;
using Newtonsoft.Json;
using System.Text.Json;
using Sismologia.Forms.Interfaces;
using System.Net.Http.Headers;

namespace Sismologia.Forms.ViewModels
{
    [Preserve(AllMembers = true)]
    public class IntroPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for CurrentIndex; LastSlide reads it directly.
        /// </summary>
        int _currentIndex;
        /// <summary>
        /// Cards are shown in the order they are added, so the last Add defines the final slide.
        /// </summary>
        public List<CardItem> Items { get; set; } = new List<CardItem>();
        ICommand _finishCommand;
        ICommand _itemAppearedCommand;

        public IntroPageViewModel(INavigationService navigationService,
            IPushService pushService) : base(navigationService)
        {
            Items.Add(new CardItem
            {
                Title = AppResources.IntroTitleDetail,
                Description = AppResources.IntroDescrDetail,
                Color = Color.Transparent,
                Imagen = "img4.png"
            });
            Items.Add(new CardItem
            {
                Title = AppResources.IntroTitleComment,
                Description = AppResources.IntroDescrComment,
                Color = Color.Transparent,
                Imagen = "img5.png"
            });
            Items.Add(new CardItem
            {
                Title = AppResources.IntroTitlePreferences,
                Description = AppResources.IntroDescrPreferences,
                Color = Color.Transparent,
                Imagen = "img3.png"
            });
            Items.Add(new CardItem
            {
                Title = AppResources.IntroTitleEnableLocationServices,
                Description = AppResources.IntroDescrEnableLocationServices,
                Color = Color.Transparent,
                Imagen = "img1.png"
            });
            Items.Add(new CardItem
            {
                Title = AppResources.IntroTitleEnablePushNotifications,
                Description = AppResources.IntroDescrEnablePushNotifications,
                Color = Color.Transparent,
                Imagen = "img2.png"
            });
            // Used only by FinishCommand.
            this._pushService = pushService;
        }

        private readonly IPushService _pushService;

        public int CurrentIndex
        {
            get => _currentIndex;
            set
            {
                // SetProperty returns true only when the value changes; LastSlide has no setter of
                // its own, so without this raise its bindings would never update.
                if (SetProperty(ref _currentIndex, value))
                    RaisePropertyChanged(nameof(LastSlide));
            }
        }

        /// <summary>
        /// With five cards, only index 4 yields true; index 3 gives false.
        /// </summary>
        public bool LastSlide => _currentIndex == Items.Count - 1;

        /// <summary>
        /// Created on first read and cached in the field, so every read returns the same command.
        /// </summary>
        public ICommand FinishCommand => _finishCommand
            ?? (_finishCommand = new AsyncCommand(async () =>
            {
                // Registrar para las notificaciones push
                await _pushService.RegisterForPushNotifications();

                // The leading slash makes this an absolute navigation that replaces the stack. It
                // runs only after registration completes without throwing.
                await NavigationService.NavigateAsync("/MyNavigationPage/MainPage");
            }));
        public ICommand ItemAppearedCommand => _itemAppearedCommand
            ?? (_itemAppearedCommand = new AsyncCommand(async () =>
            {
                // Permission handling only runs while the carousel is on its final card.
                if (LastSlide)
                {
                    var statusLocation = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                    // An already granted permission skips the request, so no prompt appears.
                    if (statusLocation != PermissionStatus.Granted)
                    {
                        if (await Permissions.RequestAsync<Permissions.LocationWhenInUse>() == PermissionStatus.Granted)
                        {
                            // Only a grant is tracked; a denial or other status logs nothing.
                            Analytics.TrackEvent("LocationGranted");
                        }
                    }
                }
            }));



    }
}
