/*
 * Backs the quake detail page: it loads one quake by id, the recent quakes from three sources for
 * the map, and that quake's reports and comments, and it sends felt or not-felt reports.
 * OnNavigatedTo takes the id from the navigation parameters and stores it in _temblorId. It then
 * either reloads, or sends a report first and reloads after. The "Refrescar" message, Activado and
 * RefrescarCommand reload that same id later. All loads and reports run through Loader, and
 * CargaTemblor writes every bound value on the main thread. A felt report with no intensity is
 * held back: EnviarComentario raises ElegirMagnitud, and MagnitudSeleccionadaCommand resends it
 * with the rounded Magnitud.
 */
namespace Sismologia.Forms.ViewModels
{
    using Azure;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Prism.Navigation;

    using Sharpnado.TaskLoaderView;

    using Xamarin.CommunityToolkit.ObjectModel;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    using APIClient;
    using Forms.Interfaces;
    using Forms.Models;
    using Forms.Resources;
    using Microsoft.AppCenter.Crashes;

    public class DetalleTemblorViewModel : ViewModelBase
    {
        /// <summary>
        /// The quake on display, rebuilt by CargaTemblor from the API detail; it is null until the
        /// first load finishes.
        /// </summary>
        Temblor _temblor;
        private readonly ITembloresService _temblores;
        private readonly IShareService _share;
        private readonly ILoginService _loginService;
        private readonly IResourceService _resourceService;
        private readonly ILogger _logger;
        private readonly SismologiaAPIClient _api;
        private readonly IPreferenciasService _preferenciasService;
        private readonly IComentariosService _comentariosService;
        private int _countLoSenti = 0;
        private bool _reportado;
        private int _reportes;
        /// <summary>
        /// Id of the quake shown, set in OnNavigatedTo; Activado and the "Refrescar" handler skip
        /// their reload while it is null or empty.
        /// </summary>
        private string _temblorId;

        public IAdsService AdsService { get; }

        public Temblor Temblor
        {
            get => _temblor;
            set => SetProperty(ref _temblor, value);
        }

        public int CountLoSenti
        {
            get => _countLoSenti;
            set => SetProperty(ref _countLoSenti, value);
        }

        /// <summary>
        /// Quakes drawn on the map: the three source lists plus the current quake, replaced as a
        /// whole on each load.
        /// </summary>
        public ObservableCollection<Temblor> TembloresMapa { get; private set; } = new ObservableCollection<Temblor>();
        public ObservableCollection<Comentario> Comentarios { get; set; } = new ObservableCollection<Comentario>();
        /// <summary>
        /// Every report and comment on the quake, named or not; Reportes and CountLoSenti are
        /// counted from here.
        /// </summary>
        public ObservableCollection<Comentario> TodosComentarios { get; set; } = new ObservableCollection<Comentario>();

        /// <summary>
        /// True once this device's subscription has a report on the quake, either found during a
        /// load or after the service accepts a send.
        /// </summary>
        public bool Reportado { get => _reportado; set => SetProperty(ref _reportado, value); }

        public int Reportes { get => _reportes; set => SetProperty(ref _reportes, value); }

        /// <summary>
        /// Drives the loading state for every load and report; each Load call ignores the argument
        /// passed to its function.
        /// </summary>
        public TaskLoaderNotifier Loader { get; } = new TaskLoaderNotifier();

        public DetalleTemblorViewModel(
            ITembloresService temblores,
            IShareService share,
            ILoginService loginService,
            IResourceService resourceService,
            INavigationService navigationService,
            ILogger logger,
            SismologiaAPIClient apiClient,
            IPreferenciasService preferenciasService,
            IAdsService adsService,
            IComentariosService comentariosService)
            : base(navigationService)
        {
            _temblores = temblores;
            _share = share;
            _loginService = loginService;
            _resourceService = resourceService;
            _logger = logger;
            _api = apiClient;
            _preferenciasService = preferenciasService;
            _comentariosService = comentariosService;
            AdsService = adsService;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A full Temblor object can arrive from in-app navigation; only its Id is kept, and
            // the detail is fetched again with the cache allowed.
            if (parameters.ContainsKey("temblor"))
            {
                var t = parameters["temblor"] as Temblor;
                _temblorId = t.Id;
                _logger.Trace("Init: {0}", t);
                Refrescar(t.Id);
            }

            // An id alone can arrive with an optional "losenti" flag; with the flag, the report is
            // sent first and the quake is then loaded without the cache so the new report shows.
            if (parameters.ContainsKey("temblorId"))
            {
                var tid = parameters["temblorId"].ToString();
                _temblorId = tid;
                if (parameters.ContainsKey("losenti"))
                {
                    // On platforms other than iOS, with ads visible, the load starts first and the
                    // full-screen ad is awaited while it runs; in every other case only the load
                    // runs.
                    if (Device.RuntimePlatform != Device.iOS && AdsService.AdsVisible)
                    {
                        Loader.Load(_ => EnviarComentario(
                                (bool)parameters["losenti"],
                                tid).ContinueWith(state =>
                                {
                                    // A faulted send rethrows its AggregateException, so the
                                    // chained task faults and the reload is skipped.
                                    // LazyCancellation keeps the continuation from settling before
                                    // the send ends, and Unwrap makes Loader wait for CargaTemblor
                                    // itself.
                                    if (state.IsFaulted && state.Exception != null) throw state.Exception;
                                    return CargaTemblor(tid, false);
                                },
                                TaskContinuationOptions.LazyCancellation).Unwrap(), false);

                        await AdsService.MostrarAdFullScreen();
                    }
                    else
                    {
                        Loader.Load(_ => EnviarComentario(
                                (bool)parameters["losenti"],
                                tid).ContinueWith(state =>
                                {
                                    if (state.IsFaulted && state.Exception != null) throw state.Exception;
                                    return CargaTemblor(tid, false);
                                },
                                TaskContinuationOptions.LazyCancellation).Unwrap(), false);
                    }
                }
                else
                {
                    // With no report to send, the ad is awaited before the cached reload starts.
                    await AdsService.MostrarAdFullScreen();
                    Refrescar(tid);
                }
            }

            // Reloads on each "Refrescar" message from the app; the handler reads _temblorId when
            // the message arrives and runs the reload on the main thread.
            MessagingCenter.Subscribe<App>(this, "Refrescar", (app) =>
            {
                if (!string.IsNullOrEmpty(_temblorId))
                {
                    MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        Refrescar(_temblorId);
                    });
                }
            });
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Pairs with the subscription made in OnNavigatedTo, so a page that has been left no
            // longer reloads on the message.
            MessagingCenter.Unsubscribe<App>(this, "Refrescar");
            base.OnNavigatedFrom(parameters);
        }

        /// <summary>
        /// Runs each time the page appears: ads follow the purchase state, and a quake already
        /// shown is reloaded, so a comment sent from the pages above it shows on return.
        /// </summary>
        public async Task Activado()
        {
            await AdsService.CheckAdsVisible();
            if (!string.IsNullOrEmpty(_temblorId))
                Refrescar(_temblorId);
        }

        ICommand _refrescarCommand;
        public ICommand RefrescarCommand => _refrescarCommand ?? (_refrescarCommand = new Command(() => Refrescar(_temblorId)));

        /// <summary>
        /// Reloads with the cached detail allowed; the report paths call CargaTemblor with
        /// fromCache false instead.
        /// </summary>
        private void Refrescar(string tid)
        {
            Loader.Load(_ => CargaTemblor(tid), false);
        }

        /// <summary>
        /// Fetches on a pool thread, then sets all bound state on the main thread. fromCache
        /// reaches only the detail call; the three quake lists are always filtered by the stored
        /// minimum magnitude.
        /// </summary>
        public async Task CargaTemblor(string tid, bool fromCache = true)
        {
            APIClient.Models.Temblor tdb = null;
            var tembloresMapa = new List<Temblor>();
            var suscId = Preferences.Get("SuscripcionId", string.Empty);

            // The detail and the three source lists start together and are awaited with WhenAll,
            // so the wait lasts as long as the slowest one; a source that returns null is left off
            // the map.
            await Task.Run(async () =>
            {
                var minMagnitude = _preferenciasService.ObtieneFiltroMagnitudMinima();

                var detalle = _api.DetalleAsync(tid, fromCache);
                var usaTemblores = _temblores.ObtenerTemblores("USGS", magnitudMinima: minMagnitude);
                var chileTemblores = _temblores.ObtenerTemblores("Chile", magnitudMinima: minMagnitude);
                var mexicoTemblores = _temblores.ObtenerTemblores("Mexico", magnitudMinima: minMagnitude);
                await Task.WhenAll(detalle, usaTemblores, chileTemblores, mexicoTemblores);
                if (usaTemblores.Result != null)
                {
                    tembloresMapa.AddRange(usaTemblores.Result);
                }

                if (chileTemblores.Result != null)
                {
                    tembloresMapa.AddRange(chileTemblores.Result);
                }

                if (mexicoTemblores.Result != null)
                {
                    tembloresMapa.AddRange(mexicoTemblores.Result);
                }

                tdb = detalle.Result;
            });

            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                // The detail must carry latitude, longitude, Updated and Url, which .Value and new
                // Uri require; a missing depth or comment count becomes 0.
                this.Temblor = new Temblor()
                {
                    Id = tdb.Id,
                    Magnitud = (float)tdb.Magnitud,
                    Location = new LatLng(tdb.Latitud.Value, tdb.Longitud.Value),
                    Profundidad = tdb.Profundidad.HasValue ? (float)tdb.Profundidad : 0,
                    Title = tdb.Title,
                    Web = new Uri(tdb.Url),
                    Updated = tdb.Updated.Value.DateTime,
                    CantidadComentarios = tdb.CantidadComentarios ?? 0
                };

                // The current quake may be missing from the filtered lists, for example when it is
                // below the minimum magnitude, so it is added to keep it on the map; matching by
                // Id avoids a duplicate marker.
                if (!tembloresMapa.Any(tx => tx.Id == this.Temblor.Id))
                {
                    tembloresMapa.Add(this.Temblor);
                }

                TodosComentarios.Clear();
                // Each API comment is mapped to the app model; missing coordinates become 0, and
                // the provider name is parsed into the enum, with an empty name meaning Anonimo.
                foreach (var n in tdb.Comentarios)
                {
                    TodosComentarios.Add(new Comentario()
                    {
                        Id = n.Id,
                        Latitud = n.Latitud ?? 0,
                        Longitud = n.Longitud ?? 0,
                        ComentarioFecha = n.ComentarioFecha.Value.DateTime,
                        ComentarioLoSenti = n.ComentarioLoSenti.Value,
                        ComentarioTexto = n.ComentarioTexto,
                        ProveedorIdentidad = !string.IsNullOrEmpty(n.ProveedorIdentidad)
                            ? (ProveedorIdentidad)Enum.Parse(typeof(ProveedorIdentidad), n.ProveedorIdentidad)
                            : ProveedorIdentidad.Anonimo,
                        TemblorId = n.TemblorId,
                        UserId = n.UserId,
                        UserName = n.UserName,
                        UserProfilePicture = n.UserProfilePicture,
                        SuscripcionId = n.SuscripcionId,
                        Magnitud = n.Magnitud
                    });
                }

                // The quake's Comentarios points to this same collection instance, not to a copy.
                Temblor.Comentarios = TodosComentarios;

                // Example: five comments, three of them with ComentarioLoSenti set, give
                // CountLoSenti 3 and Reportes 5. Reportado is true if any of the five carries this
                // device's subscription id.
                Reportado = TodosComentarios.Any(c => c.SuscripcionId == suscId);
                CountLoSenti = TodosComentarios.Where(c => c.ComentarioLoSenti).Count();
                Reportes = TodosComentarios.Count();
                Comentarios.Clear();
                foreach (var comentario in TodosComentarios.Where(c => !string.IsNullOrEmpty(c.UserName)))
                {
                    Comentarios.Add(comentario);
                }

                // The map collection is cleared and refilled under a lock on itself instead of
                // being replaced, so bindings keep the same instance.
                lock (TembloresMapa)
                {
                    TembloresMapa.Clear();
                    foreach (var temblor in tembloresMapa)
                    {
                        TembloresMapa.Add(temblor);
                    }
                }
            });
        }

        ICommand _shareCommand;
        /// <summary>
        /// Shares the title, the localized ShareMessage text and the web address; it needs a loaded
        /// Temblor.
        /// </summary>
        public ICommand ShareCommand => _shareCommand ?? (_shareCommand = new Command(() => _share.ShareTextUrl(Temblor.Title, _resourceService["ShareMessage"], Temblor.Web.ToString())));

        ICommand _verWebCommand;
        public ICommand VerWebCommand => _verWebCommand ?? (_verWebCommand = new Command(async () => await Browser.OpenAsync(Temblor.Web)));

        Command _mostrarMapaCommand;
        public Command MostrarMapaCommand => _mostrarMapaCommand ?? (_mostrarMapaCommand = new Command(async () =>
        {
            // Does nothing before the first load. On UWP the map is reached through BlankPage with
            // "vista" set to "Mapa"; on other platforms the Mapa page opens directly.
            if (Temblor is null) return;

            var nav = new NavigationParameters();
            nav.Add("temblor", Temblor);

            if (DeviceInfo.Platform == DevicePlatform.UWP)
            {
                nav.Add("vista", "Mapa");
                await NavigationService.NavigateAsync("BlankPage", nav);
            }
            else
            {
                await NavigationService.NavigateAsync("Mapa", nav);
            }
        }));

        ICommand _comentarCommand;

        public ICommand ComentarCommand => _comentarCommand ?? (_comentarCommand = new Command(async () =>
        {
            var nav = new NavigationParameters();
            nav.Add("temblor", Temblor);
            // A null from EstaLogeado means no session, so the user goes to Login, carrying the
            // quake, instead of to Comentar.
            await NavigationService.NavigateAsync(_loginService.EstaLogeado() is null ? "Login" : "Comentar", nav);
        }));

        ICommand _loSentiCommand;
        /// <summary>
        /// Sends a felt or not-felt report for the quake shown, then reloads it without the cache,
        /// chained the same way as in OnNavigatedTo.
        /// </summary>
        public ICommand LoSentiCommand => _loSentiCommand ?? (_loSentiCommand = new Command<bool>((losenti) => Loader.Load(_ => EnviarComentario(
                                                                        losenti,
                                                                        Temblor.Id).ContinueWith(state =>
        {
            if (state.IsFaulted && state.Exception != null) throw state.Exception;
            return CargaTemblor(Temblor.Id, false);
        },
                        TaskContinuationOptions.LazyCancellation).Unwrap(), false)));

        private bool _elegirMagnitud = false;

        /// <summary>
        /// Sends one report tied to this device's subscription. It returns without sending when the
        /// subscription id or the quake id is empty. Service errors go to Crashes and are
        /// swallowed, so the caller's reload still runs; Reportado is set only when the service
        /// returns true.
        /// </summary>
        private async Task EnviarComentario(bool losenti, string temblorId, int? magnitud = null)
        {
            // Cleared first, so the flag is false on every path except a felt report with no
            // magnitude.
            ElegirMagnitud = false;
            var suscId = Preferences.Get("SuscripcionId", string.Empty);

            if (string.IsNullOrEmpty(suscId) || string.IsNullOrEmpty(temblorId)) return;

            // A felt report needs an intensity, so it stops here and waits for
            // MagnitudSeleccionadaCommand to call again with one.
            if (losenti && !magnitud.HasValue)
            {
                ElegirMagnitud = true;
                return;
            }

            try
            {
                var result = await _comentariosService.EnviarReporte(suscId, temblorId, losenti, magnitud);
                if (result)
                {
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        Reportado = true;
                    });
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// True while a felt report waits for an intensity to be chosen.
        /// </summary>
        public bool ElegirMagnitud
        {
            get => _elegirMagnitud;
            set => SetProperty(ref _elegirMagnitud, value);

        }

        /// <summary>
        /// Intensity chosen for a felt report; it starts at 5.
        /// </summary>
        private double _magnitud = 5.0;

        public double Magnitud
        {
            get => _magnitud;
            set
            {
                // Stored rounded by Math.Round, which rounds halves to even: 6.7 becomes 7 and 4.5
                // becomes 4. The description is raised only when the rounded value changes, so 6.8
                // after 6.7 raises nothing.
                if (SetProperty(ref _magnitud, Math.Round(value)))
                {
                    RaisePropertyChanged(nameof(DescripcionMagnitud));
                }
            }
        }


        ICommand _magnitudSeleccionadaCommand;

        /// <summary>
        /// Resends the pending felt report with the chosen intensity cast to int, then reloads the
        /// quake without the cache.
        /// </summary>
        public ICommand MagnitudSeleccionadaCommand => _magnitudSeleccionadaCommand ?? (_magnitudSeleccionadaCommand = new AsyncCommand(async () =>
        {
            Loader.Load(
                _ => EnviarComentario(
                            true,
                            Temblor.Id,
                            (int)Magnitud).ContinueWith(state =>
                            {
                                if (state.IsFaulted && state.Exception != null) throw state.Exception;
                                return CargaTemblor(Temblor.Id, false);
                            },
                            TaskContinuationOptions.LazyCancellation).Unwrap(), false);
        }));

        /// <summary>
        /// Maps the rounded intensity, 1 to 12, to its localized label; 7 gives "{Grado} 7:
        /// {Magnitud7}". Any other value, such as 0, gives an empty string.
        /// </summary>
        public string DescripcionMagnitud
        {
            get
            {
                switch ((int)Magnitud)
                {
                    case 1:
                        return $"{AppResources.Grado} {(int)Magnitud}: {AppResources.Magnitud1}";
                    case 2:
                        return $"{AppResources.Grado} {(int)Magnitud}: {AppResources.Magnitud2}";
                    case 3:
                        return $"{AppResources.Grado} {(int)Magnitud}: {AppResources.Magnitud3}";
                    case 4:
                        return $"{AppResources.Grado} {(int)Magnitud}: {AppResources.Magnitud4}";
                    case 5:
                        return $"{AppResources.Grado} {(int)Magnitud}: {AppResources.Magnitud5}";
                    case 6:
                        return $"{AppResources.Grado} {(int)Magnitud}: {AppResources.Magnitud6}";
                    case 7:
                        return $"{AppResources.Grado} {(int)Magnitud}: {AppResources.Magnitud7}";
                    case 8:
                        return $"{AppResources.Grado} {(int)Magnitud}: {AppResources.Magnitud8}";
                    case 9:
                        return $"{AppResources.Grado} {(int)Magnitud}: {AppResources.Magnitud9}";
                    case 10:
                        return $"{AppResources.Grado} {(int)Magnitud}: {AppResources.Magnitud10}";
                    case 11:
                        return $"{AppResources.Grado} {(int)Magnitud}: {AppResources.Magnitud11}";
                    case 12:
                        return $"{AppResources.Grado} {(int)Magnitud}: {AppResources.Magnitud12}";
                    default:
                        return string.Empty;
                }
            }
        }
    }
}
