/*
 * Wraps UnityEngine.Debug.Log, skipping empty messages, prefixing an optional tag as "[tag] :
 * message", and applying string.Format when arguments are given. Empty catch blocks swallow
 * formatting errors, so a bad format string simply logs nothing. The Debug overloads mirror the
 * Log overloads one for one.
 */
using System.Diagnostics;

using UnityEngine;

namespace SytaTo
{
	/// <summary>
	/// Log calls always run; the Debug overloads carry [Conditional], so their calls and argument
	/// expressions are removed unless SYTATO_LOGS is defined.
	/// </summary>
	public class Logger {

		public Logger ()
		{
		}
		
		[Conditional("SYTATO_LOGS")]
		public static void Debug(string msg)
		{
			if (string.IsNullOrEmpty(msg)) {
				return;
			}
			
			UnityEngine.Debug.Log (msg);
		}
		
		[Conditional("SYTATO_LOGS")]
		public static void Debug(string tag, string msg)
		{
			// Skips only when both are empty; a null tag still logs as "[] : msg".
			if (string.IsNullOrEmpty(tag) && string.IsNullOrEmpty(msg)) {
				return;
			}
			
			try {
				UnityEngine.Debug.Log (string.Format ("[{0}] : {1}", tag, msg));
			}
			catch {
			}
		}
		
		/// <summary>
		/// A call with exactly two strings binds to the (tag, msg) overload, since C# prefers a
		/// non-params match.
		/// </summary>
		[Conditional("SYTATO_LOGS")]
		public static void Debug(string format, params object[] args)
		{
			if (string.IsNullOrEmpty(format)) {
				return;
			}

			try {
				// With no arguments the format is logged verbatim, so a "{0}" in it stays as
				// typed.
				if (args == null || args.Length == 0) {
					UnityEngine.Debug.Log (format);
					return;
				}
				
				// Mismatched placeholders, such as "{1}" with one argument, throw FormatException;
				// the catch drops the message.
				string msgArgs = string.Format (format, args);
				UnityEngine.Debug.Log (msgArgs);
			}
			catch {
			}
		}
		
		[Conditional("SYTATO_LOGS")]
		public static void Debug(string tag, string format, params object[] args)
		{
			// Only the format is checked here, so an empty tag still logs with "[]" in front.
			if (string.IsNullOrEmpty(format)) {
				return;
			}
			
			try {
				if (args == null || args.Length == 0) {
					UnityEngine.Debug.Log (string.Format ("[{0}] : {1}", tag, format));
					return;
				}
				
				string msgArgs = string.Format (format, args);
				UnityEngine.Debug.Log (string.Format ("[{0}] : {1}", tag, msgArgs));
			}
			catch {
			}
		}
		
		public static void Log(string msg)
		{
			if (string.IsNullOrEmpty(msg)) {
				return;
			}
			
			UnityEngine.Debug.Log (msg);
		}
		
		public static void Log(string tag, string msg)
		{
			if (string.IsNullOrEmpty(tag) && string.IsNullOrEmpty(msg)) {
				return;
			}
			
			try {
				UnityEngine.Debug.Log (string.Format ("[{0}] : {1}", tag, msg));
			}
			catch {
			}
		}
		
		public static void Log(string format, params object[] args)
		{
			if (string.IsNullOrEmpty(format)) {
				return;
			}

			try {
				if (args == null || args.Length == 0) {
					UnityEngine.Debug.Log (format);
					return;
				}
				
				string msgArgs = string.Format (format, args);
				UnityEngine.Debug.Log (msgArgs);
			}
			catch {
			}
		}
		
		/// <summary>
		/// Same formatting as the matching Debug overload, but this call is always compiled in.
		/// </summary>
		public static void Log(string tag, string format, params object[] args)
		{
			if (string.IsNullOrEmpty(format)) {
				return;
			}
			
			try {
				if (args == null || args.Length == 0) {
					UnityEngine.Debug.Log (string.Format ("[{0}] : {1}", tag, format));
					return;
				}
				
				string msgArgs = string.Format (format, args);
				UnityEngine.Debug.Log (string.Format ("[{0}] : {1}", tag, msgArgs));
			}
			catch {
			}
		}
	}
}
