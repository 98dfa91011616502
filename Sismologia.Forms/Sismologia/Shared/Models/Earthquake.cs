using System;
using System.Collections.Generic;

namespace Sismologia.Shared.Models
{
    /// <summary>
    /// One quake as read from an agency feed or the API, before it is mapped to the UI model.
    /// </summary>
    public class Earthquake
    {
        public enum DbAgency
        {
            USGS,
            Chile,
            Mexico
        }

        public string Id { get; set; }
        public string Title { get; set; }
        public DateTime Updated { get; set; }
        public double Latitud { get; set; }
        public double Longitud { get; set; }
        public float Profundidad { get; set; }
        public float Magnitud { get; set; }
        public Uri Web { get; set; }
        public DbAgency Agencia { get; set; }
        public List<DbComentario> Comentarios { get; set; }
        public int CantidadComentarios { get; set; }
    }

    /// <summary>
    /// A quake as the API returns it.
    /// </summary>
    public class DbTemblor
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public DateTime Updated { get; set; }
        public double Latitud { get; set; }
        public double Longitud { get; set; }
        public double? Profundidad { get; set; }
        public double Magnitud { get; set; }
        public string Url { get; set; }
        public Earthquake.DbAgency Agencia { get; set; }
        public List<DbComentario> Comentarios { get; set; }
        public int CantidadComentarios { get; set; }
    }

    /// <summary>
    /// A comment or "felt it" report as the API returns it inside a quake.
    /// </summary>
    public class DbComentario
    {
        public string Id { get; set; }
        public string TemblorId { get; set; }
        public string UserId { get; set; }
        public string ProveedorIdentidad { get; set; }
        public DateTime ComentarioFecha { get; set; }
        public string UserName { get; set; }
        public string UserProfilePicture { get; set; }
        public string ComentarioTexto { get; set; }
        public bool ComentarioLoSenti { get; set; }
        public double? Latitud { get; set; }
        public double? Longitud { get; set; }
        public string SuscripcionId { get; set; }
        public int? Magnitud { get; set; }
    }
}
