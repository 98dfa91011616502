using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Mvvm;
using Sharpnado.TaskLoaderView;
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Resources;
using Sismologia.Forms.ViewModels;

namespace Sismologia.Forms.Models
{
    /// <summary>
    /// One tab of the main page: the quake list of one source, loaded through ITembloresService
    /// with the minimum magnitude from the preferences. A null source is the nearby list, which
    /// needs the user's position.
    /// </summary>
    public class TembloresModel : BindableBase
    {
        private readonly MainPageViewModel _parent;
        private readonly string _fuente;
        private readonly IPreferenciasService _preferencias;
        private readonly ITembloresService _temblores;
        private readonly ILocationService _location;

        public TembloresModel(MainPageViewModel parent, string fuente, string titulo, IAdsService adsService,
            IPreferenciasService preferencias, ITembloresService temblores, ILocationService location, string icono)
        {
            _parent = parent;
            _fuente = fuente;
            _preferencias = preferencias;
            _temblores = temblores;
            _location = location;
            TabTitle = titulo;
            TabIcon = icono;
            RefrescarCommand = new TaskLoaderCommand<object>(Cargar);
            // Each card keeps its own selection and hands it to the page's view model; when that
            // one is cleared after opening a quake, the card's selection is cleared too.
            parent.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(MainPageViewModel.TemblorSeleccionado) && parent.TemblorSeleccionado == null)
                    TemblorSeleccionado = null;
            };
        }

        public string TabTitle { get; }

        public string TabIcon { get; }

        public ObservableCollection<Temblor> Items { get; } = new ObservableCollection<Temblor>();

        public TaskLoaderCommand<object> RefrescarCommand { get; }

        private Temblor _temblorSeleccionado;

        public Temblor TemblorSeleccionado
        {
            get => _temblorSeleccionado;
            set
            {
                if (SetProperty(ref _temblorSeleccionado, value))
                    _parent.TemblorSeleccionado = value;
            }
        }

        public ICommand MostrarTemblor => _parent.MostrarTemblor;

        /// <summary>
        /// false, or an empty list, loads the newest quakes again, bypassing the cache; any other
        /// parameter (the end of the list was reached) appends the quakes older than the last row.
        /// </summary>
        private async Task Cargar(object parametro)
        {
            var ultimo = Items.LastOrDefault(t => !string.IsNullOrEmpty(t.Id));
            DateTime? last = (parametro is bool b && !b) || ultimo == null ? (DateTime?)null : ultimo.Updated;
            var minGrados = _preferencias.ObtieneFiltroMagnitudMinima();

            var lista = _fuente == null
                ? await CargarCercanos(minGrados, last)
                : await _temblores.ObtenerTemblores(_fuente, last == null, 0, 0, 0, minGrados, last);

            if (last == null)
                Items.Clear();
            foreach (var temblor in lista)
                Items.Add(temblor);
        }

        private async Task<List<Temblor>> CargarCercanos(int minGrados, DateTime? last)
        {
            LatLng posicion = null;
            if (_preferencias.ObtieneEstadoUbicacion())
            {
                try
                {
                    var loc = await _location.ObtenerUbicacion();
                    if (loc != null)
                    {
                        posicion = new LatLng(loc.Latitude, loc.Longitude);
                        _preferencias.GuardaUltimaPosicion(posicion);
                    }
                }
                catch (NativeLocationServicesException)
                {
                }
            }

            // Without a fix the last known position is used; without either there is no list.
            posicion ??= _preferencias.ObtieneUltimaPosicion()
                ?? throw new NativeLocationServicesException(AppResources.ErrorUbicacion);

            return await _temblores.ObtenerTemblores(MainPageViewModel.FuenteCercanos, last == null,
                _preferencias.ObtieneDistanciaMaxima(), posicion.lat, posicion.lng, minGrados, last);
        }
    }
}
