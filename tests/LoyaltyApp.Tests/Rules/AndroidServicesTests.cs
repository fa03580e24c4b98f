/*
 * Checks two Android services against device state. The first is the culture LocalizationService
 * derives from the Java default locale. The second is GoogleAnalyticsService: with a session
 * registered but no tracking id, it stays disabled and its console output lacks the checked marker
 * while every logging call is made.
 */
using System;
using System.IO;
using LoyaltyApp.Droid.Services;
using LoyaltyApp.Infrastructure.Session;
using TinyIoC;
using Xunit;

namespace LoyaltyApp.Tests.Rules
{
	/// <summary>
	/// LocalizationService's culture mapping and GoogleAnalyticsService without a tracking id
	/// (jobs 43, 44).
	/// </summary>
	public class AndroidServicesTests
	{
		[Theory]
		[InlineData("en", "US", "en-US")]
		[InlineData("ms", "MY", "ms")]
		[InlineData("in", "ID", "id-ID")]
		[InlineData("gsw", "CH", "de-CH")]
		[InlineData("sr", "RS_#Latn", "sr")]
		[InlineData("gsw", "CH_#Latn", "de-CH")]
		[InlineData("x#", "ZZ", "en")]
		public void LocalizationServiceMapsTheDeviceLocaleWithFallbacks(string language, string country, string culture)
		{
			// Android writes a script as "_#Latn", which .NET cannot read: the language is the fallback.
			Java.Util.Locale.Default = new Java.Util.Locale(language, country);
			// The default locale is process-wide, so the finally block resets it even when the
			// assertion fails, and later tests see the platform default again.
			try
			{
				Assert.Equal(culture, new LocalizationService().GetCurrentCultureInfo().Name);
			}
			finally
			{
				Java.Util.Locale.Default = null;
			}
		}

		[Fact]
		public void GoogleAnalyticsStaysSilentWithoutATrackingId()
		{
			TinyIoCContainer.Current.Register<ISessionData>(new Session());
			var old = Console.Out;
			var log = new StringWriter();
			// The StringWriter is wrapped in a synchronized writer so that writes from several
			// threads cannot interleave inside it; the original writer is put back in finally.
			Console.SetOut(TextWriter.Synchronized(log));
			try
			{
				var analytics = new GoogleAnalyticsService();
				analytics.Initialize();
				analytics.SetCustomDimension(1, "Welta Bowling Copenhagen");
				analytics.SetUser("4a9e3c1b-7d2f-4e8a-b5c6-000000000001");
				analytics.LogViewDisplayed("Login screen");
				analytics.LogEvent("Manual Login Registration Started", "Login", "", "");
				analytics.LogTransaction("101", "Bowling 1 h", "Booking", 150, 2, null, "DKK");
				Assert.False(analytics.IsEnabled);
				Assert.DoesNotContain("GAv4", log.ToString());
			}
			finally
			{
				Console.SetOut(old);
			}
		}
	}
}
