/*
 * Stores app data in two places: whole text files in the Xamarin.Essentials cache directory, named
 * by a bare file name, and typed key-value pairs in Xamarin.Essentials Preferences. Each Obtener
 * method returns its default argument when the key is not stored, and each Poner overload
 * overwrites the value for its key.
 */
using Sismologia.Forms.Interfaces;
using System;
using System.IO;
using Xamarin.Essentials;

namespace Sismologia.Forms.Services
{
    public class PersistenciaService : IPersistenciaService
    {
        public void BorrarArchivo(string fname)
        {
            // File.Delete does not throw when the file is absent, so this can run after the file
            // is already gone.
            File.Delete(Path.Combine(FileSystem.CacheDirectory, fname));
        }

        public bool ExisteArchivo(string fname)
        {
            return File.Exists(Path.Combine(FileSystem.CacheDirectory, fname));
        }

        public void Guardar()
        {
        }

        public void GuardarArchivo(string fname, string contenido)
        {
            // Overwrites any existing file with the same name.
            File.WriteAllText(Path.Combine(FileSystem.CacheDirectory, fname), contenido);
        }

        public string LeerArchivo(string fname)
        {
            // Throws if the file does not exist; callers such as MobileService check ExisteArchivo
            // first.
            return File.ReadAllText(Path.Combine(FileSystem.CacheDirectory, fname));
        }

        public bool ObtenerBool(string llave, bool _default)
        {
            return Preferences.Get(llave, _default);
        }

        public DateTime ObtenerDateTime(string llave, DateTime _default)
        {
            return Preferences.Get(llave, _default);
        }

        public double ObtenerDouble(string llave, double _default)
        {
            return Preferences.Get(llave, _default);
        }

        public int ObtenerInt(string llave, int _default)
        {
            return Preferences.Get(llave, _default);
        }

        public string ObtenerString(string llave, string _default)
        {
            return Preferences.Get(llave, _default);
        }

        public void Poner(string llave, string valor)
        {
            Preferences.Set(llave, valor);
        }

        public void Poner(string llave, int valor)
        {
            Preferences.Set(llave, valor);
        }

        public void Poner(string llave, bool valor)
        {
            Preferences.Set(llave, valor);
        }

        public void Poner(string llave, double valor)
        {
            Preferences.Set(llave, valor);
        }

        public void Poner(string llave, DateTime dt)
        {
            Preferences.Set(llave, dt);
        }
    }
}
