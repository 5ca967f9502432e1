/*
 * Holds the five connection and storage warning popups. Init must run first: it finds the children
 * ConnectError, ConnectLost, ConnectProblem, ConnectFail and StorageFull, attaches the matching
 * layer component to each and keeps the popup root. ShowPopup picks the layer for a Type and shows
 * it under that root. The properties return these layers and stay null until Init has run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using DG.Tweening;
using Facebook.Unity;

namespace SytaTo
{
    public class CPayAttentionLayer : MonoBehaviour
    {
        public enum Type
        {
            /// <summary>
            /// Only the first value is set explicitly; the rest follow as 1 to 4.
            /// </summary>
            CONNECT_ERROR = 0,
            CONNECT_LOST,
            CONNECT_PROBLEM,
            CONNECT_FAIL,
            STORAGE_FULL
        }

        private CConnectErrorLayer _connErrorLayer;
        private CConnectLostLayer _connLostLayer;
        private CConnectProblemLayer _connProblemLayer;
        private CStorageFullLayer _storageFullLayer;
        private CConnectFailLayer _connFailLayer;
        private GameObject _popUI;

        public CConnectErrorLayer ConnectErrorLayer { get { return _connErrorLayer; } }
        public CConnectLostLayer ConnectLostLayer { get { return _connLostLayer; } }
        public CConnectProblemLayer ConnectProblemLayer { get { return _connProblemLayer; } }
        public CConnectFailLayer ConnectFailLayer { get { return _connFailLayer; } }
        public CStorageFullLayer StorageFullLayer { get { return _storageFullLayer; } }

        public void Init(GameObject popUI)
        {
            _popUI = popUI;

            GameObject objConnErr = ObjectUtil.Find(gameObject, "ConnectError");
            // Each Init call attaches another component to the found child.
            _connErrorLayer = objConnErr.AddComponent<CConnectErrorLayer>();

            GameObject objConnLost = ObjectUtil.Find(gameObject, "ConnectLost");
            _connLostLayer = objConnLost.AddComponent<CConnectLostLayer>();

            GameObject objConnPro = ObjectUtil.Find(gameObject, "ConnectProblem");
            _connProblemLayer = objConnPro.AddComponent<CConnectProblemLayer>();

            GameObject objConnFail = ObjectUtil.Find(gameObject, "ConnectFail");
            _connFailLayer = objConnFail.AddComponent<CConnectFailLayer>();

            GameObject objStorFull = ObjectUtil.Find(gameObject, "StorageFull");
            _storageFullLayer = objStorFull.AddComponent<CStorageFullLayer>();
        }

        /// <summary>
        /// A Type that matches none of the branches, such as a value cast from 7, shows nothing.
        /// </summary>
        public void ShowPopup(CPayAttentionLayer.Type type)
        {
            if (type == CPayAttentionLayer.Type.CONNECT_ERROR)
            {
                _connErrorLayer.Show(_popUI);
            }
            else if (type == CPayAttentionLayer.Type.CONNECT_LOST)
            {
                _connLostLayer.Show(_popUI);
            }
            else if (type == CPayAttentionLayer.Type.CONNECT_PROBLEM)
            {
                _connProblemLayer.Show(_popUI);
            }
            else if (type == CPayAttentionLayer.Type.STORAGE_FULL)
            {
                _storageFullLayer.Show(_popUI);
            }
            else if (type == CPayAttentionLayer.Type.CONNECT_FAIL)
            {
                _connFailLayer.Show(_popUI);
            }
        }
    }
}
