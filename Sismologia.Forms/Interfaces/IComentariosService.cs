/*
 * Sends comments and felt-it reports; ComentariosService answers false when sending fails.
 */
using System.Threading.Tasks;
using Sismologia.Forms.Models;

namespace Sismologia.Forms.Interfaces
{
    public interface IComentariosService
    {
        Task<bool> EnviarComentario(Comentario comentario);
        Task<bool> EnviarReporte(string suscripcionId, string temblorId, bool losenti, int? magnitud);
    }
}
