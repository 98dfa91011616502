/*
 * Reads and writes the user's settings in Xamarin.Essentials Preferences under fixed key names.
 * Each Guarda method pairs with an Obtiene method that uses the same key, and when a setting was
 * never saved the getter returns its built-in default. The last position is kept as two separate
 * keys and read back as a LatLng, or as null if none was saved.
 */
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Models;
using Xamarin.Essentials;

namespace Sismologia.Forms.Services
{
    public class PreferenciasService : IPreferenciasService
    {
        public void GuardaDistanciaMaxima(int param)
        {
            Preferences.Set("DistanciaMaxima", param);
        }

        public void GuardaEstadoNotificaciones(bool param)
        {
            Preferences.Set("EstadoNotificaciones", param);
        }

        public void GuardaEstadoUbicacion(bool param)
        {
            Preferences.Set("EstadoUbicacion", param);
        }

        public void GuardaTemaSeleccionado(int param)
        {
            Preferences.Set("TemaSeleccionado", param);
        }

        public void GuardaFiltroMagnitudMinima(int param)
        {
            Preferences.Set("FiltroMagnitudMinima", param);
        }

        public void GuardaGradosMinimos(int param)
        {
            Preferences.Set("GradosMinimos", param);
        }

        public void GuardaUltimaPosicion(LatLng ll)
        {
            Preferences.Set("UltimaPosicion.Lat", ll.lat);
            Preferences.Set("UltimaPosicion.Lng", ll.lng);
        }

        public int ObtieneDistanciaMaxima()
        {
            // Defaults when nothing is saved: 1000 here, notifications and location on, theme 0,
            // minimum magnitude filter 3 and minimum degrees 5.
            return Preferences.Get("DistanciaMaxima", 1000);
        }

        public bool ObtieneEstadoNotificaciones()
        {
            return Preferences.Get("EstadoNotificaciones", true);
        }

        public bool ObtieneEstadoUbicacion()
        {
            return Preferences.Get("EstadoUbicacion", true);
        }

        public int ObtieneTemaSeleccionado()
        {
            return Preferences.Get("TemaSeleccionado", 0);
        }

        public int ObtieneFiltroMagnitudMinima()
        {
            return Preferences.Get("FiltroMagnitudMinima", 3);
        }

        public int ObtieneGradosMinimos()
        {
            return Preferences.Get("GradosMinimos", 5);
        }

        public LatLng ObtieneUltimaPosicion()
        {
            // Only the Lat key is checked because GuardaUltimaPosicion writes both keys together;
            // on a first run with nothing saved this returns null rather than a position at 0,0.
            if (!Preferences.ContainsKey("UltimaPosicion.Lat")) return null;

            var lat = Preferences.Get("UltimaPosicion.Lat", 0.0);
            var lng = Preferences.Get("UltimaPosicion.Lng", 0.0);

            return new LatLng(lat, lng);
        }
    }
}
