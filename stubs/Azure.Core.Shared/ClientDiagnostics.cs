// Stand-in for Azure.Core's ClientDiagnostics/DiagnosticScope generated-client helpers, which Azure
// SDK ships as shared source (not in the Azure.Core package, not served here). Compiled into
// Sismologia.Forms. A scope is an Activity of the ActivitySource "Sismologia.Forms.APIClient"
// (none is created when nothing listens or tracing is off in the ClientOptions).
using System;
using System.Diagnostics;

namespace Azure.Core.Pipeline
{
    internal class ClientDiagnostics
    {
        private static readonly ActivitySource Source = new ActivitySource("Sismologia.Forms.APIClient");
        private readonly bool _enabled;

        public ClientDiagnostics(ClientOptions options)
        {
            _enabled = options?.Diagnostics.IsDistributedTracingEnabled ?? true;
        }

        public DiagnosticScope CreateScope(string name) => new DiagnosticScope(_enabled ? Source : null, name);
    }

    internal sealed class DiagnosticScope : IDisposable
    {
        private readonly ActivitySource _source;
        private readonly string _name;
        private Activity _activity;

        public DiagnosticScope(ActivitySource source, string name)
        {
            _source = source;
            _name = name;
        }

        public void Start() => _activity = _source?.StartActivity(_name, ActivityKind.Client);

        public void Failed(Exception exception)
        {
            _activity?.SetTag("error.type", exception?.GetType().FullName);
            _activity?.SetStatus(ActivityStatusCode.Error, exception?.Message);
        }

        public void Dispose() => _activity?.Dispose();
    }
}
