using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sismologia.Tests
{
    /// <summary>
    /// The backend stand-in (stubs/SismologiaApi) on 127.0.0.1 with the tests' own quakes,
    /// started once before any test and pointed at through SISMOLOGIA_URL.
    /// </summary>
    public static class Servidor
    {
        public static string Url { get; private set; }

        public static string Raiz { get; } = BuscarRaiz();

        /// <summary>
        /// The requests the server logged, one line each ("POST /path?query -> 200").
        /// </summary>
        public static System.Collections.Concurrent.ConcurrentQueue<string> Registro { get; } = new System.Collections.Concurrent.ConcurrentQueue<string>();

        private static Process _proceso;

        [ModuleInitializer]
        internal static void Iniciar()
        {
            Url = UrlLibre();

            var dll = Programa("SismologiaApi");
            var datos = Path.Combine(Raiz, "tests", "data", "quakes.json");
            Environment.SetEnvironmentVariable("LANG", "es_CL.UTF-8");
            var inicio = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var a in new[] { dll, "--urls", Url.TrimEnd('/'), "--data", datos, "--pagina", "2" })
                inicio.ArgumentList.Add(a);
            _proceso = Process.Start(inicio);
            _proceso.OutputDataReceived += (s, e) => { if (e.Data != null) Registro.Enqueue(e.Data); };
            _proceso.BeginOutputReadLine();
            _proceso.BeginErrorReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { _proceso.Kill(); } catch { } };

            using var http = new HttpClient();
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    http.GetStringAsync(Url + "temblores/ultimos/USGS").Wait();
                    break;
                }
                catch (AggregateException)
                {
                    Thread.Sleep(100);
                }
            }

            Environment.SetEnvironmentVariable("SISMOLOGIA_URL", Url);
            Environment.SetEnvironmentVariable("SISMOLOGIA_DATA", NuevaCarpeta());
        }

        /// <summary>
        /// A fresh app data folder, so the app starts as on a new phone.
        /// </summary>
        public static string NuevaCarpeta()
        {
            var dir = Path.Combine(Path.GetTempPath(), "sismologia-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// An address on 127.0.0.1 with a port nothing listens on.
        /// </summary>
        public static string UrlLibre()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var puerto = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return $"http://127.0.0.1:{puerto}/";
        }

        /// <summary>
        /// The built program of a stubs/ project, in the tests' own configuration.
        /// </summary>
        public static string Programa(string proyecto) =>
            Path.Combine(Raiz, "stubs", proyecto, "bin",
                Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar))), "net10.0", proyecto + ".dll");

        private static string BuscarRaiz()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Sismologia.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }
}
