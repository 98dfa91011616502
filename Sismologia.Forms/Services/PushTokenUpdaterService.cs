/*
 * Registers this device's push token, its settings and, when permission allows, its location with
 * the remote API, then keeps the subscription id the server returns. Publishing a Prism
 * UpdateTokenEvent or calling UpdateToken directly pushes a request onto an Rx Subject. Concat
 * runs each request's PerformUpdateToken to completion before starting the next, so registrations
 * never overlap and queued requests run in order. The id is stored in Preferences under
 * SuscripcionId and sent back on the next registration.
 */
using Prism.Events;
using Sismologia.Forms.APIClient;
using Sismologia.Forms.Interfaces;
using System;
using System.Globalization;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Sismologia.Forms.Services
{
    /// <summary>
    /// Prism event with no payload; each publish queues one registration through UpdateToken.
    /// </summary>
    public class UpdateTokenEvent : PubSubEvent { }

    public class PushTokenUpdaterService : IPushTokenUpdater
    {
        private readonly IPushService _pushService;
        private readonly IPreferenciasService _preferenciasService;
        private readonly ILocationService _locationService;
        private readonly SismologiaAPIClient _api;
        private readonly IEventAggregator _ea;
        private Subject<object> subject;

        public PushTokenUpdaterService(
            IPushService pushService,
            IPreferenciasService preferenciasService,
            ILocationService locationService,
            IEventAggregator eventAggregator,
            SismologiaAPIClient apiClient)
        {
            _pushService = pushService;
            _preferenciasService = preferenciasService;
            _locationService = locationService;
            _api = apiClient;
            _ea = eventAggregator;
            _ea.GetEvent<UpdateTokenEvent>().Subscribe(async () =>
            {
                await UpdateToken();
            });

            subject = new Subject<object>();
            // FromAsync defers each call until Concat subscribes to it, and Concat does that only
            // after the previous call completes.
            subject
                .Select(obj => Observable.FromAsync(async () =>
                {
                    await PerformUpdateToken(obj);
                }))
                .Concat()
                .Subscribe();
        }

        public async Task PerformUpdateToken(object param)
        {
            // Empty on the first registration; later calls resend the id that was saved at the end
            // of this method.
            var suscId = Preferences.Get("SuscripcionId", string.Empty);
            var plat = _pushService.GetPlatformId();
            Location loc = null;

            try
            {
                // The permission check runs on the main thread; if it throws or permission is not
                // granted, loc stays null and latitude and longitude are sent as null.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                    if (status == PermissionStatus.Granted)
                    {
                        loc = await _locationService.ObtenerUbicacion();
                    }
                });
            }
            catch (Exception)
            {
            }

            // Token and registration errors are swallowed, so a failed attempt keeps the previous
            // SuscripcionId and the next UpdateToken tries again.
            try
            {
                var token = await _pushService.GetToken();
                var resp = await _api.RegisterAsync(
                        suscId,
                        plat,
                        token,
                        _preferenciasService.ObtieneDistanciaMaxima(),
                        loc?.Latitude == null ? (float?)null : (float)loc.Latitude,
                        loc?.Longitude == null ? (float?)null : (float)loc.Longitude,
                        _preferenciasService.ObtieneGradosMinimos(),
                        _preferenciasService.ObtieneEstadoNotificaciones(),
                        AppInfo.VersionString,
                        CultureInfo.CurrentUICulture.Name);

                if (resp != null)
                {
                    Preferences.Set("SuscripcionId", resp.Value.Id);
                }
            }
            catch (Exception)
            {
            }
        }

        public Task UpdateToken()
        {
            // Returns before the registration runs, so awaiting this does not wait for the
            // registration to finish.
            subject.OnNext(new object());

            return Task.CompletedTask;
        }
    }
}
