using System.Collections.Generic;
using UnityEngine;


namespace SytaTo
{
    /// <summary>
    /// 파이어베이스 매니저
    /// </summary>
	public class FireBaseManager
	{
        private const string LOG_TAG = "FireBaseManager";

        /// <summary>
        /// 싱글턴 인스턴스 변수
        /// </summary>
		private static FireBaseManager _instance = null;

        /// <summary>
        /// 싱글턴 인스턴스 접근자
        /// </summary>
		public static FireBaseManager Instance
		{
			get
			{
				// Created lazily on first access, and Init runs only once. This is a plain class
				// rather than a MonoBehaviour, so it needs no scene object.
				if (_instance == null)
				{
					_instance = new FireBaseManager();
					_instance.Init ();
				}
				return _instance;
			}
		}

        /// <summary>
        /// 초기화
        /// </summary>
		void Init ()
		{

		}

        /// <summary>
        /// 결제 로그 전송
        /// </summary>
        public void SendLogPurchase(float value, string currency, Dictionary<string, object> param = null)
        {
        }
	}
}
