/*
 * Parses a query string into ordered, editable key/value pairs and writes it back out. Duplicate
 * keys are kept, and the indexer reads or writes the first match. Example: "a=1&b&&k=x=y" gives
 * (a,"1"), (b,""), (k,"x=y").
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace MelreVio.App.Core.Helpers
{
	public sealed class HttpValue
	{
		public HttpValue(string key, string value)
		{
			Key = key;
			Value = value;
		}

		public string Key { get; set; }
		public string Value { get; set; }
	}

	/// <summary>
	/// The key/value pairs of a query string, in their order.
	/// </summary>
	public sealed class HttpValueCollection : Collection<HttpValue>
	{
		public HttpValueCollection(string query, bool urlencoded)
		{
			foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				// Only the first '=' splits the pair, so any later ones stay in the value.
				int index = pair.IndexOf('=');
				string key = index < 0 ? pair : pair.Substring(0, index);
				string value = index < 0 ? string.Empty : pair.Substring(index + 1);
				Add(urlencoded ? Decode(key) : key, urlencoded ? Decode(value) : value);
			}
		}

		public string this[string key]
		{
			get => this.FirstOrDefault(x => x.Key == key)?.Value;
			set
			{
				var item = this.FirstOrDefault(x => x.Key == key);
				if (item == null)
					Add(key, value);
				else
					item.Value = value;
			}
		}

		public void Add(string key, string value) => Add(new HttpValue(key, value));

		public bool ContainsKey(string key) => this.Any(x => x.Key == key);

		/// <summary>
		/// Spaces are re-escaped as %20, never '+', and a null value is written as empty.
		/// </summary>
		public override string ToString() => string.Join("&", this.Select(x => Uri.EscapeDataString(x.Key) + "=" + Uri.EscapeDataString(x.Value ?? string.Empty)));

		/// <summary>
		/// '+' becomes a space before unescaping, so an encoded %2B still decodes to '+'.
		/// </summary>
		private static string Decode(string text) => Uri.UnescapeDataString(text.Replace('+', ' '));
	}
}
