using System;
using System.Threading.Tasks;
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Models;

namespace Sismologia.Forms.Services
{
    /// <summary>
    /// Sends comments and anonymous "felt it" reports; a failure is logged and answered with
    /// false.
    /// </summary>
    public class ComentariosService : IComentariosService
    {
        private readonly IMobileService _mobileService;
        private readonly ILogger _logger;

        public ComentariosService(IMobileService mobileService, ILogger logger)
        {
            _mobileService = mobileService;
            _logger = logger;
        }

        public async Task<bool> EnviarComentario(Comentario comentario)
        {
            try
            {
                await _mobileService.EnviarComentario(comentario);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error("EnviarComentario: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// A report is a comment without text from the device's subscription, with the felt
        /// intensity when there is one.
        /// </summary>
        public Task<bool> EnviarReporte(string suscripcionId, string temblorId, bool losenti, int? magnitud)
        {
            return EnviarComentario(new Comentario
            {
                TemblorId = temblorId,
                SuscripcionId = suscripcionId,
                ComentarioLoSenti = losenti,
                Magnitud = magnitud,
                ComentarioFecha = DateTime.UtcNow,
                ProveedorIdentidad = ProveedorIdentidad.Anonimo
            });
        }
    }
}
