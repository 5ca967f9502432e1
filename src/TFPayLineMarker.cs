/*
 * Controls nine child objects named Num0 to Num8, one per pay line. Start collects them and turns
 * them all off. hideLine turns on every marker except the given index. ShowLine turns the given
 * marker off, and AllShowLine turns them all off. MatchLineHide in TFSlot calls AllShowLine, and
 * ShowEachPayLine and ShowAllPayLine call ShowLine.
 */
using UnityEngine;
using System.Collections.Generic;
using SytaTo;

public class TFPayLineMarker : MonoBehaviour {

	private List<GameObject> lineMarkers = new List<GameObject>();

	void Start () {
		createPayMarkers ();
	}

	public void createPayMarkers()
	{
		for (int i = 0; i < 9; i++)
		{
			// Each call appends nine more entries, so this is meant to run once. Before Start
			// runs, the list is empty and ShowLine's index lookup throws.
			lineMarkers.Add (ObjectUtil.Find (gameObject, "Num"+i, true));
		}

		for (int i = 0; i < lineMarkers.Count; i++)
		{
			lineMarkers [i].SetActive (false);
		}
	}
	/// <summary>
	/// The default index -1 matches no marker, so every marker is turned on.
	/// </summary>
	public void hideLine(int index = -1)
	{
		for (int i = 0; i < lineMarkers.Count; i++) {
			if(i == index)
				continue;

			lineMarkers[i].SetActive(true);
		}
	}
	public void ShowLine(int index)
	{
		hideLine (-1);
		ShowLine (index, true);
	}
	/// <summary>
	/// With hide true, all other markers are turned on first. With false, only this marker changes,
	/// which lets ShowAllPayLine build up several lines.
	/// </summary>
	public void ShowLine(int index, bool hide)
	{
		if (hide) {
			hideLine (index);			
		}
		lineMarkers [index].SetActive (false);
	}
	public void AllShowLine()
	{
		for(int i =0; i < lineMarkers.Count; i++)
		{
			lineMarkers[i].SetActive (false);
		}
	}
}
