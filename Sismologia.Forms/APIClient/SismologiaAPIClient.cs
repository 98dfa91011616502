using System;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Azure;
using Azure.Core;
using Azure.Core.Pipeline;
using Azure.Core.Serialization;
using Sismologia.Forms.APIClient.Models;

namespace Sismologia.Forms.APIClient
{
    /// <summary> The SismologiaAPI service client. </summary>
    public class SismologiaAPIClient
    {
        /// <summary>
        /// This is null when the protected mocking constructor is used. Every public method
        /// dereferences it first, so a mock must override each method it calls.
        /// </summary>
        private readonly ClientDiagnostics _clientDiagnostics;
        /// <summary>
        /// The pipeline is kept here besides being handed to RestClient. Within this class only the
        /// constructor uses it.
        /// </summary>
        private readonly HttpPipeline _pipeline;
        /// <summary>
        /// All calls go through this one rest client, built once in the constructor with the same
        /// diagnostics and pipeline as this wrapper. It is null on the mocking path.
        /// </summary>
        internal SismologiaAPIRestClient RestClient { get; }

        /// <summary> Initializes a new instance of SismologiaAPIClient for mocking. </summary>
        protected SismologiaAPIClient()
        {
        }

        /// <summary> Initializes a new instance of SismologiaAPIClient. </summary>
        /// <param name="clientDiagnostics"> The handler for diagnostic messaging in the client. </param>
        /// <param name="pipeline"> The HTTP pipeline for sending and receiving REST requests and responses. </param>
        /// <param name="endpoint"> Service host. </param>
        internal SismologiaAPIClient(ClientDiagnostics clientDiagnostics, HttpPipeline pipeline, Uri endpoint = null)
        {
            // The rest client must be built from the same clientDiagnostics and pipeline stored
            // below, so that spans and requests from both layers share one configuration. A null
            // endpoint is passed through unchanged.
            RestClient = new SismologiaAPIRestClient(clientDiagnostics, pipeline, endpoint);
            _clientDiagnostics = clientDiagnostics;
            _pipeline = pipeline;
        }

        /// <summary> revisa si el token es válido. </summary>
        /// <param name="scheme"> Authentication and Authorization Scheme. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        /// <exception cref="RequestFailedException"> Service returned a non-success status code. </exception>
        public virtual async Task<Response> LoginAsync(string scheme, CancellationToken cancellationToken = default)
        {
            // The scope is created before the try so that the using disposes it on every path,
            // including after rethrow. Disposing ends the span, so nothing after this line should
            // return early outside the using.
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.Login");
            // Start is called outside the try. If Start throws, the exception reaches the caller
            // without being marked Failed on this scope.
            scope.Start();
            try
            {
                // ConfigureAwait(false) lets the continuation run on a pool thread instead of
                // returning to the Xamarin.Forms UI context. Callers that touch views after
                // awaiting this must marshal back themselves. This also avoids a deadlock when a
                // caller blocks on the task from the UI thread.
                return await RestClient.LoginAsync(scheme, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // The exception is recorded on the scope before it leaves the method, so the trace
                // shows the failure even if a caller catches and swallows it.
                scope.Failed(e);
                // A bare throw rethrows the same exception with its original stack trace. Writing
                // "throw e" would reset the trace to this line.
                throw;
            }
        }

        /// <summary> revisa si el token es válido. </summary>
        /// <param name="scheme"> Authentication and Authorization Scheme. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        /// <exception cref="RequestFailedException"> Service returned a non-success status code. </exception>
        public virtual Response Login(string scheme, CancellationToken cancellationToken = default)
        {
            // This uses the same scope name as LoginAsync, so the sync and async calls appear as
            // one operation in traces. Keep the two names in step when renaming.
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.Login");
            scope.Start();
            try
            {
                // There is no await here, so the whole call blocks the calling thread. Calling it
                // from the UI thread freezes the interface until the service answers or the token
                // cancels.
                return RestClient.Login(scheme, cancellationToken);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Retorna el conteo de número de comentarios del último temblor desde la última vez que ingresó. </summary>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual async Task<Response<IReadOnlyList<ComentarioCount>>> LastcountAsync(CancellationToken cancellationToken = default)
        {
            // The scope name follows the pattern "SismologiaAPIClient." plus the method name
            // without the Async suffix, shared with the sync twin below.
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.Lastcount");
            scope.Start();
            try
            {
                // This returns the Response as received from the rest client. An empty count list
                // arrives as a normal response, not an exception.
                return await RestClient.LastcountAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Retorna el conteo de número de comentarios del último temblor desde la última vez que ingresó. </summary>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual Response<IReadOnlyList<ComentarioCount>> Lastcount(CancellationToken cancellationToken = default)
        {
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.Lastcount");
            scope.Start();
            try
            {
                return RestClient.Lastcount(cancellationToken);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Ver detalle de comentarios de un temblor. </summary>
        /// <param name="temblorid"> id interno para acceder al temblor. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual async Task<Response<IReadOnlyList<Comentario>>> DetailAsync(string temblorid, CancellationToken cancellationToken = default)
        {
            // Detail fetches only the comment list for one quake. Detalle, further down, fetches
            // the full Temblor, and its scope name differs by one letter.
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.Detail");
            scope.Start();
            try
            {
                // temblorid is handed on as given. This wrapper does not check it for null or
                // empty.
                return await RestClient.DetailAsync(temblorid, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Ver detalle de comentarios de un temblor. </summary>
        /// <param name="temblorid"> id interno para acceder al temblor. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual Response<IReadOnlyList<Comentario>> Detail(string temblorid, CancellationToken cancellationToken = default)
        {
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.Detail");
            scope.Start();
            try
            {
                return RestClient.Detail(temblorid, cancellationToken);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Enviar un nuevo comentario asociado a un temblor. </summary>
        /// <param name="body"> Temblor. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual async Task<Response<Comentario>> NewAsync(Comentario body = null, CancellationToken cancellationToken = default)
        {
            // body defaults to null, and the null is passed straight through, so posting without a
            // comment body is left to the rest client and the service to accept or reject.
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.New");
            scope.Start();
            try
            {
                return await RestClient.NewAsync(body, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Enviar un nuevo comentario asociado a un temblor. </summary>
        /// <param name="body"> Temblor. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual Response<Comentario> New(Comentario body = null, CancellationToken cancellationToken = default)
        {
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.New");
            scope.Start();
            try
            {
                return RestClient.New(body, cancellationToken);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Almacena datos necesarios para recibir notificaciones push en un dispositivo. </summary>
        /// <param name="id"> Identificador único del dispositivo o instalación. Debe enviarse en  Base64-encoded 256-bit code. </param>
        /// <param name="plataforma"> Sistema operativo del dispositivo. </param>
        /// <param name="token"> Token recibira de la plataforma destino luego de inicializar el servicio de notificaciones (Azure Notification Hub, Firebase Cloud Messaging o Huawei Push Kit). </param>
        /// <param name="distancia"> Distancia en Kilómetros para recibir alertas. </param>
        /// <param name="latitud"> Latitud del punto en grados decimales. </param>
        /// <param name="longitud"> Longitud del punto en grados decimales. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="enabled"> Indicando si se enviaran alertas. </param>
        /// <param name="appVersion"> Version de aplicación que envía los datos. </param>
        /// <param name="locale"> Idioma + Región que corresponden al dispositivo. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual async Task<Response<Suscripcion>> RegisterAsync(string id = null, int? plataforma = null, string token = null, int? distancia = null, float? latitud = null, float? longitud = null, float? minGrados = null, bool? enabled = null, string appVersion = null, string locale = null, CancellationToken cancellationToken = default)
        {
            // Every registration field is optional and nullable. A null here means "not supplied",
            // which differs from zero or false; enabled = false and enabled = null are distinct
            // requests.
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.Register");
            scope.Start();
            try
            {
                // The argument order must match the rest client's parameter order exactly. Several
                // neighbours share a type (latitud, longitud and minGrados are all float?), so a
                // swap would still compile.
                return await RestClient.RegisterAsync(id, plataforma, token, distancia, latitud, longitud, minGrados, enabled, appVersion, locale, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Almacena datos necesarios para recibir notificaciones push en un dispositivo. </summary>
        /// <param name="id"> Identificador único del dispositivo o instalación. Debe enviarse en  Base64-encoded 256-bit code. </param>
        /// <param name="plataforma"> Sistema operativo del dispositivo. </param>
        /// <param name="token"> Token recibira de la plataforma destino luego de inicializar el servicio de notificaciones (Azure Notification Hub, Firebase Cloud Messaging o Huawei Push Kit). </param>
        /// <param name="distancia"> Distancia en Kilómetros para recibir alertas. </param>
        /// <param name="latitud"> Latitud del punto en grados decimales. </param>
        /// <param name="longitud"> Longitud del punto en grados decimales. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="enabled"> Indicando si se enviaran alertas. </param>
        /// <param name="appVersion"> Version de aplicación que envía los datos. </param>
        /// <param name="locale"> Idioma + Región que corresponden al dispositivo. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual Response<Suscripcion> Register(string id = null, int? plataforma = null, string token = null, int? distancia = null, float? latitud = null, float? longitud = null, float? minGrados = null, bool? enabled = null, string appVersion = null, string locale = null, CancellationToken cancellationToken = default)
        {
            // This has the same scope name as RegisterAsync, so failures from either path are
            // grouped together.
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.Register");
            scope.Start();
            try
            {
                // This is the blocking twin of RegisterAsync. Keep the argument list identical to
                // the async call when adding a field.
                return RestClient.Register(id, plataforma, token, distancia, latitud, longitud, minGrados, enabled, appVersion, locale, cancellationToken);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Retorna los últimos temblores según agencia sismológica. </summary>
        /// <param name="agency"> Agencia sismológica. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="skip"> Omitir los primeros registros. </param>
        /// <param name="comentarios"> Se enviaran los comentarios. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual async Task<Response<IReadOnlyList<Temblor>>> UltimosAsync(string agency, float? minGrados = null, int? skip = null, bool? comentarios = null, CancellationToken cancellationToken = default)
        {
            // agency is the only required argument. The optional filters default to null and are
            // passed on unchanged.
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.Ultimos");
            scope.Start();
            try
            {
                // skip is forwarded as given for paging. This wrapper does not reject negative or
                // null values.
                return await RestClient.UltimosAsync(agency, minGrados, skip, comentarios, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Retorna los últimos temblores según agencia sismológica. </summary>
        /// <param name="agency"> Agencia sismológica. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="skip"> Omitir los primeros registros. </param>
        /// <param name="comentarios"> Se enviaran los comentarios. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual Response<IReadOnlyList<Temblor>> Ultimos(string agency, float? minGrados = null, int? skip = null, bool? comentarios = null, CancellationToken cancellationToken = default)
        {
            // This has the same scope name as UltimosAsync, so both count as one operation in
            // diagnostics.
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.Ultimos");
            scope.Start();
            try
            {
                return RestClient.Ultimos(agency, minGrados, skip, comentarios, cancellationToken);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Retorna los últimos temblores según agencia sismológica. </summary>
        /// <param name="agency"> Agencia sismológica. </param>
        /// <param name="before"> Retorna temblores dado fecha y hora indicada. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="comentarios"> Se enviaran los comentarios. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual async Task<Response<IReadOnlyList<Temblor>>> UltimosAntesDeAsync(string agency, DateTimeOffset before, float? minGrados = null, bool? comentarios = null, CancellationToken cancellationToken = default)
        {
            // before is a non-nullable DateTimeOffset here, so a caller must always give a
            // cut-off. In CercanosAntesDe the same parameter is nullable.
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.UltimosAntesDe");
            scope.Start();
            try
            {
                // The offset in before travels with the value. Two instants with different offsets
                // are different DateTimeOffset values, even when they name the same moment.
                return await RestClient.UltimosAntesDeAsync(agency, before, minGrados, comentarios, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Retorna los últimos temblores según agencia sismológica. </summary>
        /// <param name="agency"> Agencia sismológica. </param>
        /// <param name="before"> Retorna temblores dado fecha y hora indicada. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="comentarios"> Se enviaran los comentarios. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual Response<IReadOnlyList<Temblor>> UltimosAntesDe(string agency, DateTimeOffset before, float? minGrados = null, bool? comentarios = null, CancellationToken cancellationToken = default)
        {
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.UltimosAntesDe");
            scope.Start();
            try
            {
                return RestClient.UltimosAntesDe(agency, before, minGrados, comentarios, cancellationToken);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Obtiene listado de Temblores en las últimas 24 horas en base a posición del usuario. </summary>
        /// <param name="distancia"> Distancia en kilómetros para buscar temblores. </param>
        /// <param name="lat"> Latitud del usuario o punto de referencia. </param>
        /// <param name="lng"> Longitud del usuario o punto de referencia. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="skip"> Omitir los primeros registros. </param>
        /// <param name="comentarios"> Se enviaran los comentarios. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual async Task<Response<IReadOnlyList<Temblor>>> CercanosAsync(int? distancia = null, double? lat = null, double? lng = null, float? minGrados = null, int? skip = null, bool? comentarios = null, CancellationToken cancellationToken = default)
        {
            // All position arguments are optional. Leaving lat or lng null while passing the other
            // is not prevented here.
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.Cercanos");
            scope.Start();
            try
            {
                // lat and lng are double?, while Register takes latitud and longitud as float?.
                // Values copied from a registration lose no precision going this way, but the
                // reverse narrows them.
                return await RestClient.CercanosAsync(distancia, lat, lng, minGrados, skip, comentarios, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Obtiene listado de Temblores en las últimas 24 horas en base a posición del usuario. </summary>
        /// <param name="distancia"> Distancia en kilómetros para buscar temblores. </param>
        /// <param name="lat"> Latitud del usuario o punto de referencia. </param>
        /// <param name="lng"> Longitud del usuario o punto de referencia. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="skip"> Omitir los primeros registros. </param>
        /// <param name="comentarios"> Se enviaran los comentarios. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual Response<IReadOnlyList<Temblor>> Cercanos(int? distancia = null, double? lat = null, double? lng = null, float? minGrados = null, int? skip = null, bool? comentarios = null, CancellationToken cancellationToken = default)
        {
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.Cercanos");
            scope.Start();
            try
            {
                return RestClient.Cercanos(distancia, lat, lng, minGrados, skip, comentarios, cancellationToken);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Obtiene listado de Temblores cercanos en última semana en base a posición del usuario. </summary>
        /// <param name="distancia"> Distancia en kilómetros para buscar temblores. </param>
        /// <param name="lat"> Latitud del usuario o punto de referencia. </param>
        /// <param name="lng"> Longitud del usuario o punto de referencia. </param>
        /// <param name="before"> Retorna temblores dado fecha y hora indicada. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="comentarios"> Se enviaran los comentarios. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual async Task<Response<IReadOnlyList<Temblor>>> CercanosAntesDeAsync(int? distancia = null, double? lat = null, double? lng = null, DateTimeOffset? before = null, float? minGrados = null, bool? comentarios = null, CancellationToken cancellationToken = default)
        {
            // Unlike UltimosAntesDe, every argument including before is optional, so this can be
            // called with no arguments at all.
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.CercanosAntesDe");
            scope.Start();
            try
            {
                // The order is distancia, lat, lng, before, minGrados, comentarios, which matches
                // the rest client. Note that skip is absent from this pair.
                return await RestClient.CercanosAntesDeAsync(distancia, lat, lng, before, minGrados, comentarios, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Obtiene listado de Temblores cercanos en última semana en base a posición del usuario. </summary>
        /// <param name="distancia"> Distancia en kilómetros para buscar temblores. </param>
        /// <param name="lat"> Latitud del usuario o punto de referencia. </param>
        /// <param name="lng"> Longitud del usuario o punto de referencia. </param>
        /// <param name="before"> Retorna temblores dado fecha y hora indicada. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="comentarios"> Se enviaran los comentarios. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual Response<IReadOnlyList<Temblor>> CercanosAntesDe(int? distancia = null, double? lat = null, double? lng = null, DateTimeOffset? before = null, float? minGrados = null, bool? comentarios = null, CancellationToken cancellationToken = default)
        {
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.CercanosAntesDe");
            scope.Start();
            try
            {
                return RestClient.CercanosAntesDe(distancia, lat, lng, before, minGrados, comentarios, cancellationToken);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Obtiene un temblor completo con sus comentarios. </summary>
        /// <param name="id"> id interno para acceder al temblor. </param>
        /// <param name="fromCache"> Indica que el temblor obtenido es en base al cache de la API. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual async Task<Response<Temblor>> DetalleAsync(string id, bool? fromCache = null, CancellationToken cancellationToken = default)
        {
            // This scope name, "Detalle", is distinct from "Detail" above, so the two calls are
            // traced as separate operations.
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.Detalle");
            scope.Start();
            try
            {
                // fromCache is forwarded as null when omitted, which is a different request value
                // from false.
                return await RestClient.DetalleAsync(id, fromCache, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }

        /// <summary> Obtiene un temblor completo con sus comentarios. </summary>
        /// <param name="id"> id interno para acceder al temblor. </param>
        /// <param name="fromCache"> Indica que el temblor obtenido es en base al cache de la API. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public virtual Response<Temblor> Detalle(string id, bool? fromCache = null, CancellationToken cancellationToken = default)
        {
            // This is the blocking twin of DetalleAsync, and it shares that method's scope name.
            using var scope = _clientDiagnostics.CreateScope("SismologiaAPIClient.Detalle");
            scope.Start();
            try
            {
                // The call blocks until it completes. Cancellation relies only on the token being
                // honoured downstream.
                return RestClient.Detalle(id, fromCache, cancellationToken);
            }
            catch (Exception e)
            {
                scope.Failed(e);
                throw;
            }
        }
    }
}
