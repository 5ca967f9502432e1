/*
 * Loads prefabs from Resources by path and instantiates them, optionally under a parent. Path
 * overloads return null when loading fails, and otherwise hand off to the GameObject overloads.
 * Parented overloads briefly deactivate the source prefab, attach and scale the clone, then
 * restore the active state on both.
 */
using UnityEngine;

namespace SytaTo {
	public static class PrefabUtil
	{
		public static GameObject LoadResource(string path)
		{
			// The as-cast gives null both when nothing exists at the path and when the asset is
			// not a GameObject; either case is only logged.
			GameObject go = Resources.Load (path) as GameObject;
			if (go != null) {
				Debug.Log ("Succeeded to load prefabs: " + path);
			} else {
				Debug.Log ("Failed to load prefabs: " + path);
			}
			return go;
		}
		
		public static GameObject Create(GameObject prefab)
		{
			return GameObject.Instantiate(prefab) as GameObject;
		}
		
		public static GameObject Create(GameObject prefab, Vector3 pos, Quaternion rot)
		{
			return GameObject.Instantiate(prefab, pos, rot) as GameObject;
		}

		public static GameObject Create(string path, Transform parent)
		{
			GameObject handle = LoadResource (path);
			if (handle != null) {
				return Create(handle, parent);
			}
			return null;
		}

		public static GameObject Create(string path, Transform parent, Vector3 pos, Quaternion rot)
		{
			GameObject handle = LoadResource (path);
			if (handle != null) {
				return Create(handle, pos, rot, parent);
			}
			return null;
		}

		public static GameObject Create(string path, Transform parent, Vector3 pos, Quaternion rot, Vector3 locale)
		{
			GameObject handle = LoadResource (path);
			if (handle != null) {
				return Create(handle, pos, rot, locale, parent);
			}
			return null;
		}

		public static GameObject Create(GameObject prefab, Transform parent)
		{
			if (parent == null) {
				return Create(prefab);
			}
			// Instantiating from an inactive prefab keeps the clone inactive, so its Awake and
			// OnEnable run only at SetActive below, after parenting and scaling.
			bool active = prefab.activeSelf;
			prefab.SetActive(false);
			GameObject go = GameObject.Instantiate (prefab, parent.position, parent.rotation) as GameObject;
			// Assigning parent keeps the world pose, so the clone ends with zero local position
			// and identity local rotation.
			go.transform.parent = parent;
			go.transform.localScale = new Vector3(1,1,1);
			go.SetActive(active);
			prefab.SetActive(active);
			return go;
		}
		
		public static GameObject Create(GameObject prefab, Vector3 pos, Quaternion rot, Transform parent)
		{
			if (parent == null) {
				return Create(prefab, pos, rot);
			}
			bool active = prefab.activeSelf;
			prefab.SetActive(false);
			GameObject go = GameObject.Instantiate (prefab, pos, rot) as GameObject;
			go.transform.parent = parent;
			go.transform.localScale = new Vector3(1,1,1);
			go.SetActive(active);
			prefab.SetActive(active);
			return go;
		}

		public static GameObject Create(GameObject prefab, Vector3 pos, Quaternion rot, Vector3 locale, Transform parent)
		{
			if (parent == null) {
				// With no parent, locale is ignored and the clone keeps the prefab's own scale.
				return Create(prefab, pos, rot);
			}
			bool active = prefab.activeSelf;
			prefab.SetActive(false);
			GameObject go = GameObject.Instantiate (prefab, pos, rot) as GameObject;
			go.transform.parent = parent;
			go.transform.localScale = locale;
			go.SetActive(active);
			prefab.SetActive(active);
			return go;
		}
	}
}
