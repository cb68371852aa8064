/*
 * Test runner whose behaviour is chosen by comma-separated keywords in the payload: "event" sends
 * a full completion event, "error" throws, and "streamerror" awaits an observable that fails after
 * ten values. With a null payload it only waits a random delay.
 */
using Quanotra.Payment.Api.Implementation.Responses;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    class DummyCommandRunner : CommandRunner<DummyCommand>
    {
        public override async Task Run()
        {
            // Next(1, 10) returns 1 to 9, so the delay is 100 to 900 milliseconds.
            await Task.Delay(new Random().Next(1, 10) * 100);

            if (Command.Payload != null)
            {
                // Tokens are matched exactly, so in "event, error" only "event" matches because of
                // the space before "error".
                var keywords = Command.Payload.Split(',');
                if (keywords.Contains("event"))
                {
                    DispatchEvent(Command.Identification, new CompletionPercentageEvent(1.0), Command.UserConfig);
                }
                // The checks run in order, so "event,error" dispatches the event before throwing,
                // and "error,streamerror" throws before the stream is touched.
                if (keywords.Contains("error"))
                {
                    throw new Exception("Dummy exception");
                }
                if (keywords.Contains("streamerror"))
                {
                    // The task from ForEachAsync faults when the stream calls OnError, so this
                    // await rethrows the exception raised in BrokenStream.
                    await BrokenStream().ForEachAsync(i =>
                    {
                        // Doesn't do anything
                    });
                }
            }
        }

        private IObservable<int> BrokenStream()
        {
            return Observable.Create<int>
            (
                observer =>
                {
                    for (int i = 0; i < 10; ++i)
                    {
                        observer.OnNext(i);
                    }
                    observer.OnError(new Exception("Dummy exception"));
                    return System.Reactive.Disposables.Disposable.Empty; // No disposal methods.
                }
            );
        }
    }
}
