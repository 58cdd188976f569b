/*
 * Lets callers start a task without awaiting it while still logging its failure. After nested
 * AggregateExceptions are unwrapped, teardown faults (disposal, cancellation, a lost JS
 * connection) are logged at debug level and any other fault at error level.
 */
using Microsoft.Extensions.Logging;

namespace Cyvidex.App.Shared;

public static class RenderTaskObservationExtensions
{
    /// <summary>
    /// The observer task is discarded, so the caller never waits on it.
    /// </summary>
    public static void ObserveRenderTask(this Task task, ILogger? logger, string origin)
        => _ = ObserveRenderTaskAsync(task, logger, origin);

    internal static async Task ObserveRenderTaskAsync(this Task task, ILogger? logger, string origin)
    {
        try
        {
            await task.ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            var cause = Unwrap(ex);
            if (IsBenignTeardown(cause))
            {
                logger?.LogDebug(cause, "{Origin}: render task observed a teardown fault ({ExceptionType})",
                    origin, cause.GetType().Name);
                return;
            }
            logger?.LogError(cause, "{Origin}: render task faulted", origin);
        }
    }

    private static Exception Unwrap(Exception ex)
    {
        // Follows only the first inner exception at each level, so
        // Aggregate(Aggregate(TimeoutException)) yields the TimeoutException.
        while (ex is AggregateException ae && ae.InnerException is not null)
            ex = ae.InnerException;
        return ex;
    }

    private static bool IsBenignTeardown(Exception ex) =>
        ex is ObjectDisposedException or OperationCanceledException or Microsoft.JSInterop.JSDisconnectedException;
}
