using System;
using Brirario.Json;

namespace Brirario.Logging
{
	/// <summary>
	/// Where an appender writes its messages. Configure gets the appender's own config object.
	/// </summary>
	public abstract class LogOutput : IDisposable
	{
		public virtual bool Configure( JObject data )
		{
			return true;
		}

		public abstract void OutputMessage( LogData data );

		public virtual void Dispose()
		{
		}
	}
}
