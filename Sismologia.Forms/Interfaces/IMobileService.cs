/*
 * Backend session: ComentariosService sends comments through it, and the preferences page signs
 * out of it.
 */
using System.Threading.Tasks;

namespace Sismologia.Forms.Interfaces
{
    public interface IMobileService
    {
        Task CerrarSesion();
        Task<Models.Comentario> EnviarComentario(Models.Comentario c);
    }
}
