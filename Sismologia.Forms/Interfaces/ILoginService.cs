/*
 * Sign-in through an identity provider, sign-out, and the current user; a null Usuario stands for
 * no user.
 */
#nullable enable

using System.Threading.Tasks;
using Sismologia.Forms.Models;

namespace Sismologia.Forms.Interfaces
{
    public interface ILoginService
    {
        Task<Usuario?> AutenticarAsync(ProveedorIdentidad pi);
        Task CerrarSesion();
        Usuario? EstaLogeado();
    }
}
