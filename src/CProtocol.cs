/*
 * Builds encrypted, signed request payloads for the game's HTTP API and hands them to a request
 * pool. Each constructor sets the target URI and method. For POST bodies it adds timestamp,
 * version, app and session fields to the caller's Hashtable, serializes it to JSON, appends an
 * HMAC-SHA1 hex signature after a "|" and AES-encrypts the result into _signedRequest. The session
 * id is cached in a static field and is loaded from, or saved to, Settings for each user. Call is
 * invoked afterwards to store the callbacks and queue the built object with HttpPool2.
 */
using System;
using System.Text;
using System.Collections;
using UnityEngine;
using LitJson;
using BestHTTP;

namespace SytaTo
{
  public class CProtocol{
    public const string LOG_TAG = "Protocol";

    private const string DEFAULT_COOKIE_FORMAT = "SESSID={0};APPID={1};";
    private const string DEFAULT_QUERY_FORMAT  = "?sessid={0}&appid={1}&version={2:F1}";
    private const string HEADER_NAME_SESSID    = "HTTP_SESSID";
    private const string HEADER_NAME_DATAKEY   = "HTTP_DATAKEY";
    private const string HEADER_NAME_APPID     = "HTTP_APPID";
    private const string HEADER_NAME_COOKIE_TYPE = "Cookie";
    /// <summary>
    /// Shared by every instance. Empty or null means GetSessId must reload it. The default-key
    /// branches of signedRequest and aesEncrypt hash this field, so it has to be set first; the
    /// constructors do that through GetSessId.
    /// </summary>
    public static string _sessId;

    //api 명칭
    public string _apiPath;

    //HOME or Legacy service
    public bool _useDefaultKey;

    // 초기화 STUB 전용
    public bool _initStub;

    // Request Url
    public string _uri;

    // method
    public HTTPMethods _method;

    // encrypt key
    public string _aeskey;

    // sign key
    public string _dataKey;

    // encrtyption query
    public string _signedRequest;

    // ok callback
    public Action<JsonData> _okCB;

    // err callback
    public Action<string> _errCB;

    public long requestTime;
    const string HI_AES_KEY = "YOUR_AES_KEY";
    const string HI_HMAC_KEY = "YOUR_HMAC_KEY";
    /// <summary>
    /// Stub-initialization request: posts to a fixed host plus apiPath and serializes param
    /// unchanged, with no timestamp or session fields. The JSON is AES-encrypted with a fixed
    /// session key and carries no signature.
    /// </summary>
    public CProtocol(string apiPath,  Hashtable param)
    {
      _uri = "https://game-api.example" + apiPath;

      _method = HTTPMethods.Post;
      _apiPath = apiPath;
      _initStub = true;
      String sessionKey = "YOUR_SESSION_KEY";
      String sendjson = JsonMapper.ToJson(param);
      AES256Cipher aes = new AES256Cipher();
      _signedRequest = aes.AES_encrypt(sendjson, sessionKey);
    }

    /// <summary>
    /// Posts to a full reqURL; the ttl flag is not read. It adds ts, version, appid, sessid and
    /// domain to param, signs with signedRequest_HI and encrypts with HI_AES_KEY, so both keys come
    /// from constants rather than CGameManager.
    /// </summary>
    public CProtocol(string reqURL, Hashtable param, bool ttl)
    {
      _uri = reqURL;
      _aeskey = HI_AES_KEY;
      _method = HTTPMethods.Post;
      String sessId = GetSessId();
      DateTime Now = System.DateTime.Now.ToLocalTime();
      // Seconds since 1970-01-01, with both sides in local time. The int cast drops the fraction,
      // so 1500000000.9 seconds becomes 1500000000.
      TimeSpan span = Now - (new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime());
      int ts = (int)span.TotalSeconds;
      // Hashtable.Add throws ArgumentException if param already holds any of these keys. The
      // caller's table is modified in place.
      param.Add("ts", ts);
      // Always one decimal with a dot whatever the device culture, so 2.0f becomes "2.0".
      param.Add("version", _version.ToString("F1", System.Globalization.CultureInfo.InvariantCulture));
      param.Add("appid", CGameManager.Instance.APP_ID);
      param.Add("sessid", sessId);
      param.Add("domain", "7L");
      String jsonDump = JsonMapper.ToJson(param);
      string sendjson = signedRequest_HI(jsonDump);
      AES256Cipher aes = new AES256Cipher();
      _signedRequest = aes.AES_encrypt(sendjson, HI_AES_KEY);
    }

    /// <summary>
    /// The next GetSessId call reads the id from Settings again instead of using the cache; a new
    /// GUID is made only if Settings has none.
    /// </summary>
    public static void ClearSessId()
    {
      _sessId = string.Empty;
    }

    /// <summary>
    /// Returns the cached id when it is non-empty. Otherwise it loads the stored id for the current
    /// GameUser; if that is empty too, it creates a random GUID string and saves it for that user,
    /// so later launches reuse it.
    /// </summary>
    public static string GetSessId(){
      if(_sessId != null && _sessId.Length > 0){
        return _sessId;
      }
      GameUser user = GameUser.Instance;
        _sessId = Settings.Instance.GetSessionId(user.Id);

      if(_sessId.Length <= 0){
        _sessId = System.Guid.NewGuid().ToString();
        Settings.Instance.SetSessionId(user.Id, _sessId);
      }

      return _sessId;
    }

    /// <summary>
    /// MD5 of the user id plus a fixed suffix gives exactly the 16 bytes Guid(byte[]) needs, so the
    /// same id always yields the same GUID.
    /// </summary>
    static string WebGLNewGuid(GameUser user)
    {
      string text = user.Id + "7luckvegas";
      var md5 = System.Security.Cryptography.MD5.Create();
      byte[] hash = md5.ComputeHash(Encoding.Default.GetBytes(text));
      return new System.Guid(hash).ToString();
    }

    /// <summary>
    /// Signs with the fixed HMAC key and keeps that key in _dataKey. Output is the JSON, then "|",
    /// then the 20-byte HMAC-SHA1 as 40 lowercase hex digits with BitConverter's dashes removed.
    /// </summary>
    public string signedRequest_HI(string json)
    {
      System.Text.Encoding ascii = System.Text.Encoding.UTF8;

      _dataKey = HI_HMAC_KEY;
      System.Byte[] key = ascii.GetBytes(_dataKey);
      System.Security.Cryptography.HMACSHA1 hmac = new System.Security.Cryptography.HMACSHA1(key);
      hmac.Initialize();

      System.Byte[] msg = ascii.GetBytes(json);

      string sHashVal = json + "|" + BitConverter.ToString(hmac.ComputeHash(msg)).Replace("-", string.Empty).ToLower();

      return sHashVal;
    }

    const float _apiVer = 2.0f;
    public static float _version = 2.0f;
    /// <summary>
    /// The callbacks are stored on this object before queueing, because the pool receives only this
    /// instance.
    /// </summary>
    public void Call(Action<JsonData> okCB, Action<string> errCB = null, bool bSpinner = false)
    {
      _okCB = okCB;
      _errCB = errCB;

      HttpPool2.Instance.SendRequest(this, bSpinner);
    }

    /// <summary>
    /// Appends "key=value&amp;" for each entry, keeping the trailing "&amp;", so {SESSID:"x"} gives
    /// "?SESSID=x&amp;". Values use their ToString text, and Hashtable order is not fixed. A null
    /// table gives just "?".
    /// </summary>
    private string makeQueryString(Hashtable reqParams)
    {
      var sb = new StringBuilder("?");
      if (reqParams != null)
        foreach (DictionaryEntry entry in reqParams)
          sb.Append(entry.Key).Append("=").Append(entry.Value).Append("&");

      return sb.ToString();
    }

    /// <summary>
    /// URI is APP_URL plus apiPath. GET adds SESSID and APPID to param and puts every entry in the
    /// query string. POST puts sessid, appid and version in the query and sends a signed, encrypted
    /// body. For other methods, or a null param, only _uri is set and _signedRequest stays null.
    /// </summary>
    public CProtocol(string apiPath, HTTPMethods method, Hashtable param, bool useDefaultKey=false)
    {
      //토큰 발급
      string sessId = GetSessId();

      // HOME or Legacy service
      _useDefaultKey = useDefaultKey;

      _method = method;
	  _apiPath = apiPath;
      _uri = CGameManager.Instance.APP_URL + apiPath;
      if(method == HTTPMethods.Get && param != null)
      {
        param.Add("SESSID",sessId);
        param.Add("APPID",CGameManager.Instance.APP_ID);
        _uri += makeQueryString(param);

      }
      else if(method == HTTPMethods.Post && param != null)
      {
        // For sessid abc, app id 7 and version 2.0 this appends "?sessid=abc&appid=7&version=2.0".
        _uri += string.Format(System.Globalization.CultureInfo.InvariantCulture, DEFAULT_QUERY_FORMAT, sessId, CGameManager.Instance.APP_ID, _version);

        DateTime Now = System.DateTime.Now.ToLocalTime();
        TimeSpan span = Now - (new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime());
        int ts = (int)span.TotalSeconds;
        param.Add("ts", ts);
        param.Add("version", _version.ToString("F1", System.Globalization.CultureInfo.InvariantCulture));
        param.Add("appid", CGameManager.Instance.APP_ID);

        param.Add("sessid", sessId);

		String jsonDump = JsonMapper.ToJson(param);
		// Request 마다 sign 생성
        string sendjson = signedRequest(jsonDump, CGameManager.Instance.DataKey, useDefaultKey);
		string encryption = aesEncrypt(sendjson, CGameManager.Instance.SessionKey, useDefaultKey);
        _signedRequest = encryption;
	  }
    }

    //세션키 사이닝
    public string signedRequest(string json, string datakey, bool defaultKey){
      System.Text.Encoding ascii = System.Text.Encoding.UTF8;
      // With defaultKey and _version at least 2.0, the key is the SHA-1 hex of the session id.
      // Below 2.0 it is the fixed HMAC key, and without defaultKey it is datakey. The chosen key
      // is kept in _dataKey.
      if(defaultKey){
        if(_version >= _apiVer){
          _dataKey = Sha1Sum(_sessId);
        }else{
          _dataKey = HI_HMAC_KEY;
        }

      }else{
        _dataKey = datakey;
      }

      System.Security.Cryptography.HMACSHA1 hmac = new System.Security.Cryptography.HMACSHA1(ascii.GetBytes(_dataKey));
      hmac.Initialize();

      byte[] msg = ascii.GetBytes(json);
      return json +"|"+ BitConverter.ToString(hmac.ComputeHash(msg)).Replace("-", string.Empty).ToLower();
    }

    /// <summary>
    /// SHA-1 yields 20 bytes, so the result is 40 hex characters and PadLeft(32) changes nothing.
    /// Each byte is padded to two digits, so 0x0a becomes "0a".
    /// </summary>
    public string Sha1Sum(string strToEncrypt)
    {
      System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
      byte[] bytes = ue.GetBytes(strToEncrypt);

      System.Security.Cryptography.SHA1 sha2 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
      byte[] hashBytes = sha2.ComputeHash(bytes);

      string hashString = string.Empty;
      for (var i = 0; i < hashBytes.Length; ++i)
      {
        hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
      }

      return hashString.PadLeft(32, '0');
    }

    public string APIPath { get { return _apiPath; } }

    /// <summary>
    /// Uses the same selection rule as signedRequest. With defaultKey and _version at least 2.0 the
    /// key is the MD5 hex of the session id; below 2.0 it is HI_AES_KEY; otherwise it is sesskey.
    /// The result is kept in _aeskey.
    /// </summary>
    public string aesEncrypt(string code, string sesskey, bool defaultKey){
      if(defaultKey){
        if(_version >= _apiVer){
          _aeskey = Md5Sum(_sessId);
        }else{
          _aeskey = HI_AES_KEY;
        }
      }else{
        _aeskey = sesskey;
      }
      AES256Cipher aes = new AES256Cipher();
      string encryption = aes.AES_encrypt(code, _aeskey);

      return encryption;
    }

    public string Md5Sum(string strToEncrypt)
    {
      System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
      byte[] bytes = ue.GetBytes(strToEncrypt);

      System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
      byte[] hashBytes = md5.ComputeHash(bytes);

      string hashString = string.Empty;
      for (var i = 0; i < hashBytes.Length; ++i)
      {
        hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
      }

      // MD5 yields 16 bytes, so the loop already produces exactly 32 characters and this padding
      // leaves them unchanged.
      return hashString.PadLeft(32, '0');
    }
  }
}
