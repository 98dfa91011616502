using System;
using System.Diagnostics;
using Sismologia.Forms.Interfaces;

namespace Sismologia.Forms.Services
{
	/// <summary>
	/// Errors go to the standard error stream, traces to the debug output.
	/// </summary>
	public class Logger : ILogger
	{
		public void Error(string msg, params object[] opts)
		{
			Console.Error.WriteLine("[Error] " + Formatear(msg, opts));
		}

		public void Trace(string msg, params object[] opts)
		{
			Debug.WriteLine(Formatear(msg, opts));
		}

		private static string Formatear(string msg, object[] opts)
		{
			return opts == null || opts.Length == 0 ? msg : string.Format(msg, opts);
		}
	}
}
