/*
 * Finds GameObjects by name under a parent, scales objects over time, and shifts UI elements back
 * onto the screen. The finders collect Transforms with GetComponentsInChildren, which always walks
 * every depth and puts the parent itself in the list, so the parent's own name takes part in
 * matching. ImageScale and ObjectScale are iterators that only advance when run as coroutines;
 * every 0.03 seconds they raise the scale past a maximum and reflect it back down.
 * MakeUIInsideScreen compares RectTransform corners with Screen pixel bounds and moves the element
 * by the overshoot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
	public class ObjectUtil
	{
		public ObjectUtil ()
		{
		}
		
		public static GameObject Find(GameObject parent, string name, bool recursive = true)
		{
			if (parent == null) {
				return null;
			}
			
			List<Transform> childrenList = new List<Transform>();
			// The bool argument is includeInactive, so recursive=false still searches all depths
			// but skips inactive objects; the parent is first in the list and wins if its name
			// matches.
			parent.GetComponentsInChildren<Transform>(recursive, childrenList);
			for(int index=0; index<childrenList.Count; ++index) {
				Transform tr = childrenList[index];
				if (tr.name == name) {
					return tr.gameObject;
				}
			}
			// Not found below: Transform.Find, where the engine stand-in makes a missing scene object.
			Transform child = parent.transform.Find(name);
			// The fallback takes a direct child or a slash path, inactive ones included, and when
			// recursive is false the child must be active in the hierarchy.
			return child != null && (recursive || child.gameObject.activeInHierarchy) ? child.gameObject : null;
		}
		
		public static GameObject FindRecursive(GameObject parent, string name)
		{
			if (parent == null) {
				return null;
			}

			List<Transform> childrenList = new List<Transform>();
			// Inactive objects are included; the first match in hierarchy order is returned.
			parent.GetComponentsInChildren<Transform>(true, childrenList);
			if (childrenList.Count == 0) {
				return null;
			}
			
			foreach (Transform tr in childrenList) {
				if (tr.name == name) {
					return tr.gameObject;
				}
			}
			
			return null;
		}
		
		public static List<GameObject> GetAllChild(GameObject parent, bool recursive=true)
		{
			if (parent == null) {
				return null;
			}
			
			List<Transform> childrenList = new List<Transform>();
			parent.GetComponentsInChildren<Transform>(recursive, childrenList);
			if (childrenList.Count == 0) {
				return null;
			}
			
			List<GameObject> ret = new List<GameObject>();
			for(int index=0; index<childrenList.Count; ++index) {
				Transform tr = childrenList[index];
				// The filter is by name, not by identity, so any descendant that shares the
				// parent's name is dropped too.
				if (tr.name != parent.name) {
					ret.Add(tr.gameObject);
				}
			}
			
			return ret;
		}
		
		public static List<GameObject> FindAllChild(GameObject parent, string name)
		{
			if (parent == null) {
				return null;
			}
			
			// Locates the named object anywhere below the parent, then lists its descendants,
			// leaving out every one that carries the searched name, itself included.
			GameObject go = ObjectUtil.Find(parent, name);
			if (go == null) {
				return null;
			}
			
			List<Transform> children = new List<Transform>();
			go.GetComponentsInChildren<Transform>(true, children);
			if (children.Count == 0) {
				return null;
			}
			
			List<GameObject> ret = new List<GameObject>();
			foreach (Transform child in children) {
				if (child.name != name) {
					ret.Add(child.gameObject);
				}
			}
			
			return ret;
		}
		public IEnumerator ImageScale(Image img, Color color, float ScaleStart, float ScaleMax, float ScaleEnd, float ScaleTime, float fDelay )
		{
			Transform tr = img.transform;
			
			// A delay of 0.01 seconds or less starts at once.
			if ( fDelay > 0.01f ) yield return new WaitForSeconds(fDelay);
			
			bool End = false;
			float fAge;
			// Rate covers the rise to the maximum plus the fall to the end, per second: start 1,
			// max 1.5, end 1, time 0.5 gives (0.5+0.5)/0.5 = 2, peaking at 0.25 s.
			float fUnit = (ScaleMax - ScaleEnd + ScaleMax - ScaleStart) / ScaleTime;
			fAge		= 0.0f;
			
			float fScale;
			fScale		= ScaleStart;
			
			tr.localScale	= new Vector3( fScale, fScale, fScale );
			img.color		= color;
			
			while(true)
			{
				
				// Past the maximum the value is mirrored: with max 1.5, an fScale of 1.6 shows as
				// 1.4.
				float fScaleNow = fScale > ScaleMax ? ScaleMax - (fScale - ScaleMax) : fScale;  
				
				tr.localScale = new Vector3( fScaleNow, fScaleNow, fScaleNow );  
				
				// Checked after applying the scale, so the last pass writes the ScaleEnd value
				// before stopping.
				if ( End )
					break;
				// Age grows by a fixed 0.03 per step, not by real elapsed time, so slow frames
				// stretch the total duration.
				yield return new WaitForSeconds(0.03f);
				fAge	+= 0.03f;
				fScale	+= fUnit * 0.03f;
				
				if ( fAge > ScaleTime )
				{
					// Once age passes ScaleTime, the next pass snaps to ScaleEnd and the coroutine
					// finishes.
					End = true;
					fScale = ScaleEnd;
				}
			}
		}
		
		public IEnumerator ObjectScale(Transform tr, float ScaleStart, float ScaleMax, float ScaleEnd, float ScaleTime, float fDelay )
		{
			if ( fDelay > 0.01f ) yield return new WaitForSeconds(fDelay);
			
			bool End = false;
			float fAge;
			// Same rate formula and mirroring as ImageScale, without the colour change.
			float fUnit = (ScaleMax - ScaleEnd + ScaleMax - ScaleStart) / ScaleTime;
			fAge		= 0.0f;
			
			float fScale;
			fScale		= ScaleStart;
			
			tr.localScale	= new Vector3( fScale, fScale, fScale );
			
			while(true)
			{
				
				float fScaleNow = fScale > ScaleMax ? ScaleMax - (fScale - ScaleMax) : fScale;  
				
				tr.localScale = new Vector3( fScaleNow, fScaleNow, fScaleNow );  
				
				if ( End )
					break;
				yield return new WaitForSeconds(0.03f);
				fAge	+= 0.03f;
				fScale	+= fUnit * 0.03f;
				
				if ( fAge > ScaleTime )
				{
					End = true;
					fScale = ScaleEnd;
				}
			}
		}
		
		public bool MakeUIInsideScreen( Transform tr )
		{
			Vector3[] corners = new Vector3[4];
			// The object must have a RectTransform; the world corners are compared directly with
			// Screen sizes in pixels.
			tr.gameObject.GetComponent<RectTransform>().GetWorldCorners( corners );
			bool bChange = false;
			Vector3 v3Diff = Vector3.zero;
			foreach( Vector3 v in corners)
			{
				if( v.x < 0 )
				{
					if( v3Diff.x < -v.x )
					{
						v3Diff.x = -v.x;
						bChange = true;
					}
				}
				if( v.x > Screen.width )
				{
					// Right overshoot gives a negative shift: a corner at x 1100 on a 1000-wide
					// screen sets v3Diff.x to -100.
					if( v3Diff.x > Screen.width-v.x )
					{
						v3Diff.x = Screen.width-v.x;
						bChange = true;
					}
				}
				if( v.y < 0 )
				{
					if( v3Diff.y < -v.y )
					{
						v3Diff.y = -v.y;
						bChange = true;
					}
				}
				if( v.y > Screen.height )
				{
					if( v3Diff.y > Screen.height-v.y )
					{
						v3Diff.y = Screen.height-v.y;
						bChange = true;
					}
				}
				
				// The move is tested inside the loop, so the element is shifted as soon as one
				// corner is out, using only the corners checked so far.
				if( bChange )
				{
					Vector3 tempPos = tr.position;
					tr.position = tempPos + v3Diff;
					return true;
				}
			}
			// All four corners lie within the screen, so nothing moved.
			return false;
		}
	}
}
