/*
 * Implements ILogger by discarding everything. Every log overload has an empty body, and IsEnabled
 * is false for every level, so this logger can be passed wherever one is required without writing
 * anything.
 */
using QuareFen.Core.Contracts.Interfaces;
using System;

namespace QuareFen.Logging
{
	public class NullLogger : ILogger
	{
		/// <summary>
		/// Callers that check IsEnabled before building a message skip that work for every level.
		/// </summary>
		public bool IsEnabled(LogLevel logLevel)
		{
			return false;
		}

		public void LogDebug(object message)
		{
		}

		public void LogDebug(object message, Exception exception)
		{
		}

		public void LogDebug(string message)
		{
		}

		public void LogDebug(Exception exception)
		{
		}

		public void LogDebug(string message, Exception exception)
		{
		}

		public void LogError(object message)
		{
		}

		public void LogError(object message, Exception exception)
		{
		}

		public void LogError(string message)
		{
		}

		public void LogError(Exception exception)
		{
		}

		public void LogError(string message, Exception exception)
		{
		}

		public void LogInfo(object message, Exception exception)
		{
		}

		public void LogInfo(object message)
		{
		}

		public void LogInfo(string message)
		{
		}

		public void LogInfo(Exception exception)
		{
		}

		public void LogInfo(string message, Exception exception)
		{
		}

		public void LogWarn(object message)
		{
		}

		public void LogWarn(object message, Exception exception)
		{
		}

		public void LogWarn(string message)
		{
		}

		public void LogWarn(Exception exception)
		{
		}

		public void LogWarn(string message, Exception exception)
		{
		}
	}
}
