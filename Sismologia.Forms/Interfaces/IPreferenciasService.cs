/*
 * Stored user settings, each with a Guarda setter and an Obtiene getter; TembloresModel reads the
 * list filter, location state, distance and last position, and PreferenciasViewModel edits them.
 */
using Sismologia.Forms.Models;

namespace Sismologia.Forms.Interfaces
{
    public interface IPreferenciasService
    {
        void GuardaDistanciaMaxima(int param);
        void GuardaEstadoNotificaciones(bool param);
        void GuardaEstadoUbicacion(bool param);
        void GuardaTemaSeleccionado(int param);
        void GuardaFiltroMagnitudMinima(int param);
        void GuardaGradosMinimos(int param);
        void GuardaUltimaPosicion(LatLng ll);
        int ObtieneDistanciaMaxima();
        bool ObtieneEstadoNotificaciones();
        bool ObtieneEstadoUbicacion();
        int ObtieneTemaSeleccionado();
        int ObtieneFiltroMagnitudMinima();
        int ObtieneGradosMinimos();
        /// <summary>
        /// May return null; TembloresModel then raises a location error when it also has no current
        /// fix.
        /// </summary>
        LatLng ObtieneUltimaPosicion();
    }
}
