/*
 * Reads the client's startup configuration from the grant object: the app id, the environment and
 * the base addresses. It then reads the voc object's two addresses, which are URL-unescaped before
 * being stored.
 */
using System;
using UnityEngine;
using LitJson;

namespace SytaTo
{
    [System.Serializable]
    public class ConfigData
    {
        public int appid;
        public string env;
        public string appbase;
        public string cdnbase;
        public string webgl;
        public string qa_matched;
        public string submit;
        public string reply;

        public ConfigData()
        {
        }

        public void SetJsonData(JsonData json)
        {
            var request = JsonWrapper.GetObject(json, "grant");
            appid = JsonWrapper.GetInt(request, "appid");
            env = JsonWrapper.GetString(request, "env");
            appbase = JsonWrapper.GetString(request, "appbase");
            cdnbase = JsonWrapper.GetString(request, "cdnbase");
            webgl = JsonWrapper.GetString(request, "webgl");
            qa_matched = JsonWrapper.GetString(request, "qa_matched");            
            var result = JsonWrapper.GetObject(request, "voc");
            // UnEscapeURL decodes percent escapes. The reply field is read from the check key, not
            // a reply key.
            submit = WWW.UnEscapeURL(JsonWrapper.GetString(result, "submit"));
            reply = WWW.UnEscapeURL(JsonWrapper.GetString(result, "check"));
        }
        private const string LOG_TAG = "CONFIGURE";
    }
}
