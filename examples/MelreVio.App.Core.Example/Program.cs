// MelreVio.App.Core as a caller uses it: report an error, retry a failing call, queue work,
// collect action states and parse a query string.
using System;
using System.Threading;
using MelreVio.App.Core.ErrorHandling;
using MelreVio.App.Core.Helpers;
using MelreVio.App.Core.StateCollection;
using MelreVio.App.Core.Tasks;

// Reports go to MELREVIO_ERRORHANDLER_URL; unset, this example uses the API stand-in on this machine.
if (Environment.GetEnvironmentVariable("MELREVIO_ERRORHANDLER_URL") == null)
	Environment.SetEnvironmentVariable("MELREVIO_ERRORHANDLER_URL", "http://127.0.0.1:5080/");

// 1. Report an error with a note; the service answers with its registration.
try
{
	throw new InvalidOperationException("The booking could not be saved.", new TimeoutException("The server did not answer."));
}
catch (Exception e)
{
	var report = e.ToErrorModel(visibleToUser: true, clientID: 1, applicationName: "MelreVio.App.Core.Example");
	report.AddInfo("Booking", "Lane 3 at 18:00");
	var posted = await report.Post();
	Console.WriteLine(posted.Content != null
		? $"Error report: occurrence {posted.Content.OccurenceID}, key {posted.Content.ErrorKey}, fixed {posted.Content.IsFixed}"
		: $"Error report not delivered to {Environment.GetEnvironmentVariable("MELREVIO_ERRORHANDLER_URL")}: {(object)posted.WebExceptionStatus ?? posted.Response?.StatusCode}");
}

// 2. Retry a call that times out twice before it succeeds.
int attempts = 0;
ErrorHandling.Retry(() =>
{
	if (++attempts < 3)
		throw new TimeoutException($"Attempt {attempts} timed out.");
	Console.WriteLine($"Retry: succeeded on attempt {attempts}");
}, TimeSpan.Zero, retryCount: 3, errorHandler: ex => Console.WriteLine($"Retry: gave up: {ex.Message}"), retryCondition: ex => ex is TimeoutException);

// 3. Queue work: the actions run one at a time, in order, off the calling thread.
var queue = new TaskQueue();
var done = new CountdownEvent(3);
foreach (var step in new[] { "load setup", "load session", "show menu" })
	queue.StartNew(() => { Console.WriteLine($"TaskQueue: {step}"); done.Signal(); }, "example");
done.Wait();

// 4. Collect what happened while saving, then read it back by kind.
var states = new ActionStateCollection();
states.AddWarning("Birthday", "No birthday given.");
states.AddError("Phone", "The phone number is too short.");
states.AddNotification("Name", "The name is saved.");
var outcome = new ActionStateResult<bool> { Result = !states.HasError, State = states };
Console.WriteLine($"Action states: saved {outcome.Result}, {states.Errors.Count} error, {states.Warnings.Count} warning");
foreach (var state in outcome.State.OrderedStates)
	Console.WriteLine($"  {state.Type}: {state.Title}: {state.Message}");

// 5. Parse a query string, change it and build it again.
var query = HttpUtility.ParseQueryString("?paymentId=42&status=paid");
query["status"] = "checked";
query.Add("lang", "en");
Console.WriteLine($"Query: paymentId {query["paymentId"]}, rebuilt {query}");
