/*
 * Turns the query part of a URL, the text after the first "?", into a key to value dictionary, and
 * returns null for empty input, for a URL with no "?", or for one with nothing after it.
 */
using System;
using System.Collections.Generic;

namespace SytaTo
{
	public class StringUtil
	{
		public StringUtil ()
		{
		}

		public static Dictionary<string, string> ParseURLParameter (string url)
		{
			if (string.IsNullOrEmpty (url)) {
				return null;
			}
			// Decoding happens before splitting, so an escaped "&" or "=" in the URL acts as a
			// separator below.
			url = UnityEngine.WWW.UnEscapeURL (url);
			int f_index = url.IndexOf ("?");
			if (f_index < 0) {
				return null;
			}
			if (f_index + 1 >= url.Length) {
				return null;
			}
			string f_parameter = url.Substring (f_index + 1);
			f_parameter = f_parameter.Trim ();
			if (string.IsNullOrEmpty (f_parameter)) {
				return null;
			}
			string[] f_fields = f_parameter.Split ('&');
			if (f_fields == null || f_fields.Length == 0) {
				return null;
			}
			Dictionary<string, string> f_result = new Dictionary<string, string> ();
			string f_key = string.Empty;
			string f_value = string.Empty;
			for (int i = 0; i < f_fields.Length; i++) {
				if (string.IsNullOrEmpty (f_fields [i])) {
					continue;
				}
				try {
					string[] f_pair = f_fields [i].Split ('=');
					if (f_pair == null || f_pair.Length == 0) {
						continue;
					}
					f_key = string.Empty;
					f_value = string.Empty;
					if (f_pair.Length == 1) {
						f_key = f_pair [0].Trim ();
					} else if (f_pair.Length == 3) {
						f_key = f_pair [1].Trim ();
						f_value = f_pair [2].Trim ();
					} else if (f_pair.Length >= 2) {
						f_key = f_pair [0].Trim ();
						f_value = f_pair [1].Trim ();
					}

					// A repeated key keeps the last value seen, so "x=1&x=2" maps x to "2".
					if (f_result.ContainsKey (f_key)) {
						f_result.Remove (f_key);
					}
					f_result.Add (f_key, f_value);
				} catch (Exception e) {
					// An exception returns the pairs gathered so far.
					return f_result;
				}
			}
			return f_result;
		}
	}
}
