/*
 * Wraps LitJson so JSON text can be parsed into JsonData and typed values read by key, returning a
 * default supplied by the caller instead of throwing. The keyed getters first reject a null json,
 * an empty key and a missing key. They then switch on the stored JSON type, taking matching
 * numeric or boolean nodes directly and passing string nodes to the Parse helpers at the bottom.
 * Values of any other type leave the default in place. The unkeyed GetInt, GetLong and GetULong
 * overloads apply the same conversions to a node already in hand, such as an array element.
 */
using System;
using System.Linq;
using System.Text;
using LitJson;
namespace WS
{
/// <summary>
/// Json Parse
/// LitJson : https://github.com/LitJSON/litjson
/// </summary>
public class JsonUtil
{
    /// <summary>
    /// The private constructor blocks instantiation, since every member is static.
    /// </summary>
    private JsonUtil() { }
    // JsonData
    // string, number, object, array, true, false, null
    public static JsonData ToJsonData(string json)
    {
        // Null or empty text returns null before LitJson is called.
        if (json == null || json == string.Empty)
        {
            return null;
        }
        JsonData lit = null;
        // A parse failure is swallowed, so malformed text also yields null and callers cannot tell
        // it apart from empty input.
        try
        {
            lit = JsonMapper.ToObject<JsonData>(json);
        }
        catch (Exception)
        { }
        return lit;
    }
    /// <summary>
    /// json에 key가 존재하는지 여부
    /// </summary>
    public static bool HasKey(JsonData json, string key)
    {
        bool ret = false;
        // Arrays and scalars have no keys, so they report false rather than throwing on Keys.
        if (json == null || !json.IsObject)
        {
            return ret;
        }
        // A key that is present but mapped to null counts as missing.
        if (json.Keys.Contains(key) && json[key] != null) { ret = true; }
        return ret;
    }
    /// <summary>
    /// Turns any scalar into text, for example Int 5 becomes "5" and Boolean true becomes "True".
    /// Objects and arrays fall to the default case and return dv.
    /// </summary>
    public static string GetString(JsonData json, string key, string dv = "")
    {
        string val = dv;
        if (json == null || key == null || key == string.Empty)
        {
            return val;
        }
        if (!json.IsObject)
        {
            return val;
        }
        if (!json.Keys.Contains(key))
        {
            return val;
        }
        try
        {
            JsonData sub = json[key];
            if (sub == null)
            {
                return val;
            }
            switch (sub.GetJsonType())
            {
                case JsonType.String:
                    val = (string)sub;
                    break;
                case JsonType.Int:
                    val = ((int)sub).ToString();
                    break;
                case JsonType.Long:
                    val = ((long)sub).ToString();
                    break;
                case JsonType.Double:
                    // Double.ToString formats with the current culture, so the decimal separator
                    // can differ between machines.
                    val = ((double)sub).ToString();
                    break;
                case JsonType.Boolean:
                    val = ((bool)sub).ToString();
                    break;
                default:
                    val = dv;
                    break;
            }
        }
        catch (Exception)
        { }
        return val;
    }
    /// <summary>
    /// Only Int nodes and numeric strings are converted, so Long and Double nodes return dv. An
    /// unparsable string returns 0 rather than dv, because ParseInt is given 0; for example "42"
    /// gives 42 and "4.2" gives 0.
    /// </summary>
    public static int GetInt(JsonData json, string key, int dv = 0)
    {
        int val = dv;
        if (json == null || key == null || key == string.Empty)
        {
            return val;
        }
        if (!json.IsObject)
        {
            return val;
        }
        if (!json.Keys.Contains(key))
        {
            return val;
        }
        try
        {
            JsonData sub = json[key];
            if (sub == null)
            {
                return val;
            }
            switch (sub.GetJsonType())
            {
                case JsonType.Int:
                    val = (int)sub; break;
                case JsonType.String:
                    // The second argument is 0, not dv.
                    val = ParseInt(sub.ToString(), 0); break;
            }
        }
        catch (Exception)
        { }
        return val;
    }
    /// <summary>
    /// Int nodes are widened to long. As in GetInt, an unparsable string returns 0, not dv.
    /// </summary>
    public static long GetLong(JsonData json, string key, long dv = 0)
    {
        long val = dv;
        if (json == null || key == null || key == string.Empty)
        {
            return val;
        }
        if (!json.IsObject)
        {
            return val;
        }
        if (!json.Keys.Contains(key))
        {
            return val;
        }

        try
        {
            JsonData sub = json[key];
            if (sub == null)
            {
                return val;
            }
            switch (sub.GetJsonType())
            {
                case JsonType.Int:
                    val = (int)sub; break;
                case JsonType.Long:
                    val = (long)sub; break;
                case JsonType.String:
                    val = ParseLong(sub.ToString(), 0); break;
            }
        }
        catch (Exception)
        { }
        return val;
    }
    /// <summary>
    /// Int and Long nodes are cast straight to ulong, so in the default unchecked context -1
    /// becomes 18446744073709551615. Any exception resets the result to dv.
    /// </summary>
    public static ulong GetULong(JsonData json, string key, ulong dv = 0)
    {
        ulong val = dv;
        if (json == null || key == null || key == string.Empty)
        {
            return val;
        }
        if (!json.IsObject)
        {
            return val;
        }
        if (!json.Keys.Contains(key))
        {
            return val;
        }
        try
        {
            JsonData sub = json[key];
            if (sub == null)
            {
                return val;
            }
            switch (sub.GetJsonType())
            {
                case JsonType.Int:
                    val = (ulong)((int)sub); break;
                case JsonType.Long:
                    val = (ulong)((long)sub); break;
                case JsonType.String:
                    val = ParseULong(sub.ToString(), dv); break;
            }
        }
        catch (Exception)
        {
            val = dv;
        }
        return val;
    }
    /// <summary>
    /// Accepts Int, Long, Double and numeric strings. Boolean, object and array nodes leave dv.
    /// </summary>
    public static double GetDouble(JsonData json, string key, double dv = 0.0)
    {
        double val = dv;
        if (json == null || key == null || key == string.Empty)
        {
            return val;
        }
        if (!json.IsObject)
        {
            return val;
        }
        if (!json.Keys.Contains(key))
        {
            return val;
        }
        try
        {
            JsonData sub = json[key];
            if (sub == null)
            {
                return val;
            }
            switch (sub.GetJsonType())
            {
                case JsonType.Int:
                    val = (int)sub; break;
                case JsonType.Long:
                    val = (long)sub; break;
                case JsonType.Double:
                    val = (double)sub; break;
                case JsonType.String:
                    val = ParseDouble(sub.ToString(), dv); break;
            }
        }
        catch (Exception)
        { }
        return val;
    }
    /// <summary>
    /// A Boolean node is taken as it is. A string goes through bool.Parse, so "true" or "False"
    /// convert, while "1" or "yes" return dv.
    /// </summary>
    public static bool GetBoolean(JsonData json, string key, bool dv = false)
    {
        bool val = dv;
        if (json == null || key == null || key == string.Empty)
        {
            return val;
        }
        if (!json.IsObject)
        {
            return val;
        }
        if (!json.Keys.Contains(key))
        {
            return val;
        }
        try
        {
            JsonData sub = json[key];
            if (sub == null)
            {
                return val;
            }
            switch (sub.GetJsonType())
            {
                case JsonType.Boolean:
                    val = (bool)sub; break;
                case JsonType.String:
                    val = ParseBoolean(sub.ToString(), dv); break;
            }
        }
        catch (Exception)
        { }
        return val;
    }
    /// <summary>
    /// Returns null unless the value under key is a JSON array. Callers such as GetLongArray rely
    /// on that null to stop early.
    /// </summary>
    public static JsonData GetArray(JsonData json, string key)
    {
        if (json == null || key == null || key == string.Empty)
        {
            return null;
        }
        if (!json.IsObject)
        {
            return null;
        }
        if (!json.Keys.Contains(key))
        {
            return null;
        }
        try
        {
            JsonData sub = json[key];
            if (sub == null)
            {
                return null;
            }
            if (sub.IsArray)
            {
                return sub;
            }
        }
        catch (Exception)
        { }
        return null;
    }
    /// <summary>
    /// Returns null unless the value under key is a JSON object.
    /// </summary>
    public static JsonData GetObject(JsonData json, string key)
    {
        if (json == null || key == null || key == string.Empty)
        {
            return null;
        }
        if (!json.Keys.Contains(key))
        {
            return null;
        }
        try
        {
            JsonData sub = json[key];
            if (sub == null)
            {
                return null;
            }
            if (sub.IsObject)
            {
                return sub;
            }
        }
        catch (Exception)
        { }
        return null;
    }

    /// <summary>
    /// With no key the node itself must be the array; with a key the array is looked up first. A
    /// null or non-array input returns null, and an empty array returns a zero-length array.
    /// </summary>
    public static long[] GetLongArray(JsonData json, string key = null)
    {
        long[] la = null;
        if (json == null)
        {
            return la;
        }
        JsonData sub = json;
        if (!String.IsNullOrEmpty(key))
        {
            sub = GetArray(json, key);
        }
        if (sub == null || !sub.IsArray)
        {
            return la;
        }
        // Elements that are not Int, Long or numeric strings become 0, so [1,"2","x",true] gives
        // [1,2,0,0].
        int count = sub.Count;
        la = new long[count];
        long element = 0;
        for (int i = 0; i < count; i++)
        {
            JsonData e = sub[i];
            // Resetting here keeps an unmatched element from inheriting the previous element's
            // value.
            element = 0;
            switch (e.GetJsonType())
            {
                case JsonType.Int:
                    element = (int)e;
                    break;
                case JsonType.Long:
                    element = (long)e;
                    break;
                case JsonType.String:
                    element = ParseLong(e.ToString(), 0);
                    break;
            }
            la[i] = element;
        }
        return la;
    }

    /// <summary>
    /// Reads the element at index from an array node. A non-array node or an index at or past Count
    /// returns dv.
    /// </summary>
    public static long GetLongElement(JsonData json, int index, long dv = 0)
    {
        long val = dv;
        if (!json.IsArray || json.Count <= index)
        {
            return val;
        }
        try
        {
            JsonData sub = json[index];
            if (sub == null)
            {
                return val;
            }
            switch (sub.GetJsonType())
            {
                case JsonType.Int:
                    val = (int)sub; break;
                case JsonType.Long:
                    val = (long)sub; break;
                case JsonType.String:
                    val = ParseLong(sub.ToString(), dv); break;
            }
        }
        catch (Exception)
        {
            val = dv;
        }
        return val;
    }
    /// <summary>
    /// Converts a node already in hand, such as an array element, instead of looking up a key.
    /// Unlike the keyed GetInt, an unparsable string returns dv here.
    /// </summary>
    public static int GetInt(JsonData json, int dv = 0)
    {
        int val = dv;
        if (json == null) { return val; }
        try
        {
            switch (json.GetJsonType())
            {
                case JsonType.Int:
                    val = (int)json; break;
                case JsonType.String:
                    val = ParseInt(json.ToString(), dv); break;
            }
        }
        catch (Exception)
        {
            val = dv;
        }
        return val;
    }

    /// <summary>
    /// Converts a node directly. Int and Long nodes and numeric strings are read, and any failure
    /// returns dv.
    /// </summary>
    public static long GetLong(JsonData json, long dv = 0)
    {
        long val = dv;
        if (json == null) { return val; }
        try
        {
            switch (json.GetJsonType())
            {
                case JsonType.Int:
                    val = (int)json; break;
                case JsonType.Long:
                    val = (long)json; break;
                case JsonType.String:
                    val = ParseLong(json.ToString(), dv); break;
            }
        }
        catch (Exception)
        {
            val = dv;
        }
        return val;
    }
    /// <summary>
    /// Goes through GetLong and casts the result back, which keeps the bit pattern. With dv =
    /// ulong.MaxValue, (long)dv is -1, and a failed read returns -1, which casts back to
    /// ulong.MaxValue.
    /// </summary>
    public static ulong GetULong(JsonData json, ulong dv = 0)
    {
        return (ulong)GetLong(json, (long)dv);
    }
    #region Parsers
    /// <summary>
    /// Every parser returns dv for null or empty text and for any exception from the .NET parser,
    /// including overflow; "2147483648" therefore gives dv here.
    /// </summary>
    public static int ParseInt(string str, int dv = 0)
    {
        int val = dv;
        if (String.IsNullOrEmpty(str))
        {
            return val;
        }
        try
        {
            val = Int32.Parse(str);
        }
        catch (Exception)
        {
            val = dv;
        }
        return val;
    }
    public static long ParseLong(string str, long dv = 0)
    {
        long val = dv;
        if (String.IsNullOrEmpty(str))
        {
            return val;
        }
        try
        {
            val = Int64.Parse(str);
        }
        catch (Exception)
        {
            val = dv;
        }
        return val;
    }
    public static ulong ParseULong(string str, ulong dv = 0)
    {
        ulong val = dv;
        if (String.IsNullOrEmpty(str))
        {
            return val;
        }
        try
        {
            val = UInt64.Parse(str);
        }
        catch (Exception)
        {
            val = dv;
        }
        return val;
    }
    public static float ParseFloat(string str, float dv = 0.0f)
    {
        float val = dv;
        if (String.IsNullOrEmpty(str))
        {
            return val;
        }
        try
        {
            // float.Parse uses the current culture, so the accepted decimal separator depends on
            // the machine's settings.
            val = float.Parse(str);
        }
        catch (Exception)
        {
            val = dv;
        }
        return val;
    }
    public static double ParseDouble(string str, double dv = 0.0)
    {
        double val = dv;
        if (String.IsNullOrEmpty(str))
        {
            return val;
        }
        try
        {
            val = Double.Parse(str);
        }
        catch (Exception)
        {
            val = dv;
        }
        return val;
    }
    public static bool ParseBoolean(string str, bool dv = false)
    {
        bool val = dv;
        if (String.IsNullOrEmpty(str))
        {
            return val;
        }
        try
        {
            // bool.Parse accepts only "true" or "false" in any letter case, so "1" or "yes" fall
            // back to dv.
            val = bool.Parse(str);
        }
        catch (Exception)
        {
            val = dv;
        }
        return val;
    }
    #endregion
    #region encoder&decoder
    /// <summary>
    /// Empty or null input returns null, not an empty array. Encoding.ASCII replaces characters
    /// outside ASCII with '?'.
    /// </summary>
    public static byte[] GetBytes(string str)
    {
        if (String.IsNullOrEmpty(str))
        {
            return null;
        }
        return Encoding.ASCII.GetBytes(str);
    }
    #endregion
}
}
