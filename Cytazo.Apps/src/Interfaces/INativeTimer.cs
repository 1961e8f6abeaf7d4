/*
 * A timer counted in seconds that raises TimerElapsed and can be stopped or reset.
 */
using System;

namespace Cytazo.Apps.Interfaces
{
	public interface INativeTimer
	{
		event EventHandler<EventArgs> TimerElapsed;

		void StartTimer(int timeInSeconds);

		void StopTimer();

		void ResetTimer();
	}
}
