using System;
using System.Threading.Tasks;

namespace MelreVio.App.Core.ErrorHandling
{
	public static class ErrorHandling
	{
		/// <summary>
		/// Runs the action and retries it up to retryCount more times while retryCondition accepts
		/// the exception, so retryCount 2 means at most 3 attempts.
		/// </summary>
		public static void Retry(Action action, TimeSpan retryDelay, int retryCount, Action<Exception> errorHandler, Func<Exception, bool> retryCondition)
		{
			// A null condition retries on every exception.
			if (retryCondition == null) {
				retryCondition = x => true;
			}

		    try
		    {
                action();
            }
            catch (Exception ex)
		    {
		        if (retryCount > 0 && retryCondition(ex))
		        {
		            // With a positive delay the retry runs in a continuation, so this call returns
		            // before the next attempt and later failures reach errorHandler on another
		            // thread, not the caller. Without an errorHandler the caller waits for the
		            // retries, so the last failure is thrown to it.
		            if (retryDelay.Ticks > 0)
		            {
                        //Delay the next function call without blocking, unless the caller waits (no errorHandler)
                        var retry = Task.Delay((int) retryDelay.TotalMilliseconds).ContinueWith(task =>
		                {
		                    Retry(action, retryDelay, retryCount - 1, errorHandler, retryCondition);
                            return false;
                        });
                        if (errorHandler == null)
                            retry.GetAwaiter().GetResult();
                    }
                    else                    // Retry again -> recursion until ctr reaches 0.
		            {
		                Retry(action, retryDelay, retryCount - 1, errorHandler, retryCondition);
		            }
		        }
		        else if (errorHandler != null) // Done with retries, if Error method is Defined, call it.
		        {
		            errorHandler(ex);
		        }
		        else
		        {
		            // Without an errorHandler the last exception is wrapped and rethrown to
		            // whoever ran this attempt.
		            throw new AggregateException(string.Format("Retry action failed with a retry delay of {0}", retryDelay), ex);
		        }
            }
        }
    }
}
