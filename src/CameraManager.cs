/*
 * Gives one shared CameraManager: Instance reuses one already in the scene or adds one to a new
 * host object, and Awake keeps it across scene loads.
 */
using UnityEngine;

namespace SytaTo
{
	public class CameraManager : MonoBehaviour
	{
		public static CameraManager _instance = null;
		
		public static CameraManager Instance
		{
			get
			{
				if ( _instance != null ) return _instance;
				
				_instance = FindObjectOfType( typeof( CameraManager ) ) as CameraManager;
				if ( _instance == null )
				{
					GameObject go = new GameObject( "__CameraManager__" ) ;
					_instance = go.AddComponent( typeof( CameraManager ) ) as CameraManager;
				}
				
				return _instance;
			}
		}
		
		void Init()
		{
		}
		
		void Awake()
		{
		    DontDestroyOnLoad( this );
		}
	}

}
