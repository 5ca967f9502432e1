/*
 * Keeps one AWSManager component reachable through a static Instance that the getter fills on
 * first use, reusing any AWSManager already in the scene or else creating a GameObject to host a
 * new one. Awake also writes the reference, so the most recently awakened component wins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SytaTo
{
public class AWSManager : MonoBehaviour
{
    private static AWSManager _instance = null;

    public static AWSManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(AWSManager)) as AWSManager;
                if (_instance == null)
                {
                    GameObject go = new GameObject("_AWSManager_");
                    _instance = go.AddComponent(typeof(AWSManager)) as AWSManager;
                }
            }
            return _instance;
        }
    }

    private const string LOG_TAG = "AWSManager";

    [SerializeField]
    private string appId = "YOUR_APP_ID";

    void Awake()
    {
        // Unity runs Awake inside AddComponent, so on the getter's creation path the reference is
        // already set here before the getter assigns it again.
        _instance = this;
    }

    // Use this for initialization
    void Start () {

        try
        {
            if (this.gameObject != null)
            {
            }
        }
        catch(Exception) {
        }
    }

    public void SendLogPurchase(float price, string currency, Dictionary<string, object> param = null)
    {
    }

    public void SendLogEvent(string name, long freecoin = 0, Dictionary<string, object> param = null)
    {
        GameUser user = GameUser.Instance;
    }

    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
    }

    void OnApplicationQuit()
    {
    }
}

}
