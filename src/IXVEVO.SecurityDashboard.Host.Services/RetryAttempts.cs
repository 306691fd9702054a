/*
 * Produces a growing delay between retries: each Wait call doubles an internal scale, derives the
 * wait from it, caps it at the maximum, and then sleeps for that long.
 */
using System;
using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    /// <summary>
    /// Counter meant for the purpose of increasing wait time between attempts
    /// </summary>
    internal sealed class RetryAttempts
    {
        private const uint ScaleStopsAtAttempt = 16;

        private readonly TimeSpan _delay;
        private readonly TimeSpan _maxDelay;
        private uint _attempt = 0;
        private uint _scale = 1;

        public RetryAttempts(TimeSpan delay, TimeSpan maxDelay) => (_delay, _maxDelay) = (delay, maxDelay);

        public TimeSpan CurrentWait { get; private set; }

        public async Task Wait()
        {
            _attempt++;

            // The scale only doubles on attempts 1 to 15, so it stops at 32768 and the uint cannot
            // overflow.
            if (_attempt < ScaleStopsAtAttempt) _scale <<= 1;

            // With a delay of 100 ms, the waits are 50, 150 and 350 ms, since the formula is
            // delay*(scale-1)/2.
            CurrentWait = TimeSpan.FromMilliseconds(
                Math.Min(_delay.TotalMilliseconds * (_scale - 1) / 2, _maxDelay.TotalMilliseconds));

            await Task.Delay(CurrentWait).ConfigureAwait(false);
        }
    }
}
