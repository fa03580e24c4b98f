/*
 * Builds short lowercase name lists and initials from names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelreVio.App.Core.Extensions
{
    public static class StringExtentions
    {
		/// <summary>
		/// Distinct items are joined with ", " and lowercased. More than three keep only the first
		/// two plus ", mfl.", so A,B,C,D gives "a, b, mfl.", while three items are all shown.
		/// </summary>
		public static string BuildInitials(this List<string> initials)
		{
			var initialsDistinct = initials.Distinct();
			string text = initialsDistinct.Join(", ").ToLower();
			if (initialsDistinct.Count() > 3)
			{
				text = (initialsDistinct.Take(2).Join(", ") + ", mfl.").ToLower();
			}
			return text;
		}
		/// <summary>
		/// Takes the first letter of the first and last words. "Anna Maria Berg" gives "AB", one
		/// word gives one letter and blank text gives an empty string.
		/// </summary>
		public static string GetInitials(this string fullname)
		{
			var splittedfullname = fullname.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			var initials = "";
			if (splittedfullname.Length >= 1)
			{
				initials += splittedfullname[0].Substring(0, 1);
			}
			if (splittedfullname.Length > 1)
			{
				initials += splittedfullname[splittedfullname.Length - 1].Substring(0, 1);
			}
			return initials;
		}
	}
}
