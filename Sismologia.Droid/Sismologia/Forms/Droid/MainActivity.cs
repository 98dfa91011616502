/*
 * Starts the Android app: it brings up the Forms, Essentials, toolkit and card-view libraries,
 * builds the shared App, may show a full-screen ad, and passes any launching intent to the
 * push-notification plugin. MainApplication runs before the activity and sets up Firebase, the
 * notification channel, the tap and action-button handlers, and mobile ads. Both notification
 * handlers read a subscription id and an earthquake id from the payload. They either send a
 * MessagingCenter message right away or, if the App is not yet initialized, park the event name
 * and its argument on the App.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Firebase;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Prism;
using Prism.Ioc;
using PanCardView.Droid;
using Sismologia.Forms.Droid.Services;
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Messages;
using Sismologia.Forms.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Sismologia.Forms.Droid
{
  [Activity(Label = "@string/NOMBRE_APP", 
            Icon = "@mipmap/ic_launcher", 
            Theme = "@style/MainTheme",
            ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden,
            LaunchMode = LaunchMode.SingleTask, Exported = true)]
  [IntentFilter(new[] { Android.Content.Intent.ActionMain }, Categories = new[] { Android.Content.Intent.CategoryLauncher })]
  public class MainActivity : FormsAppCompatActivity
  {
    // Kept so the same instance is both queried for services and handed to LoadApplication.
    App app;

    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);

      // These platform initializers run before the App is constructed, because App setup may
      // depend on Forms and Essentials being ready.
      global::Xamarin.Essentials.Platform.Init(this, bundle);
      global::Xamarin.Forms.Forms.Init(this, bundle);
      new global::Xamarin.CommunityToolkit.Initializer.XCTInitCaller().CallInit();
      CardsViewRenderer.Preserve();

      // AndroidInitializer supplies the platform registrations, so services such as IAdsService
      // can be resolved from the container right afterwards.
      app = new App(new AndroidInitializer());

      // Resolved with an `as` cast, so a missing or mistyped registration yields null and the
      // AdsVisible check then throws.
      var adsService = app.Container.Resolve(typeof(IAdsService)) as IAdsService;
      if (adsService.AdsVisible)
      {
        adsService.PedirAdFullScreen();
      }

      LoadApplication(app);

      //Si la aplicacion no esta ejecutandose, se arranca y se lanza el evento OnNotificationOpened

      //Si la aplicacion esta en segundo plano, se le pasa a la aplicacion la notificacion y se lanza el evento OnNotificationOpened
      FirebasePushNotificationManager.ProcessIntent(this, Intent, true);

    }

    
    // Permission results go to Xamarin.Essentials first so its pending permission requests can
    // finish, then to the base activity.
    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
    {
      Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
      base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    // With LaunchMode.SingleTask, tapping a notification while this activity already exists
    // delivers the intent here instead of creating a new activity.
    protected override void OnNewIntent(Intent intent)
    {
      //Si la aplicacion esta en primer plano, se le pasa a la aplicacion la notificacion y se lanza el evento OnNotificationOpened
      base.OnNewIntent(intent);
      FirebasePushNotificationManager.ProcessIntent(this, intent, true);

      
    }
    
    protected override void OnResume()
    {
      base.OnResume();
      global::Xamarin.Essentials.Platform.OnResume((Android.App.Activity)null);
    }

    protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Android.Content.Intent data)
    {
      base.OnActivityResult(requestCode, resultCode, data);
    }
  }

  [global::Android.App.ApplicationAttribute(Debuggable = false)]
  [global::Android.App.MetaDataAttribute("com.google.android.gms.ads.APPLICATION_ID", Value = "ca-app-pub-0000000000000000~0000000000")]
  public class MainApplication : global::Android.App.Application
  {
    /// <summary>
    /// Android calls this JNI constructor when it creates the managed Application object.
    /// </summary>
    protected MainApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    private const string TAG = "MainApplication";

    public override void OnCreate()
    {
      base.OnCreate();
      Android.Util.Log.Debug(TAG, "OnCreate");

      // Firebase has to be initialized before FirebasePushNotificationManager.Initialize below
      // uses it.
      FirebaseApp.InitializeApp(ApplicationContext);


      // Notification channels only exist from API 26 (Android O), so channel defaults are set only
      // there.
      if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O)
      {
        FirebasePushNotificationManager.DefaultNotificationChannelId = "DefaultNotificationChannel";
        FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
        FirebasePushNotificationManager.DefaultNotificationChannelImportance = NotificationImportance.High;
      }

      // The action identifiers "losenti" and "nolosenti" declared here are the same strings
      // OnNotificationAction compares p.Identifier against.
      var catUsuario = new[]
      {
        new NotificationUserCategory("temblor", new List<NotificationUserAction>
        {
          new NotificationUserAction("losenti", AppResources.LoSenti, NotificationActionType.Foreground),
          new NotificationUserAction("nolosenti", AppResources.NoLoSenti, NotificationActionType.Foreground)
        })
      };

      //Inicializar
      FirebasePushNotificationManager.Initialize(this, catUsuario, false, true, true);


      // Handle notification when app is closed here
      CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
      {
        string suscripcionId = String.Empty;
        string temblorId = String.Empty;
        if (p.Data.ContainsKey("suscripcionId"))
          suscripcionId = p.Data["suscripcionId"].ToString();
        if (p.Data.ContainsKey("temblorId"))
          temblorId = p.Data["temblorId"].ToString();

        // Both ids are required. A payload with temblorId "42" but no suscripcionId is silently
        // ignored.
        if (string.IsNullOrEmpty(suscripcionId) || String.IsNullOrEmpty(temblorId)) return;

        var app = Xamarin.Forms.Application.Current as App;
        // When the Forms app is still starting, the event name and argument are stored on the App
        // instead of being sent, because no subscriber may be listening yet.
        if (app.IsInitialized)
        {
          MessagingCenter.Send<App, string>(app, "VerTemblor", temblorId);
        }
        else
        {
          app.PendingEventParameter = temblorId;
          app.PendingEvent = "VerTemblor";
        }
      };

      // Handle notification action buttons here
      CrossFirebasePushNotification.Current.OnNotificationAction += (s, p) =>
      {
        string suscripcionId = String.Empty;
        string temblorId = String.Empty;
        if (p.Data.ContainsKey("suscripcionId"))
          suscripcionId = p.Data["suscripcionId"].ToString();
        if (p.Data.ContainsKey("temblorId"))
          temblorId = p.Data["temblorId"].ToString();

        if (string.IsNullOrEmpty(suscripcionId) || String.IsNullOrEmpty(temblorId)) return;

        // Three possible states: true for the "losenti" button, false for "nolosenti", and null
        // for any other or empty identifier, such as a tap on the notification body.
        bool? losenti = null;
        if (!string.IsNullOrEmpty(p.Identifier))
        {
          try
          {
            if (p.Identifier == "losenti")
            {
              losenti = true;
            }
            else if (p.Identifier == "nolosenti")
            {
              losenti = false;
            }
          }
          catch (Exception ex)
          {
            Crashes.TrackError(ex);
          }
        }

        var verTemblor = new VerTemblorJson
        {
          tid = temblorId,
          losenti = losenti
        };
        // The earthquake id and the answer travel as one JSON string, e.g. tid "42" with losenti
        // true, so a single string message carries both.
        var verTemblorJson = JsonConvert.SerializeObject(verTemblor);

        var app = Xamarin.Forms.Application.Current as App;
        if (app.IsInitialized)
        {
          MessagingCenter.Send<App, string>(app, "VerTemblorJson", verTemblorJson);
        }
        else
        {
          app.PendingEventParameter = verTemblorJson;
          app.PendingEvent = "VerTemblorJson";
        }
      };

            // The ads SDK is initialized last, after all notification setup has been registered.
            global::Android.Gms.Ads.MobileAds.Initialize(this);
    }
  }

}
