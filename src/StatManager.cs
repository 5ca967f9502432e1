/*
 * Shows a smoothed frame rate and frame time on a Text component on the same GameObject, and
 * exposes the rate through FPS. Awake keeps the object alive across scene loads.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatManager : MonoBehaviour {
	
	private Text _statText;
	private float deltaTime = 0.0f;
	private float _fps = 0.0f;
	private float _msec = 0.0f;
	private long _loopCount = 0;
	private static StatManager _instance = null;
	
	// Singleton
	public static StatManager Instance
	{
		get {
			if (_instance != null){ return _instance; }
			_instance = FindObjectOfType(typeof(StatManager)) as StatManager;
			if ( _instance == null) 
			{
				GameObject g = new GameObject("StatManager");
				_instance = g.AddComponent(typeof(StatManager)) as StatManager;
			}
			return _instance;
		}
	}
	
	public float FPS
	{
		get
		{
			return _fps;
		}
	}
	
	void Awake ()
	{
		_instance = this;
		DontDestroyOnLoad(this.gameObject);
		_statText = gameObject.GetComponent(typeof(Text)) as Text;
	}
	
	// Update is called once per frame
	void Update () {

		// Exponential moving average with weight 0.1, so one slow frame moves the average only a
		// tenth of the way.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		
		// FPS and milliseconds refresh every 20 frames; a smoothed delta of 0.02 s gives 50 fps
		// and 20.0 ms.
		if(_loopCount % 20 == 0)
		{
			_msec = deltaTime * 1000.0f;
			_fps = 1.0f / deltaTime;
		}
		
		if( _statText != null ){
            string serviceName = string.Format ("{0} Version {1}.{2}", "LIVE", "1.3.4", "309");
            string statText = string.Format ("{0} ({1:0.} fps {2:0.0} ms)",serviceName, _fps, _msec);
			_statText.text = statText;
		}

		
		// long count protector
		_loopCount++;
		// Resets the counter if it ever wraps negative, which keeps the modulo check above
		// working.
		if( _loopCount < 0) { _loopCount = 0; }
	}
}
