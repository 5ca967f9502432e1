/*
 * Gives each derived component type one shared instance, found in the scene or created on first
 * access to Instance, with OnInitialize run once. Awake adopts the first instance and destroys
 * later duplicates. OnDestroy clears the shared reference, so the next access finds or creates a
 * new one.
 */
using UnityEngine;

namespace SytaTo{
	/// <summary>
	/// シングルトン化したMonoBehaviourの基底クラス.
	/// </summary>
	public class SingletonMonoBehaviour<T> : MonoBehaviour
		where T : SingletonMonoBehaviour<T>{
		/// <summary>
		/// Static in a generic class, so each T keeps its own instance.
		/// </summary>
		static private T m_instance;
		private bool m_initialized;

		static public T Instance{
			get{
				if(m_instance == null){
					//インスタンスの検索
					var type = typeof(T);
					m_instance = FindObjectOfType(type) as T;
					if(m_instance == null){
						//存在しないので生成して登録する
						var obj = new GameObject(type.Name);
						m_instance = obj.AddComponent<T>();
					}
					m_instance.Initialize();
				}
				return m_instance;
			}
		}

		static public bool HasInstance{
			get{
				return (m_instance != null);
			}
		}

		#region Method
		virtual protected void OnInitialize(){
		}

		virtual protected void OnAwakeSingleton(){	
		}

		virtual protected void OnDestroySingleton(){	
		}

		private void Initialize(){
			//初期化済みであれば何もしない
			if(m_initialized != false){ return; }

			// Both Instance and Awake call Initialize on the same object, so this flag keeps
			// OnInitialize to one run.
			m_initialized = true;
			OnInitialize();
		}

		private void Awake(){
			//シーン上にインスタンスが無い
			if(m_instance == null){
				//自信を設定
				m_instance = this as T;
			}
			//インスタンスが既に存在する
			else if(Instance != this){
				// Only the duplicate component is removed, and its GameObject stays.
				Destroy(this);
				return;
			}

			Initialize();
			OnAwakeSingleton();
		}

		private void OnDestroy(){
			if(m_instance == this){
				m_instance = null;
				OnDestroySingleton();
			}
		}
		#endregion
	}
}
