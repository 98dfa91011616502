using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Azure;
using Azure.Core;
using Azure.Core.Pipeline;
using Sismologia.Forms.APIClient.Models;

namespace Sismologia.Forms.APIClient
{
    internal partial class SismologiaAPIRestClient
    {
        private Uri endpoint;
        private ClientDiagnostics _clientDiagnostics;
        private HttpPipeline _pipeline;

        /// <summary> Initializes a new instance of SismologiaAPIRestClient. </summary>
        /// <param name="clientDiagnostics"> The handler for diagnostic messaging in the client. </param>
        /// <param name="pipeline"> The HTTP pipeline for sending and receiving REST requests and responses. </param>
        /// <param name="endpoint"> Service host. </param>
        public SismologiaAPIRestClient(ClientDiagnostics clientDiagnostics, HttpPipeline pipeline, Uri endpoint = null)
        {
            endpoint ??= new Uri("https://sismologia-api.example");

            this.endpoint = endpoint;
            _clientDiagnostics = clientDiagnostics;
            _pipeline = pipeline;
        }

        internal HttpMessage CreateLoginRequest(string scheme)
        {
            var message = _pipeline.CreateMessage();
            var request = message.Request;
            request.Method = RequestMethod.Get;
            var uri = new RequestUriBuilder();
            uri.Reset(endpoint);
            uri.AppendPath("/login/", false);
            uri.AppendPath(scheme, true);
            request.Uri = uri;
            return message;
        }

        /// <summary> revisa si el token es válido. </summary>
        /// <param name="scheme"> Authentication and Authorization Scheme. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        /// <exception cref="ArgumentNullException"> <paramref name="scheme"/> is null. </exception>
        public async Task<Response> LoginAsync(string scheme, CancellationToken cancellationToken = default)
        {
            if (scheme == null)
            {
                throw new ArgumentNullException(nameof(scheme));
            }

            using var message = CreateLoginRequest(scheme);
            await _pipeline.SendAsync(message, cancellationToken).ConfigureAwait(false);
            switch (message.Response.Status)
            {
                case 200:
                    return message.Response;
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        /// <summary> revisa si el token es válido. </summary>
        /// <param name="scheme"> Authentication and Authorization Scheme. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        /// <exception cref="ArgumentNullException"> <paramref name="scheme"/> is null. </exception>
        public Response Login(string scheme, CancellationToken cancellationToken = default)
        {
            if (scheme == null)
            {
                throw new ArgumentNullException(nameof(scheme));
            }

            using var message = CreateLoginRequest(scheme);
            _pipeline.Send(message, cancellationToken);
            switch (message.Response.Status)
            {
                case 200:
                    return message.Response;
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        internal HttpMessage CreateLastcountRequest()
        {
            var message = _pipeline.CreateMessage();
            var request = message.Request;
            request.Method = RequestMethod.Get;
            var uri = new RequestUriBuilder();
            uri.Reset(endpoint);
            uri.AppendPath("/comentarios/lastcount", false);
            request.Uri = uri;
            request.Headers.Add("Accept", "application/json");
            return message;
        }

        /// <summary> Retorna el conteo de número de comentarios del último temblor desde la última vez que ingresó. </summary>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public async Task<Response<IReadOnlyList<ComentarioCount>>> LastcountAsync(CancellationToken cancellationToken = default)
        {
            using var message = CreateLastcountRequest();
            await _pipeline.SendAsync(message, cancellationToken).ConfigureAwait(false);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        IReadOnlyList<ComentarioCount> value = default;
                        using var document = await JsonDocument.ParseAsync(message.Response.ContentStream, default, cancellationToken).ConfigureAwait(false);
                        List<ComentarioCount> array = new List<ComentarioCount>();
                        foreach (var item in document.RootElement.EnumerateArray())
                        {
                            array.Add(ComentarioCount.DeserializeComentarioCount(item));
                        }
                        value = array;
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        /// <summary> Retorna el conteo de número de comentarios del último temblor desde la última vez que ingresó. </summary>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public Response<IReadOnlyList<ComentarioCount>> Lastcount(CancellationToken cancellationToken = default)
        {
            using var message = CreateLastcountRequest();
            _pipeline.Send(message, cancellationToken);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        IReadOnlyList<ComentarioCount> value = default;
                        using var document = JsonDocument.Parse(message.Response.ContentStream);
                        List<ComentarioCount> array = new List<ComentarioCount>();
                        foreach (var item in document.RootElement.EnumerateArray())
                        {
                            array.Add(ComentarioCount.DeserializeComentarioCount(item));
                        }
                        value = array;
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        internal HttpMessage CreateDetailRequest(string temblorid)
        {
            var message = _pipeline.CreateMessage();
            var request = message.Request;
            request.Method = RequestMethod.Get;
            var uri = new RequestUriBuilder();
            uri.Reset(endpoint);
            uri.AppendPath("/comentarios/detail/", false);
            uri.AppendPath(temblorid, true);
            request.Uri = uri;
            request.Headers.Add("Accept", "application/json");
            return message;
        }

        /// <summary> Ver detalle de comentarios de un temblor. </summary>
        /// <param name="temblorid"> id interno para acceder al temblor. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        /// <exception cref="ArgumentNullException"> <paramref name="temblorid"/> is null. </exception>
        public async Task<Response<IReadOnlyList<Comentario>>> DetailAsync(string temblorid, CancellationToken cancellationToken = default)
        {
            if (temblorid == null)
            {
                throw new ArgumentNullException(nameof(temblorid));
            }

            using var message = CreateDetailRequest(temblorid);
            await _pipeline.SendAsync(message, cancellationToken).ConfigureAwait(false);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        IReadOnlyList<Comentario> value = default;
                        using var document = await JsonDocument.ParseAsync(message.Response.ContentStream, default, cancellationToken).ConfigureAwait(false);
                        List<Comentario> array = new List<Comentario>();
                        foreach (var item in document.RootElement.EnumerateArray())
                        {
                            array.Add(Comentario.DeserializeComentario(item));
                        }
                        value = array;
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        /// <summary> Ver detalle de comentarios de un temblor. </summary>
        /// <param name="temblorid"> id interno para acceder al temblor. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        /// <exception cref="ArgumentNullException"> <paramref name="temblorid"/> is null. </exception>
        public Response<IReadOnlyList<Comentario>> Detail(string temblorid, CancellationToken cancellationToken = default)
        {
            if (temblorid == null)
            {
                throw new ArgumentNullException(nameof(temblorid));
            }

            using var message = CreateDetailRequest(temblorid);
            _pipeline.Send(message, cancellationToken);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        IReadOnlyList<Comentario> value = default;
                        using var document = JsonDocument.Parse(message.Response.ContentStream);
                        List<Comentario> array = new List<Comentario>();
                        foreach (var item in document.RootElement.EnumerateArray())
                        {
                            array.Add(Comentario.DeserializeComentario(item));
                        }
                        value = array;
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        internal HttpMessage CreateNewRequest(Comentario body = null)
        {
            var message = _pipeline.CreateMessage();
            var request = message.Request;
            request.Method = RequestMethod.Post;
            var uri = new RequestUriBuilder();
            uri.Reset(endpoint);
            uri.AppendPath("/comentarios/new", false);
            request.Uri = uri;
            request.Headers.Add("Accept", "application/json");
            if (body != null)
            {
                request.Headers.Add("Content-Type", "application/json");
                var content = new Utf8JsonRequestContent();
                content.JsonWriter.WriteObjectValue(body);
                request.Content = content;
            }
            return message;
        }

        /// <summary> Enviar un nuevo comentario asociado a un temblor. </summary>
        /// <param name="body"> Temblor. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public async Task<Response<Comentario>> NewAsync(Comentario body = null, CancellationToken cancellationToken = default)
        {
            using var message = CreateNewRequest(body);
            await _pipeline.SendAsync(message, cancellationToken).ConfigureAwait(false);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        Comentario value = default;
                        using var document = await JsonDocument.ParseAsync(message.Response.ContentStream, default, cancellationToken).ConfigureAwait(false);
                        value = Comentario.DeserializeComentario(document.RootElement);
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        /// <summary> Enviar un nuevo comentario asociado a un temblor. </summary>
        /// <param name="body"> Temblor. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public Response<Comentario> New(Comentario body = null, CancellationToken cancellationToken = default)
        {
            using var message = CreateNewRequest(body);
            _pipeline.Send(message, cancellationToken);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        Comentario value = default;
                        using var document = JsonDocument.Parse(message.Response.ContentStream);
                        value = Comentario.DeserializeComentario(document.RootElement);
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        internal HttpMessage CreateRegisterRequest(string id = null, int? plataforma = null, string token = null, int? distancia = null, float? latitud = null, float? longitud = null, float? minGrados = null, bool? enabled = null, string appVersion = null, string locale = null)
        {
            var message = _pipeline.CreateMessage();
            var request = message.Request;
            request.Method = RequestMethod.Post;
            var uri = new RequestUriBuilder();
            uri.Reset(endpoint);
            uri.AppendPath("/suscripciones/register", false);
            if (id != null)
            {
                uri.AppendQuery("id", id, true);
            }
            if (plataforma != null)
            {
                uri.AppendQuery("plataforma", plataforma.Value, true);
            }
            if (token != null)
            {
                uri.AppendQuery("token", token, true);
            }
            if (distancia != null)
            {
                uri.AppendQuery("distancia", distancia.Value, true);
            }
            if (latitud != null)
            {
                uri.AppendQuery("latitud", latitud.Value, true);
            }
            if (longitud != null)
            {
                uri.AppendQuery("longitud", longitud.Value, true);
            }
            if (minGrados != null)
            {
                uri.AppendQuery("minGrados", minGrados.Value, true);
            }
            if (enabled != null)
            {
                uri.AppendQuery("enabled", enabled.Value, true);
            }
            if (appVersion != null)
            {
                uri.AppendQuery("appVersion", appVersion, true);
            }
            if (locale != null)
            {
                uri.AppendQuery("locale", locale, true);
            }
            request.Uri = uri;
            request.Headers.Add("Accept", "application/json");
            return message;
        }

        /// <summary> Almacena datos necesarios para recibir notificaciones push en un dispositivo. </summary>
        /// <param name="id"> Identificador único del dispositivo o instalación. </param>
        /// <param name="plataforma"> Sistema operativo del dispositivo. </param>
        /// <param name="token"> Token de la plataforma de notificaciones. </param>
        /// <param name="distancia"> Distancia en Kilómetros para recibir alertas. </param>
        /// <param name="latitud"> Latitud del punto en grados decimales. </param>
        /// <param name="longitud"> Longitud del punto en grados decimales. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="enabled"> Indicando si se enviaran alertas. </param>
        /// <param name="appVersion"> Version de aplicación que envía los datos. </param>
        /// <param name="locale"> Idioma + Región que corresponden al dispositivo. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public async Task<Response<Suscripcion>> RegisterAsync(string id = null, int? plataforma = null, string token = null, int? distancia = null, float? latitud = null, float? longitud = null, float? minGrados = null, bool? enabled = null, string appVersion = null, string locale = null, CancellationToken cancellationToken = default)
        {
            using var message = CreateRegisterRequest(id, plataforma, token, distancia, latitud, longitud, minGrados, enabled, appVersion, locale);
            await _pipeline.SendAsync(message, cancellationToken).ConfigureAwait(false);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        Suscripcion value = default;
                        using var document = await JsonDocument.ParseAsync(message.Response.ContentStream, default, cancellationToken).ConfigureAwait(false);
                        value = Suscripcion.DeserializeSuscripcion(document.RootElement);
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        /// <summary> Almacena datos necesarios para recibir notificaciones push en un dispositivo. </summary>
        /// <param name="id"> Identificador único del dispositivo o instalación. </param>
        /// <param name="plataforma"> Sistema operativo del dispositivo. </param>
        /// <param name="token"> Token de la plataforma de notificaciones. </param>
        /// <param name="distancia"> Distancia en Kilómetros para recibir alertas. </param>
        /// <param name="latitud"> Latitud del punto en grados decimales. </param>
        /// <param name="longitud"> Longitud del punto en grados decimales. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="enabled"> Indicando si se enviaran alertas. </param>
        /// <param name="appVersion"> Version de aplicación que envía los datos. </param>
        /// <param name="locale"> Idioma + Región que corresponden al dispositivo. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public Response<Suscripcion> Register(string id = null, int? plataforma = null, string token = null, int? distancia = null, float? latitud = null, float? longitud = null, float? minGrados = null, bool? enabled = null, string appVersion = null, string locale = null, CancellationToken cancellationToken = default)
        {
            using var message = CreateRegisterRequest(id, plataforma, token, distancia, latitud, longitud, minGrados, enabled, appVersion, locale);
            _pipeline.Send(message, cancellationToken);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        Suscripcion value = default;
                        using var document = JsonDocument.Parse(message.Response.ContentStream);
                        value = Suscripcion.DeserializeSuscripcion(document.RootElement);
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        internal HttpMessage CreateUltimosRequest(string agency, float? minGrados = null, int? skip = null, bool? comentarios = null)
        {
            var message = _pipeline.CreateMessage();
            var request = message.Request;
            request.Method = RequestMethod.Get;
            var uri = new RequestUriBuilder();
            uri.Reset(endpoint);
            uri.AppendPath("/temblores/ultimos/", false);
            uri.AppendPath(agency, true);
            if (minGrados != null)
            {
                uri.AppendQuery("minGrados", minGrados.Value, true);
            }
            if (skip != null)
            {
                uri.AppendQuery("skip", skip.Value, true);
            }
            if (comentarios != null)
            {
                uri.AppendQuery("comentarios", comentarios.Value, true);
            }
            request.Uri = uri;
            request.Headers.Add("Accept", "application/json");
            return message;
        }

        /// <summary> Últimos temblores de una agencia, del más nuevo al más antiguo. </summary>
        /// <param name="agency"> Agencia: USGS, SCL (Chile) o MSSN (México). </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="skip"> Cantidad de temblores que se omiten al inicio. </param>
        /// <param name="comentarios"> Indica si se incluyen los comentarios de cada temblor. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        /// <exception cref="ArgumentNullException"> <paramref name="agency"/> is null. </exception>
        public async Task<Response<IReadOnlyList<Temblor>>> UltimosAsync(string agency, float? minGrados = null, int? skip = null, bool? comentarios = null, CancellationToken cancellationToken = default)
        {
            if (agency == null)
            {
                throw new ArgumentNullException(nameof(agency));
            }

            using var message = CreateUltimosRequest(agency, minGrados, skip, comentarios);
            await _pipeline.SendAsync(message, cancellationToken).ConfigureAwait(false);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        IReadOnlyList<Temblor> value = default;
                        using var document = await JsonDocument.ParseAsync(message.Response.ContentStream, default, cancellationToken).ConfigureAwait(false);
                        List<Temblor> array = new List<Temblor>();
                        foreach (var item in document.RootElement.EnumerateArray())
                        {
                            array.Add(Temblor.DeserializeTemblor(item));
                        }
                        value = array;
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        /// <summary> Últimos temblores de una agencia, del más nuevo al más antiguo. </summary>
        /// <param name="agency"> Agencia: USGS, SCL (Chile) o MSSN (México). </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="skip"> Cantidad de temblores que se omiten al inicio. </param>
        /// <param name="comentarios"> Indica si se incluyen los comentarios de cada temblor. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        /// <exception cref="ArgumentNullException"> <paramref name="agency"/> is null. </exception>
        public Response<IReadOnlyList<Temblor>> Ultimos(string agency, float? minGrados = null, int? skip = null, bool? comentarios = null, CancellationToken cancellationToken = default)
        {
            if (agency == null)
            {
                throw new ArgumentNullException(nameof(agency));
            }

            using var message = CreateUltimosRequest(agency, minGrados, skip, comentarios);
            _pipeline.Send(message, cancellationToken);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        IReadOnlyList<Temblor> value = default;
                        using var document = JsonDocument.Parse(message.Response.ContentStream);
                        List<Temblor> array = new List<Temblor>();
                        foreach (var item in document.RootElement.EnumerateArray())
                        {
                            array.Add(Temblor.DeserializeTemblor(item));
                        }
                        value = array;
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        internal HttpMessage CreateUltimosAntesDeRequest(string agency, DateTimeOffset before, float? minGrados = null, bool? comentarios = null)
        {
            var message = _pipeline.CreateMessage();
            var request = message.Request;
            request.Method = RequestMethod.Get;
            var uri = new RequestUriBuilder();
            uri.Reset(endpoint);
            uri.AppendPath("/temblores/ultimosAntesDe/", false);
            uri.AppendPath(agency, true);
            uri.AppendPath("/", false);
            uri.AppendPath(before, "O", true);
            if (minGrados != null)
            {
                uri.AppendQuery("minGrados", minGrados.Value, true);
            }
            if (comentarios != null)
            {
                uri.AppendQuery("comentarios", comentarios.Value, true);
            }
            request.Uri = uri;
            request.Headers.Add("Accept", "application/json");
            return message;
        }

        /// <summary> Últimos temblores de una agencia anteriores a una fecha. </summary>
        /// <param name="agency"> Agencia: USGS, SCL (Chile) o MSSN (México). </param>
        /// <param name="before"> Fecha límite: se retornan temblores anteriores a ella. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="comentarios"> Indica si se incluyen los comentarios de cada temblor. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        /// <exception cref="ArgumentNullException"> <paramref name="agency"/> is null. </exception>
        public async Task<Response<IReadOnlyList<Temblor>>> UltimosAntesDeAsync(string agency, DateTimeOffset before, float? minGrados = null, bool? comentarios = null, CancellationToken cancellationToken = default)
        {
            if (agency == null)
            {
                throw new ArgumentNullException(nameof(agency));
            }

            using var message = CreateUltimosAntesDeRequest(agency, before, minGrados, comentarios);
            await _pipeline.SendAsync(message, cancellationToken).ConfigureAwait(false);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        IReadOnlyList<Temblor> value = default;
                        using var document = await JsonDocument.ParseAsync(message.Response.ContentStream, default, cancellationToken).ConfigureAwait(false);
                        List<Temblor> array = new List<Temblor>();
                        foreach (var item in document.RootElement.EnumerateArray())
                        {
                            array.Add(Temblor.DeserializeTemblor(item));
                        }
                        value = array;
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        /// <summary> Últimos temblores de una agencia anteriores a una fecha. </summary>
        /// <param name="agency"> Agencia: USGS, SCL (Chile) o MSSN (México). </param>
        /// <param name="before"> Fecha límite: se retornan temblores anteriores a ella. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="comentarios"> Indica si se incluyen los comentarios de cada temblor. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        /// <exception cref="ArgumentNullException"> <paramref name="agency"/> is null. </exception>
        public Response<IReadOnlyList<Temblor>> UltimosAntesDe(string agency, DateTimeOffset before, float? minGrados = null, bool? comentarios = null, CancellationToken cancellationToken = default)
        {
            if (agency == null)
            {
                throw new ArgumentNullException(nameof(agency));
            }

            using var message = CreateUltimosAntesDeRequest(agency, before, minGrados, comentarios);
            _pipeline.Send(message, cancellationToken);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        IReadOnlyList<Temblor> value = default;
                        using var document = JsonDocument.Parse(message.Response.ContentStream);
                        List<Temblor> array = new List<Temblor>();
                        foreach (var item in document.RootElement.EnumerateArray())
                        {
                            array.Add(Temblor.DeserializeTemblor(item));
                        }
                        value = array;
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        internal HttpMessage CreateCercanosRequest(int? distancia = null, double? lat = null, double? lng = null, float? minGrados = null, int? skip = null, bool? comentarios = null)
        {
            var message = _pipeline.CreateMessage();
            var request = message.Request;
            request.Method = RequestMethod.Get;
            var uri = new RequestUriBuilder();
            uri.Reset(endpoint);
            uri.AppendPath("/temblores/cercanos", false);
            if (distancia != null)
            {
                uri.AppendQuery("distancia", distancia.Value, true);
            }
            if (lat != null)
            {
                uri.AppendQuery("lat", lat.Value, true);
            }
            if (lng != null)
            {
                uri.AppendQuery("lng", lng.Value, true);
            }
            if (minGrados != null)
            {
                uri.AppendQuery("minGrados", minGrados.Value, true);
            }
            if (skip != null)
            {
                uri.AppendQuery("skip", skip.Value, true);
            }
            if (comentarios != null)
            {
                uri.AppendQuery("comentarios", comentarios.Value, true);
            }
            request.Uri = uri;
            request.Headers.Add("Accept", "application/json");
            return message;
        }

        /// <summary> Temblores cercanos a un punto. </summary>
        /// <param name="distancia"> Distancia máxima en Kilómetros. </param>
        /// <param name="lat"> Latitud del punto en grados decimales. </param>
        /// <param name="lng"> Longitud del punto en grados decimales. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="skip"> Cantidad de temblores que se omiten al inicio. </param>
        /// <param name="comentarios"> Indica si se incluyen los comentarios de cada temblor. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public async Task<Response<IReadOnlyList<Temblor>>> CercanosAsync(int? distancia = null, double? lat = null, double? lng = null, float? minGrados = null, int? skip = null, bool? comentarios = null, CancellationToken cancellationToken = default)
        {
            using var message = CreateCercanosRequest(distancia, lat, lng, minGrados, skip, comentarios);
            await _pipeline.SendAsync(message, cancellationToken).ConfigureAwait(false);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        IReadOnlyList<Temblor> value = default;
                        using var document = await JsonDocument.ParseAsync(message.Response.ContentStream, default, cancellationToken).ConfigureAwait(false);
                        List<Temblor> array = new List<Temblor>();
                        foreach (var item in document.RootElement.EnumerateArray())
                        {
                            array.Add(Temblor.DeserializeTemblor(item));
                        }
                        value = array;
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        /// <summary> Temblores cercanos a un punto. </summary>
        /// <param name="distancia"> Distancia máxima en Kilómetros. </param>
        /// <param name="lat"> Latitud del punto en grados decimales. </param>
        /// <param name="lng"> Longitud del punto en grados decimales. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="skip"> Cantidad de temblores que se omiten al inicio. </param>
        /// <param name="comentarios"> Indica si se incluyen los comentarios de cada temblor. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public Response<IReadOnlyList<Temblor>> Cercanos(int? distancia = null, double? lat = null, double? lng = null, float? minGrados = null, int? skip = null, bool? comentarios = null, CancellationToken cancellationToken = default)
        {
            using var message = CreateCercanosRequest(distancia, lat, lng, minGrados, skip, comentarios);
            _pipeline.Send(message, cancellationToken);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        IReadOnlyList<Temblor> value = default;
                        using var document = JsonDocument.Parse(message.Response.ContentStream);
                        List<Temblor> array = new List<Temblor>();
                        foreach (var item in document.RootElement.EnumerateArray())
                        {
                            array.Add(Temblor.DeserializeTemblor(item));
                        }
                        value = array;
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        internal HttpMessage CreateCercanosAntesDeRequest(int? distancia = null, double? lat = null, double? lng = null, DateTimeOffset? before = null, float? minGrados = null, bool? comentarios = null)
        {
            var message = _pipeline.CreateMessage();
            var request = message.Request;
            request.Method = RequestMethod.Get;
            var uri = new RequestUriBuilder();
            uri.Reset(endpoint);
            uri.AppendPath("/temblores/cercanosAntesDe", false);
            if (distancia != null)
            {
                uri.AppendQuery("distancia", distancia.Value, true);
            }
            if (lat != null)
            {
                uri.AppendQuery("lat", lat.Value, true);
            }
            if (lng != null)
            {
                uri.AppendQuery("lng", lng.Value, true);
            }
            if (before != null)
            {
                uri.AppendQuery("before", before.Value, "O", true);
            }
            if (minGrados != null)
            {
                uri.AppendQuery("minGrados", minGrados.Value, true);
            }
            if (comentarios != null)
            {
                uri.AppendQuery("comentarios", comentarios.Value, true);
            }
            request.Uri = uri;
            request.Headers.Add("Accept", "application/json");
            return message;
        }

        /// <summary> Temblores cercanos a un punto anteriores a una fecha. </summary>
        /// <param name="distancia"> Distancia máxima en Kilómetros. </param>
        /// <param name="lat"> Latitud del punto en grados decimales. </param>
        /// <param name="lng"> Longitud del punto en grados decimales. </param>
        /// <param name="before"> Fecha límite: se retornan temblores anteriores a ella. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="comentarios"> Indica si se incluyen los comentarios de cada temblor. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public async Task<Response<IReadOnlyList<Temblor>>> CercanosAntesDeAsync(int? distancia = null, double? lat = null, double? lng = null, DateTimeOffset? before = null, float? minGrados = null, bool? comentarios = null, CancellationToken cancellationToken = default)
        {
            using var message = CreateCercanosAntesDeRequest(distancia, lat, lng, before, minGrados, comentarios);
            await _pipeline.SendAsync(message, cancellationToken).ConfigureAwait(false);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        IReadOnlyList<Temblor> value = default;
                        using var document = await JsonDocument.ParseAsync(message.Response.ContentStream, default, cancellationToken).ConfigureAwait(false);
                        List<Temblor> array = new List<Temblor>();
                        foreach (var item in document.RootElement.EnumerateArray())
                        {
                            array.Add(Temblor.DeserializeTemblor(item));
                        }
                        value = array;
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        /// <summary> Temblores cercanos a un punto anteriores a una fecha. </summary>
        /// <param name="distancia"> Distancia máxima en Kilómetros. </param>
        /// <param name="lat"> Latitud del punto en grados decimales. </param>
        /// <param name="lng"> Longitud del punto en grados decimales. </param>
        /// <param name="before"> Fecha límite: se retornan temblores anteriores a ella. </param>
        /// <param name="minGrados"> Grado mínimo de la escala de Richter. </param>
        /// <param name="comentarios"> Indica si se incluyen los comentarios de cada temblor. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        public Response<IReadOnlyList<Temblor>> CercanosAntesDe(int? distancia = null, double? lat = null, double? lng = null, DateTimeOffset? before = null, float? minGrados = null, bool? comentarios = null, CancellationToken cancellationToken = default)
        {
            using var message = CreateCercanosAntesDeRequest(distancia, lat, lng, before, minGrados, comentarios);
            _pipeline.Send(message, cancellationToken);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        IReadOnlyList<Temblor> value = default;
                        using var document = JsonDocument.Parse(message.Response.ContentStream);
                        List<Temblor> array = new List<Temblor>();
                        foreach (var item in document.RootElement.EnumerateArray())
                        {
                            array.Add(Temblor.DeserializeTemblor(item));
                        }
                        value = array;
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        internal HttpMessage CreateDetalleRequest(string id, bool? fromCache = null)
        {
            var message = _pipeline.CreateMessage();
            var request = message.Request;
            request.Method = RequestMethod.Get;
            var uri = new RequestUriBuilder();
            uri.Reset(endpoint);
            uri.AppendPath("/temblores/detalle/", false);
            uri.AppendPath(id, true);
            if (fromCache != null)
            {
                uri.AppendQuery("fromCache", fromCache.Value, true);
            }
            request.Uri = uri;
            request.Headers.Add("Accept", "application/json");
            return message;
        }

        /// <summary> Detalle de un temblor con sus comentarios. </summary>
        /// <param name="id"> id interno del temblor. </param>
        /// <param name="fromCache"> Indica si se puede responder desde caché. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        /// <exception cref="ArgumentNullException"> <paramref name="id"/> is null. </exception>
        public async Task<Response<Temblor>> DetalleAsync(string id, bool? fromCache = null, CancellationToken cancellationToken = default)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            using var message = CreateDetalleRequest(id, fromCache);
            await _pipeline.SendAsync(message, cancellationToken).ConfigureAwait(false);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        Temblor value = default;
                        using var document = await JsonDocument.ParseAsync(message.Response.ContentStream, default, cancellationToken).ConfigureAwait(false);
                        value = Temblor.DeserializeTemblor(document.RootElement);
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }

        /// <summary> Detalle de un temblor con sus comentarios. </summary>
        /// <param name="id"> id interno del temblor. </param>
        /// <param name="fromCache"> Indica si se puede responder desde caché. </param>
        /// <param name="cancellationToken"> The cancellation token to use. </param>
        /// <exception cref="ArgumentNullException"> <paramref name="id"/> is null. </exception>
        public Response<Temblor> Detalle(string id, bool? fromCache = null, CancellationToken cancellationToken = default)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            using var message = CreateDetalleRequest(id, fromCache);
            _pipeline.Send(message, cancellationToken);
            switch (message.Response.Status)
            {
                case 200:
                    {
                        Temblor value = default;
                        using var document = JsonDocument.Parse(message.Response.ContentStream);
                        value = Temblor.DeserializeTemblor(document.RootElement);
                        return Response.FromValue(value, message.Response);
                    }
                default:
                    throw new RequestFailedException(message.Response);
            }
        }
    }
}
