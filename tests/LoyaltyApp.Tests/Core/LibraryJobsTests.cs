/*
 * Calls MelreVio.App.Core the way a caller would: the forms-authentication exchange against
 * TestServer, error reports and their posting, the Retry helper, TaskQueue, ActionStateCollection,
 * the collection and string extensions, the query-string parser and CustomDebug. Each test builds
 * its own objects. The process-wide ones, the MELREVIO_ERRORHANDLER_URL variable and CustomDebug's
 * debugger, are set and then restored or stopped within the same test.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using MelreVio.App.Core.CustomDebugging;
using MelreVio.App.Core.ErrorHandling;
using MelreVio.App.Core.Exchange;
using MelreVio.App.Core.Extensions;
using MelreVio.App.Core.Helpers;
using MelreVio.App.Core.StateCollection;
using MelreVio.App.Core.Tasks;
using Newtonsoft.Json;
using Xunit;
using Item = LoyaltyApp.Tests.Core.ExchangeServiceTests.Item;

namespace LoyaltyApp.Tests.Core
{
	/// <summary>
	/// MelreVio.App.Core's jobs as a caller uses them (issue 13; jobs.md 48-55) and the rules beneath them.
	/// </summary>
	public class LibraryJobsTests
	{
		class FormsExchange : FormsAuthenticationExchangeService
		{
			public FormsExchange(Uri baseAddress) : base(new ErrorHandlerLocaleProvider())
			{
				BaseAddress = baseAddress;
			}
			/// <summary>
			/// The base service stores the login cookie and flag through these overrides, so plain
			/// auto-properties are enough to observe them.
			/// </summary>
			public override Cookie FormsAuthentication { get; set; }
			public override bool RememberMe { get; set; }
		}

		class Recorder : ICustomDebugger
		{
			/// <summary>
			/// PublishLog lines are queued as "action: description", so the test can match
			/// "Page.Load: done".
			/// </summary>
			public readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();
			public void WriteLine(string description, string className = null, string methodName = null, long? milisecondsElapsed = null) => Lines.Enqueue(description);
			public void PublishLog(string eventIdentifier, string action, string description, long milisecondsElapsed) => Lines.Enqueue($"{action}: {description}");
		}

		[Fact]
		public async Task FormsAuthenticationCookieIsKeptSentAndDroppedBySignOut()
		{
			using var server = new TestServer((response, n) =>
			{
				// Only the first response sets the ticket, so the second request's cookie has to
				// come from the service's own state.
				if (n == 1)
					response.AppendCookie(new Cookie(".ASPXAUTH", "ticket"));
				return "{}";
			});
			var service = new FormsExchange(server.Address) { RememberMe = true };

			await service.Post<Item>("login", new Item(), null);
			await service.Get<Item>("me");
			service.SignOut();
			await service.Get<Item>("me");

			// The login sends no cookie, the next call sends the ticket, and after SignOut no
			// cookie is sent again.
			Assert.Equal(new[] { null, ".ASPXAUTH=ticket", null }, server.Requests.Select(x => x.Request.Headers["Cookie"]));
			Assert.Equal((null, false), (service.FormsAuthentication, service.RememberMe));
		}

		[Theory]
		[InlineData("Get")]
		[InlineData("Post")]
		[InlineData("PostAsParams")]
		public async Task FormsAuthenticationPassesTheCultureAndRetriesOn(string method)
		{
			// The first request fails with 500 and the second succeeds. The last two positional
			// arguments pass da-DK and a retry count of 1, so exactly two requests arrive, both
			// carrying that locale.
			using var server = new TestServer((response, n) => { response.StatusCode = n == 1 ? 500 : 200; return "{}"; });
			var service = new FormsExchange(server.Address);
			var culture = new CultureInfo("da-DK");
			var result = await (method == "Get" ? service.Get<Item>("me", null, null, culture, 1)
				: method == "Post" ? service.Post<Item>("me", new Item(), null, culture, 1)
				: service.PostAsParams<Item>("me", null, null, culture, 1));

			Assert.Equal(new[] { "da-DK", "da-DK" }, server.Requests.Select(x => x.Request.Headers["locale"]));
			Assert.True(result.Response.IsSuccessStatusCode);
		}

		[Fact]
		public async Task ErrorReportIsPostedToTheSettingAddress()
		{
			using var server = new TestServer((response, n) => "{\"OccurenceID\":7,\"ErrorKey\":\"k7\",\"FixedVersionTxt\":\"1.2\"}");
			ErrorDTO report;
			try { throw new InvalidOperationException("outer", new TimeoutException("inner")); }
			catch (Exception e) { report = e.ToErrorModel(true, 3, "Tests"); }
			report.AddInfo("step", "first");
			// The same key twice is kept as two entries; the sent report numbers them 0 and 1 in
			// the order they were added.
			report.AddInfo("step", "second");

			// The service reads the setting when Post makes it, before its first await; the old value
			// goes back at once for other tests.
			var previous = Environment.GetEnvironmentVariable("MELREVIO_ERRORHANDLER_URL");
			Environment.SetEnvironmentVariable("MELREVIO_ERRORHANDLER_URL", server.Address.ToString());
			var posting = report.Post();
			Environment.SetEnvironmentVariable("MELREVIO_ERRORHANDLER_URL", previous);
			var result = (await posting).Content;

			var (request, body) = Assert.Single(server.Requests);
			var sent = JsonConvert.DeserializeObject<ErrorDTO>(body);
			Assert.Equal(("/error", "en"), (request.RawUrl, request.Headers["locale"]));
			Assert.Equal(("InvalidOperationException", "TimeoutException"), (sent.Exception.TypeName, sent.Exception.InnerExceptions.Single().TypeName));
			Assert.Equal(new[] { 0, 1 }, sent.Information.Select(x => x.Sequence));
			// FixedVersionTxt "1.2" comes back parsed as Version 1.2, with IsFixed set.
			Assert.Equal((7, "k7", true, new Version(1, 2)), (result.OccurenceID, result.ErrorKey, result.IsFixed, result.FixedVersion));
		}

		[Theory]
		[InlineData(10, 5)]
		[InlineData(2, 2)]
		[InlineData(0, 0)]
		public void ToErrorModelFollowsInnerExceptionsUpToTheLimit(int limit, int depth)
		{
			var exception = new Exception("0");
			// Builds six nested exceptions: "5" wraps "4" and so on down to "0", giving five inner
			// levels. A limit of 10 keeps all five, 2 keeps two, and 0 keeps none.
			for (int i = 1; i <= 5; i++)
				exception = new Exception(i.ToString(), exception);

			var model = exception.ToErrorModel(false, 1, "Tests", innerExceptionsLimit: limit).Exception;
			int found = 0;
			for (; model.InnerExceptions.Count > 0; found++)
				model = model.InnerExceptions.Single();
			Assert.Equal(depth, found);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public async Task PostRejectsAReportWithoutAnExceptionType(bool withException)
		{
			// A TypeName of only whitespace is rejected just as a missing exception is.
			var report = new ErrorDTO { Exception = withException ? new ExceptionDTO { TypeName = " " } : null };
			await Assert.ThrowsAsync<ArgumentNullException>(() => report.Post());
		}

		[Theory]
		[InlineData(0, 0, 2, true, 1, false)] // the first attempt succeeds
		[InlineData(0, 2, 2, true, 3, false)] // success on the last allowed attempt
		[InlineData(0, 5, 2, true, 3, true)]  // count + 1 attempts, then the handler
		[InlineData(0, 5, 2, false, 1, true)] // the condition refuses: the handler at once
		[InlineData(20, 1, 2, true, 2, false)] // with a delay the retry runs later
		public void RetryMakesUpToCountPlusOneAttempts(int delayMs, int failures, int count, bool retry, int attempts, bool handled)
		{
			int tries = 0;
			Exception caught = null;
			var done = new ManualResetEventSlim();
			// A count of 2 allows three attempts. With five failures, the handler gets the third
			// TimeoutException; when the condition refuses, the handler runs after the first
			// attempt. The done event is set by either success or the handler.
			ErrorHandling.Retry(() =>
			{
				if (++tries <= failures)
					throw new TimeoutException();
				done.Set();
			}, TimeSpan.FromMilliseconds(delayMs), count, e => { caught = e; done.Set(); }, e => retry);

			Assert.True(done.Wait(5000));
			Assert.Equal((attempts, handled), (tries, caught is TimeoutException));
		}

		[Fact]
		public void RetryWithADelayAndNoHandlerThrowsTheLastFailureToTheCaller()
		{
			int tries = 0;
			// With a delay and no handler, the third failure reaches the caller wrapped in an
			// AggregateException.
			var e = Assert.Throws<AggregateException>(() => ErrorHandling.Retry(() => throw new TimeoutException((++tries).ToString()), TimeSpan.FromMilliseconds(20), 2, null, null));
			Assert.Equal((3, "3"), (tries, e.InnerException.Message));
		}

		[Theory]
		[InlineData(false, "1,2,3")] // no discard: StartNewDiscardAll throws, all run in order
		[InlineData(true, "1,4")]    // discard: the pending 2 and 3 give way to 4
		public void TaskQueueRunsInOrderAndDiscardsPendingWork(bool allowDiscard, string order)
		{
			var queue = new TaskQueue(allowDiscard);
			var ran = new ConcurrentQueue<int>();
			var started = new ManualResetEventSlim();
			var gate = new ManualResetEventSlim();
			// The first action blocks on the gate, so actions 2 and 3 stay pending while IsBusy
			// and AnyActionInQueue are both true.
			queue.StartNew(() => { started.Set(); gate.Wait(); ran.Enqueue(1); }, "test");
			queue.StartNew(() => ran.Enqueue(2), "test");
			queue.StartNew(() => ran.Enqueue(3), "test");
			Assert.True(started.Wait(5000) && queue.IsBusy && queue.AnyActionInQueue);

			if (allowDiscard)
				queue.StartNewDiscardAll(() => ran.Enqueue(4), "test");
			else
				Assert.Throws<InvalidOperationException>(() => queue.StartNewDiscardAll(() => ran.Enqueue(4), "test"));
			gate.Set();

			Assert.True(SpinWait.SpinUntil(() => !queue.IsBusy, 5000));
			Assert.Equal(order, string.Join(",", ran));
		}

		[Fact]
		public void ActionStatesAreCollectedAndReadByKind()
		{
			var states = new ActionStateCollection();
			states.AddNotification("Saved", "The name is saved.");
			states.AddError("Lane", "No lane is free.");
			states.AddWarning("Time", "The hall closes soon.");
			states.AddError("Payment", "Not paid.");

			Assert.True(states.HasError && states.HasWarning && states.HasNotification && !new ActionStateCollection().HasError);
			Assert.Equal(new[] { "Lane", "Payment" }, states.Errors.Select(x => x.Title));
			// Errors keeps the order they were added. OrderedStates lists errors first, then
			// warnings, then notifications.
			Assert.Equal(new[] { "Lane", "Payment", "Time", "Saved" }, states.OrderedStates.Select(x => x.Title));
		}

		[Fact]
		public void ExtensionsGiveTheirResults()
		{
			object a = new object(), b = new object();
			IEnumerable items = new[] { a, b };
			// IndexOf finds items by reference, so a new object gives -1.
			Assert.Equal((1, -1, 0), (items.IndexOf(b), items.IndexOf(new object()), b.Yield().IndexOf(b))); // Yield is an iterator block
			Assert.True(new[] { 1, 2 }.None(x => x > 2));
			// AsRandom may reorder the items, so the result is sorted to check that none are lost
			// or repeated.
			Assert.Equal(new[] { 1, 2, 3, 4 }, new List<int> { 1, 2, 3, 4 }.AsRandom().OrderBy(x => x));
			// A null element becomes an empty slot between separators, and a null array joins to
			// null.
			Assert.Equal(("a, , c", (string)null), (new[] { "a", null, "c" }.Join(", "), ((string[])null).Join(", ")));
			// Safe gives the default 0 for a null source, while SafeNullable gives null.
			Assert.Equal((0, 3, (int?)null), (((string)null).Safe(x => x.Length), "abc".Safe(x => x.Length), ((string)null).SafeNullable(x => x.Length)));
			Assert.Equal((0, 1), (((string)null).Yield().Count(), "x".Yield().Count()));
			// The duplicate "ab" is listed once, and three distinct items show in full. With four
			// distinct items, only the first two show, followed by "mfl.".
			Assert.Equal(("ab, cd, ef", "ab, cd, mfl."), (new List<string> { "ab", "cd", "ef", "ab" }.BuildInitials(), new List<string> { "ab", "cd", "ef", "gh" }.BuildInitials()));
			// A name of three words gives the initials of its first and last words, ignoring the
			// double space; one word gives one letter, and a blank string gives "".
			Assert.Equal(("AB", "A", ""), ("Anna Maria  Berg".GetInitials(), "Anna".GetInitials(), "  ".GetInitials()));
		}

		[Fact]
		public void ParseQueryStringReadsChangesAndRebuildsTheQuery()
		{
			// "flag" has no value but still counts as a key. The %20 in status is decoded to a
			// space.
			var query = HttpUtility.ParseQueryString("?paymentId=42&status=paid%20now&flag");
			Assert.True(query.ContainsKey("flag") && !query.ContainsKey("lang"));
			Assert.Equal(("42", "paid now", null), (query["paymentId"], query["status"], query["lang"]));

			query["status"] = "checked";
			query.Add("lang", "da");
			// Setting status keeps its position, the added key goes at the end, and the valueless
			// flag is written back as "flag=".
			Assert.Equal("paymentId=42&status=checked&flag=&lang=da", query.ToString());
			Assert.Throws<ArgumentNullException>(() => HttpUtility.ParseQueryString(null));
		}

		[Fact]
		public void CustomDebugReachesTheDebuggerOnlyWhileStarted()
		{
			var recorder = new Recorder();
			CustomDebug.StartCustomDebugging(recorder);
			CustomDebug.WriteLine("hello");
			CustomDebug.PublishLog("E", "Page.Load", "done", 5);
			using (new StopwatchDebugger("Page", "Save", "timed")) { } // timings only with a debugger attached
			CustomDebug.StopCustomDebugging();
			// Written after StopCustomDebugging, so it must not reach the recorder.
			CustomDebug.WriteLine("after stop");

			Assert.Contains("hello", recorder.Lines);
			Assert.Contains("Page.Load: done", recorder.Lines);
			Assert.DoesNotContain("after stop", recorder.Lines);
			Assert.Equal(System.Diagnostics.Debugger.IsAttached, recorder.Lines.Any(x => x.Contains("timed")));
			// Department 44 counts as a test department and 45 does not.
			Assert.Equal((true, false), (CustomDebug.IsTestDepartment(44), CustomDebug.IsTestDepartment(45)));
		}
	}
}
