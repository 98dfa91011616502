/*
 * Connects the Firebase push notification plugin to the app's push service interface. The
 * constructor listens for token refreshes and republishes each one as an UpdateTokenEvent on the
 * Prism event aggregator, after which callers can read the current token through GetToken.
 * ProcessIntent reads the extras from a notification intent passed in by MainActivity and builds a
 * VerTemblorJson payload. If the App is initialized, it sends the payload through MessagingCenter;
 * otherwise it stores the payload on the App as a pending event.
 */
using System.Threading.Tasks;
using Android.Util;
using Newtonsoft.Json;
using Prism.Events;
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Messages;
using Sismologia.Forms.Services;
using Xamarin.Forms;

namespace Sismologia.Forms.Droid.Services
{
    public class PushService : IPushService
    {
        private readonly IEventAggregator _eventAggregator;
        private const string TAG = "PushService";

        /// <summary>
        /// Preserve stops the linker from stripping this constructor and the other marked members.
        /// </summary>
        [Android.Runtime.Preserve]
        public PushService(IEventAggregator eventAggregator)
        {
            this._eventAggregator = eventAggregator;
            // Subscribes on the plugin's shared Current instance, so token refreshes reach this
            // service for as long as that handler stays attached.
            Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.OnTokenRefresh += Current_OnTokenRefresh;
        }

        private void Current_OnTokenRefresh(object source, Plugin.FirebasePushNotification.FirebasePushNotificationTokenEventArgs e)
        {
            this._eventAggregator.GetEvent<UpdateTokenEvent>().Publish();
        }

        public int GetPlatformId()
        {
            return 9;
        }

        [Android.Runtime.Preserve]
        public Task<string> GetToken()
        {
            return Task.FromResult(Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.Token);
        }

        internal static void ProcessIntent(MainActivity mainActivity, Android.Content.Intent intent)
        {
            Log.Verbose(TAG, "ProcessIntent");
            Log.Info(TAG, "ProcessIntent");

            // An intent with no extras is ignored, and nothing is sent or stored.
            if (intent.Extras != null)
            {
                Log.Info(TAG, "ProcessIntent: has extras");
                var extras = intent.Extras;
                foreach (var key in extras.KeySet())
                {
                    Log.Info(TAG, string.Format("ProcessIntent: {0} : {1}", key, extras.Get(key)));
                }

                // GetString returns null for a missing key; suscripcionId is only logged and never
                // goes into the payload.
                string suscripcionId = extras.GetString("suscripcionId");
                string temblorId = extras.GetString("temblorId");
                bool? losenti = null;
                // losenti has three states: null when the key is absent, true only for the exact
                // string "1", and false for any other value. For example, "0" or "true" both give
                // false.
                if (extras.ContainsKey("ComentarioLoSenti"))
                {
                    string losentiValue = extras.GetString("ComentarioLoSenti");
                    Log.Info(TAG, "ProcessIntent: loSenti: " + losentiValue);
                    if (losentiValue == "1")
                    {
                        losenti = true;
                    }
                    else
                    {
                        losenti = false;
                    }
                }

                Log.Info(TAG, "ProcessIntent: lanzando VerTemblor con tid " + temblorId + ", sid " + suscripcionId);

                var data = JsonConvert.SerializeObject(new VerTemblorJson { tid = temblorId, losenti = losenti });
                // The cast throws if Application.Current is not this project's App type.
                var app = (App)App.Current;
                if (app.IsInitialized)
                {
                    MessagingCenter.Send(app, "VerTemblorJson", data);
                }
                else
                {
                    // Overwrites any earlier pending event, so if two intents arrive before
                    // initialization, only the later one is kept.
                    app.PendingEventParameter = data;
                    app.PendingEvent = "VerTemblorJson";
                }
            }
        }

        [Android.Runtime.Preserve]
        public Task RegisterForPushNotifications()
        {
            Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.RegisterForPushNotifications();
            return Task.CompletedTask;
        }
    }
}
