/*
 * Sends comments to the remote API and manages a cached user file through the persistence service.
 * The constructor checks for that file and logs an error when it is absent, and CerrarSesion
 * deletes it. EnviarComentario converts the app's comment model into the API client model and
 * posts it. It then writes the server-assigned id back into the caller's object.
 */
using Azure;
using Sismologia.Forms.APIClient;
using Sismologia.Forms.APIClient.Models;
using Sismologia.Forms.Interfaces;
using System.Threading.Tasks;

namespace Sismologia.Forms.Services
{
    public class MobileService : IMobileService
    {
        private readonly IPersistenciaService _persistenciaService;
        private readonly ILogger _logger;
        private readonly SismologiaAPIClient _api;
        /// <summary>
        /// Bare file name that the persistence service resolves inside its cache folder; the
        /// constructor checks for it and CerrarSesion deletes it.
        /// </summary>
        private const string MobileUserFilename = "mobileusuario.json";

        public MobileService(
            IPersistenciaService persistenciaService,
            ILogger logger,
            SismologiaAPIClient apiClient)
        {
            _persistenciaService = persistenciaService;
            _logger = logger;
            _api = apiClient;

            if (_persistenciaService.ExisteArchivo(MobileUserFilename))
            {
                _persistenciaService.LeerArchivo(MobileUserFilename);
            }
            else
            {
                _logger.Error("No existe usuario mobile service");
            }
        }

        /// <summary>
        /// Completes synchronously; with PersistenciaService, deleting a file that is not there
        /// does not throw.
        /// </summary>
        public Task CerrarSesion()
        {
            _persistenciaService.BorrarArchivo(MobileUserFilename);

            return Task.CompletedTask;
        }

        public async Task<Models.Comentario> EnviarComentario(Models.Comentario c)
        {
            var api = new APIClient.Models.Comentario()
            {
                Id = c.Id,
                ComentarioFecha = c.ComentarioFecha,
                ComentarioLoSenti = c.ComentarioLoSenti,
                ComentarioTexto = c.ComentarioTexto,
                Latitud = c.Latitud == null ? (float?)null : (float)c.Latitud,
                Longitud = c.Longitud == null ? (float?)null : (float)c.Longitud,
                ProveedorIdentidad = c.ProveedorIdentidad.ToString(),
                SuscripcionId = c.SuscripcionId,
                TemblorId = c.TemblorId,
                UserId = c.UserId,
                UserName = c.UserName,
                UserProfilePicture = c.UserProfilePicture,
                Magnitud = c.Magnitud
            };

            Response<APIClient.Models.Comentario> res = await _api.NewAsync(api);
            // The input object itself is changed and returned, so any caller still holding it sees
            // the new Id.
            c.Id = res.Value!.Id;

            return c;
        }
    }
}
