/*
 * Loads earthquakes through IFetchEarthquakes and converts them into the app's Temblor models,
 * together with their comments. The source name picks the feed: three named sources use the
 * per-source fetch, and any other value, including null, uses the nearby fetch built from distance
 * and coordinates. The result is sorted newest first by Updated.
 */
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Models;
using Sismologia.Shared.Interfaces;
using Sismologia.Shared.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Sismologia.Forms.Services
{
    public class TembloresService : ITembloresService
    {
        private readonly ILogger _logger;
        private readonly IFetchEarthquakes _fetch;

        public TembloresService(ILogger logger, IFetchEarthquakes fetch)
        {
            this._logger = logger;
            _fetch = fetch;
        }

        public async Task<List<Temblor>> ObtenerTemblores(string fuente, bool recargar, int distancia, double lat, double lng, float minGrados, DateTime? last)
        {
            List<Earthquake> quakes = null;

            switch (fuente)
            {
                case "Chile":
                case "Mexico":
                case "USGS":
                    // recargar, last and minGrados are passed unchanged to both fetches.
                    quakes = await _fetch.FetchAPI(fuente, recargar, last, minGrados);
                    break;

                default:
                    // Only this branch uses distancia, lat and lng; the named sources ignore them.
                    quakes = await _fetch.FetchNearbyAPI(distancia, lat, lng, recargar, last, minGrados);
                    break;
            }

            // OrderByDescending on Updated puts the most recent quake first, and quakes with equal
            // timestamps keep their fetched order.
            return quakes!.Select(item =>
            {
                // Grado is Magnitud truncated toward zero, so 5.9 gives 5. A null Comentarios list
                // becomes an empty collection. A comment with a null or empty ProveedorIdentidad
                // becomes POSTAPI; otherwise its name is parsed case-sensitively, and an unknown
                // name throws ArgumentException.
                return new Temblor
                {
                    Id = item.Id,
                    Title = item.Title,
                    Updated = item.Updated,
                    Location = new LatLng(item.Latitud, item.Longitud),
                    Profundidad = item.Profundidad,
                    Grado = (int)item.Magnitud,
                    Magnitud = item.Magnitud,
                    Web = item.Web,
                    CantidadComentarios = item.CantidadComentarios,
                    Comentarios = item.Comentarios != null ? new ObservableCollection<Comentario>(item.Comentarios.Select(c => new Comentario
                    {
                        Id = c.Id,
                        TemblorId = item.Id,
                        ProveedorIdentidad = !string.IsNullOrEmpty(c.ProveedorIdentidad) ? ((ProveedorIdentidad)Enum.Parse(typeof(ProveedorIdentidad), c.ProveedorIdentidad)) : ProveedorIdentidad.POSTAPI,
                        UserId = c.UserId,
                        ComentarioFecha = c.ComentarioFecha,
                        UserName = c.UserName,
                        UserProfilePicture = c.UserProfilePicture,
                        ComentarioTexto = c.ComentarioTexto,
                        ComentarioLoSenti = c.ComentarioLoSenti,
                        Latitud = c.Latitud,
                        Longitud = c.Longitud,
                        SuscripcionId = c.SuscripcionId,
                        Magnitud = c.Magnitud
                    })) : new ObservableCollection<Comentario>()
                };
            }).OrderByDescending(s => s.Updated).ToList();
        }
    }
}
