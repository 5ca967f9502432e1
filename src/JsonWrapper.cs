/*
 * Reads typed values out of LitJson trees without letting parse or conversion errors escape to the
 * caller. ToJsonData turns text into a JsonData tree, and the Get methods then pull one member of
 * an object by key. The getters share a guard chain (null tree, null or empty key, missing key,
 * null member) and fall back to a default of empty string, zero, false or null. Cast exceptions
 * are caught and written with Debug.Log, so a wrong type usually yields that default. GetKey reads
 * a key by its position so callers can walk an object's members.
 */
using System;
using System.Linq;

using LitJson;
using UnityEngine;

namespace SytaTo
{
	public class JsonWrapper
	{
		/// <summary>
		/// Private constructor: the class is reached only through its static members.
		/// </summary>
		private JsonWrapper() {
		}
		
		public static JsonData ToJsonData(string json)
		{
			// Empty input returns null without calling the parser, the same result a parse failure
			// gives.
			if (json == null || json == string.Empty) {
				return null;
			}
			
			JsonData jsonData = null;
			
			// Malformed text makes LitJson throw; the message is logged and null is returned.
			try {
				jsonData = JsonMapper.ToObject<JsonData>(json);
			}
			catch (Exception e) {
				Debug.Log("ToJsonData Exception: " + e.Message);
			}
			
			return jsonData;
		}
		
		public static string GetString(JsonData json, string key)
    	{
			// Every failure path returns this, so a missing key and a present empty string look
			// the same to the caller.
			string ret = string.Empty;
			
			if (json == null || key == null || key == string.Empty) {
				return ret;
			}
			
			if (json.IsObject == false) {
				return ret;
			}
			
			// An absent key returns the default without going through the indexer.
			if (json.Keys.Contains(key) == false) {
				return ret;
			}
			
      		try {
				JsonData data = json[key];
				if (data == null) {
					return ret;
				}

				// Only string nodes convert; a number member such as 5 gives an empty string, not
				// "5".
				if (data.IsString == false) {
					return ret;
				}
								
				ret = (string)data;
			}
			catch (Exception e) {
				Debug.Log("GetString Exception: key [" + key + "] -> " + e.Message);
			}
			
      		return ret;
      	}
		
    	public static int GetInt(JsonData json, string key)
    	{
			int ret = 0;
			
			if (json == null || key == null || key == string.Empty) {
				return ret;
			}
			
			if (json.IsObject == false) {
				return ret;
			}
			
			if (json.Keys.Contains(key) == false) {
				return ret;
			}
			
			try {
				JsonData data = json[key];
				if (data == null) {
					return ret;
				}
				
				// The explicit cast throws unless the node holds an int, so 3.5 or a long member
				// is logged and reads as 0.
				ret = (int)data;
			}
			catch (Exception e) {
				Debug.Log ("GetInt Exception: key [" + key + "] -> " + e.Message);
			}
			
			return ret;
    	}		
		
    	public static long GetLong(JsonData json, string key)
    	{
			long ret = 0;
			
			if (json == null || key == null || key == string.Empty) {
				return ret;
			}
			
			if (json.IsObject == false) {
				return ret;
			}
			
			if (json.Keys.Contains(key) == false) {
				return ret;
			}
			
			try {
				JsonData data = json[key];
				if (data == null) {
					return ret;
				}
				
				// Int and long nodes are widened; a double or any other node type leaves 0 without
				// any log line.
				if (data.IsInt) {
					ret = (int)data;
				}
				else if (data.IsLong) {
					ret = (long)data;
				}
			}
			catch (Exception e) {
				Debug.Log ("GetLong Exception: key [" + key + "] -> " + e.Message);
			}

			return ret;
    	}
			
    	public static ulong GetULong(JsonData json, string key)
    	{
			ulong ret = 0;
			
			if (json == null || key == null || key == string.Empty) {
				return ret;
			}
			
			if (json.IsObject == false) {
				return ret;
			}
			
			if (json.Keys.Contains(key) == false) {
				return ret;
			}
			
			try {
				JsonData data = json[key];
				if (data == null) {
					return ret;
				}
				
				if (data.IsInt) {
					// Unless overflow checking is on, an int of -1 wraps to 18446744073709551615.
					ret = (ulong)((int)data);
				}
				else if (data.IsLong) {
					ret = (ulong)((long)data);
				}
				else {
					// Any node that is not int or long goes through the double cast: 2.9 truncates
					// to 2, while a string or bool throws and reads as 0.
					ret = (ulong)((double)data);
				}
			}
			catch (Exception e) {
				Debug.Log ("GetULong Exception: key [" + key + "] -> " + e.Message);
			}

			return ret;
    	}
		
    	public static double GetDouble(JsonData json, string key)
    	{
			double ret = 0;
			
			if (json == null || key == null || key == string.Empty) {
				return ret;
			}
			
			if (json.IsObject == false) {
				return ret;
			}
			
			if (json.Keys.Contains(key) == false) {
				return ret;
			}

			try {
				JsonData data = json[key];
				if (data == null) {
					return ret;
				}
				
				// Int and long members widen, so 7 reads as 7.0; strings and bools return 0
				// without logging.
				if (data.IsInt) {
					ret = (int)data;
				}
				else if (data.IsLong) {
					ret = (long)data;
				}
				else if (data.IsDouble) {
					ret = (double)data;
				}
			}
			catch (Exception e) {
				Debug.Log ("GetDouble Exception: key [" + key + "] -> " + e.Message);
			}

			return ret;
    	}
				
    	public static bool GetBoolean(JsonData json, string key)
    	{
			bool ret = false;
			
			if (json == null || key == null || key == string.Empty) {
				return ret;
			}
			
			if (json.IsObject == false) {
				return ret;
			}
			
			if (json.Keys.Contains(key) == false) {
				return ret;
			}
			
			try {
				JsonData data = json[key];
				if (data == null) {
					return ret;
				}
				
				// Only a JSON boolean converts; the string "true" throws, is logged and reads as
				// false.
				ret = (bool)data;
			}
			catch (Exception e) {
				Debug.Log ("GetBoolean Exception: key [" + key + "] -> " + e.Message);
			}

			return ret;
    	}
		
		public static JsonData GetArray(JsonData json, string key)
		{
			if (json == null || key == null || key == string.Empty) {
				return null;
			}
			
			// The only getter that logs a non-object parent.
			if (json.IsObject == false) {
				Debug.Log ("GetArray Not Object: key [" + key + "]");
				return null;
			}
			
			if (json.Keys.Contains(key) == false) {
				return null;
			}
			
			try {
				JsonData data = json[key];
				if (data == null) {
					return null;
				}
				
				// A member of any other type returns null, the same as a missing key.
				if (data.IsArray) {
					return data;
				}
			}
			catch (Exception e) {
				Debug.Log ("GetArray Exception: key [" + key + "] -> " + e.Message);
			}
			
			return null;
		}
		
		public static JsonData GetObject(JsonData json, string key)
		{
			if (json == null || key == null || key == string.Empty) {
				return null;
			}
			
			if (json.Keys.Contains(key) == false) {
				return null;
			}
			
			try {
				JsonData data = json[key];
				if (data == null) {
					return null;
				}
				
				// A present member that is an array or a scalar gives null.
				if (data.IsObject) {
					return data;
				}
			}
			catch (Exception e) {
				Debug.Log ("GetObject Exception: key [" + key + "] -> " + e.Message);
			}
			
			return null;
		}
		
		public static string GetKey(JsonData json, int index)
		{
			// Index -1 is rejected up front; other out-of-range indexes throw in ElementAt, are
			// logged, and give null.
			if (json == null || index == -1) {
				return null;
			}
			
			try {
				return json.Keys.ElementAt(index);
			}
			catch (Exception e) {
				Debug.Log ("GetKey Exception: index [" + index + "] -> " + e.Message);
			}
			
			return null;
		}
	}
}
