/*
 * Error and trace logging; ComentariosService passes a message with a {0} placeholder plus its
 * value.
 */
namespace Sismologia.Forms.Interfaces
{
    public interface ILogger
    {
        void Error(string msg, params object[] opts);
        void Trace(string msg, params object[] opts);
    }
}
