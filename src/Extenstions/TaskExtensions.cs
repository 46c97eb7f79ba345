/*
 * Attaches a continuation that runs only if the task faults and passes its AggregateException to
 * the optional callback.
 */
using System;

namespace LantaVia.Extenstions;

public static class TaskExtensions
{
	public static void FireAndForgetSafeAsync(this Task task, Action<Exception> onException = null)
	{
        task.ContinueWith(t =>
        {
            if (t.Exception != null)
                onException?.Invoke(t.Exception);
        }, TaskContinuationOptions.OnlyOnFaulted);
    }
}
