/*
 * Comment model whose every setter goes through SetProperty, which stores the value and raises
 * PropertyChanged only when the new value differs from the old one.
 */
using System;
using Prism.Mvvm;

namespace Sismologia.Forms.Models
{
    /// <summary>
    /// A comment or "felt it" report on a quake. It notifies, because the comment page edits it
    /// through two-way bindings.
    /// </summary>
    public class Comentario : BindableBase
    {
        private string _id;
        private string _temblorId;
        private ProveedorIdentidad _proveedorIdentidad;
        private string _userId;
        /// <summary>
        /// EnviarReporte sets this to DateTime.UtcNow, so reports carry UTC times.
        /// </summary>
        private DateTime _comentarioFecha;
        private string _userName;
        private string _userProfilePicture;
        private string _comentarioTexto;
        private bool _comentarioLoSenti;
        /// <summary>
        /// Latitude and longitude are nullable, so a comment can carry no position at all.
        /// </summary>
        private double? _latitud;
        private double? _longitud;
        /// <summary>
        /// For anonymous reports this is the device's subscription, which EnviarReporte fills in
        /// place of a user id.
        /// </summary>
        private string _suscripcionId;
        /// <summary>
        /// Felt intensity of a report; it stays null when none was given.
        /// </summary>
        private int? _magnitud;

        public string Id { get => _id; set => SetProperty(ref _id, value); }
        public string TemblorId { get => _temblorId; set => SetProperty(ref _temblorId, value); }
        public ProveedorIdentidad ProveedorIdentidad { get => _proveedorIdentidad; set => SetProperty(ref _proveedorIdentidad, value); }
        public string UserId { get => _userId; set => SetProperty(ref _userId, value); }
        public DateTime ComentarioFecha { get => _comentarioFecha; set => SetProperty(ref _comentarioFecha, value); }
        public string UserName { get => _userName; set => SetProperty(ref _userName, value); }
        public string UserProfilePicture { get => _userProfilePicture; set => SetProperty(ref _userProfilePicture, value); }
        public string ComentarioTexto { get => _comentarioTexto; set => SetProperty(ref _comentarioTexto, value); }
        public bool ComentarioLoSenti { get => _comentarioLoSenti; set => SetProperty(ref _comentarioLoSenti, value); }
        public double? Latitud { get => _latitud; set => SetProperty(ref _latitud, value); }
        public double? Longitud { get => _longitud; set => SetProperty(ref _longitud, value); }
        public string SuscripcionId { get => _suscripcionId; set => SetProperty(ref _suscripcionId, value); }
        public int? Magnitud { get => _magnitud; set => SetProperty(ref _magnitud, value); }
    }
}
