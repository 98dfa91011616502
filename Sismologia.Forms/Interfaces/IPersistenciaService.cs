/*
 * Text files addressed by name: save, read, check whether one exists, and delete.
 */
namespace Sismologia.Forms.Interfaces
{
    public interface IPersistenciaService
    {
        void BorrarArchivo(string fname);
        bool ExisteArchivo(string fname);
        void GuardarArchivo(string fname, string contenido);
        string LeerArchivo(string fname);
    }
}
