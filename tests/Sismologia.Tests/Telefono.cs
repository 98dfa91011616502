using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Sismologia.Tests
{
    /// <summary>
    /// Uses the app as a person would: runs the start program (stubs/Android.Host) with a list of
    /// commands against the tests' server and returns what it showed.
    /// </summary>
    public static class Telefono
    {
        private static readonly Lazy<string> Plantilla = new Lazy<string>(() =>
        {
            var datos = Servidor.NuevaCarpeta();
            Usar(datos, "swipe", "swipe", "swipe", "swipe", "tap comenzar");
            return datos;
        });

        /// <summary>
        /// The data folder of a phone that has already been through the intro.
        /// </summary>
        public static string Iniciado()
        {
            var datos = Servidor.NuevaCarpeta();
            foreach (var archivo in Directory.GetFiles(Plantilla.Value))
                File.Copy(archivo, Path.Combine(datos, Path.GetFileName(archivo)));
            return datos;
        }

        public static string Usar(string datos, params string[] ordenes) => Usar(datos, null, ordenes);

        public static string Usar(string datos, IDictionary<string, string> entorno, params string[] ordenes)
        {
            var dll = Servidor.Programa("Android.Host");
            var inicio = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            inicio.ArgumentList.Add(dll);
            foreach (var orden in ordenes.Append("quit"))
                inicio.ArgumentList.Add(orden);
            inicio.Environment["SISMOLOGIA_DATA"] = datos;
            foreach (var par in entorno ?? new Dictionary<string, string>())
                inicio.Environment[par.Key] = par.Value;

            using var proceso = Process.Start(inicio);
            proceso.StandardInput.Close();
            var error = proceso.StandardError.ReadToEndAsync();
            var salida = proceso.StandardOutput.ReadToEnd();
            proceso.WaitForExit(120000);
            return salida + error.Result;
        }

        /// <summary>
        /// What the screen showed after the given command (up to the next one).
        /// </summary>
        public static string Tras(this string transcripcion, string orden)
        {
            var inicio = transcripcion.IndexOf("> " + orden + "\n", StringComparison.Ordinal);
            if (inicio < 0)
                return "";
            var fin = transcripcion.IndexOf("\n> ", inicio + 2, StringComparison.Ordinal);
            return fin < 0 ? transcripcion.Substring(inicio) : transcripcion.Substring(inicio, fin - inicio);
        }

        public static int Numero(this string pantalla, string etiqueta) =>
            int.Parse(Regex.Match(pantalla, Regex.Escape(etiqueta) + @" (\d+)").Groups[1].Value);
    }
}
