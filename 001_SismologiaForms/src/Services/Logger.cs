using Sismologia.Forms.Interfaces;

namespace Sismologia.Forms.Services
{
	public class Logger : ILogger
	{
		public void Error(string msg, params object[] opts)
		{
		}

		public void Trace(string msg, params object[] opts)
		{
		}
	}
}
