using System;
using System.Threading;

namespace UnityThreading
{
	public static class WaitOneExtension
	{
		/// <summary>
		/// WaitOne with timeout in milliseconds
		/// </summary>
		/// <param name="that"></param>
		/// <param name="ms">The number of milliseconds to wait, or System.Threading.Timeout.Infinite (-1) to wait indefinitely.</param>
		/// <returns>true if the current instance receives a signal; otherwise, false.</returns>
		public static bool InterWaitOne(this ManualResetEvent that, int ms)
		{
			// The false argument keeps the caller in its synchronization context during the wait;
			// -1 waits indefinitely.
			return that.WaitOne(ms, false);
		}

		/// <summary>
		/// WaitOne with timespan
		/// </summary>
		/// <param name="that"></param>
		/// <param name="duration">The time to wait.</param>
		/// <returns>true if the current instance receives a signal; otherwise, false.</returns>
		public static bool InterWaitOne(this ManualResetEvent that, TimeSpan duration)
		{
			// Same as the millisecond overload; false means the synchronization context is not
			// exited while waiting.
			return that.WaitOne(duration, false);
		}
	}
}
