/*
 * Splits an observable sequence into fixed-size chunks, hands each chunk to a caller callback and
 * reports that chunk's item count as progress on a CommandCompletion. One overload does the work;
 * the others adapt an async callback by blocking on it, or supply CancellationToken.None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Payment.Api.Commands;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  internal static class CommandStreamExtensions
  {
    public static async Task ChunkifyAndDispatchProgression<T>(this IObservable<T> elements, CommandCompletion completion,
                                                               Action<IEnumerable<T>> onChunk, CancellationToken token, int range = 0)
    {
      // A range of zero or less falls back to completion.DefaultProcessingItemsRange; with range
      // 100 over 250 items, Buffer emits chunks of 100, 100 and then the remaining 50 when the
      // source completes.
      await elements.Buffer(range > 0 ? range : completion.DefaultProcessingItemsRange)
        .ForEachAsync(chunk =>
        {
          onChunk(chunk);
          // Progress is dispatched only after onChunk returns, so an exception from the callback
          // skips the count for that chunk and faults the returned task.
          completion.DispatchProgression(chunk.Count());
        }, token).ConfigureAwait(false);
    }

    public static async Task ChunkifyAndDispatchProgression<T>(this IObservable<T> elements, CommandCompletion completion,
                                                               Func<IEnumerable<T>, Task> onChunk, CancellationToken token, int range = 0)
    {
      // Waiting on the task keeps chunks strictly one at a time, and a faulted task surfaces as an
      // AggregateException.
      await ChunkifyAndDispatchProgression(elements, completion, chunk => onChunk(chunk).Wait(), token,
                                           range).ConfigureAwait(false);
    }

    public static async Task ChunkifyAndDispatchProgression<T>(this IObservable<T> elements, CommandCompletion completion,
                                                               Action<IEnumerable<T>> onChunk, int range = 0)
    {
      await ChunkifyAndDispatchProgression(elements, completion, onChunk, CancellationToken.None, range).ConfigureAwait(false);
    }

    public static async Task ChunkifyAndDispatchProgression<T>(this IObservable<T> elements, CommandCompletion completion,
                                                               Func<IEnumerable<T>, Task> onChunk, int range = 0)
    {
      await ChunkifyAndDispatchProgression(elements, completion, onChunk, CancellationToken.None, range).ConfigureAwait(false);
    }
  }
}
