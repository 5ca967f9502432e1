/*
 * Builds or maps one LineRenderer object per payline, indexed by payline number, and shows or
 * hides them on request. createPaylines reuses an existing "Lines" child through MappingLine.
 * Otherwise createLine builds a container with one inactive child per payline, and each child gets
 * a renderer whose points come from createPoints. Those points are read from the current positions
 * of the reel symbol objects in CSlot, so the reels must already be laid out. Both paths leave
 * every line hidden, and ShowLine and hideLine then toggle entries of lineRenderers by the same
 * index.
 */
using UnityEngine;
using System.Collections.Generic;
using Cdk.Util;

namespace SytaTo.Slot{
/// Line rendering logic
public class CPayLines : MonoBehaviour {
	public Material			lineMaterial;
	public float			linesZorder			= -0.001f;
	public bool				linesEnabled		= true;
	public float			payLineWidth		= 0.05f;
	public float			strokeWidth			= 0.075f;
	public int				sortingOrder		= 30;

	GameObject				lineContainer;
	public List<GameObject> lineRenderers		= new List<GameObject> ();

	void Start(){
	}

	public void createPaylines()
	{
		if( ObjectUtil.Find(gameObject, "Lines", true) != null ) MappingLine();
		else createLine();
	}

	/// <summary>
	/// Expects children named "Line0" up to Line-1 that already carry a LineRenderer; only their
	/// sorting layer and order are set before all of them are hidden.
	/// </summary>
	public void MappingLine()
	{
		for( int i=0; i<CSlot.Instance.Line; ++i)
		{
			GameObject line = ObjectUtil.Find(gameObject, "Line" + i, true);
			LineRenderer lineRenderer = line.GetComponent<LineRenderer>();
			lineRenderer.sortingLayerName	= "UI";
			lineRenderer.sortingOrder		= sortingOrder;
			lineRenderers.Add ( ObjectUtil.Find(gameObject, "Line" + i, true)  );
		}
		hideLine(-1);
	}

	public void createLine(){
		lineContainer						= new GameObject();
		lineContainer.name					= "Lines";
		lineContainer.layer					= gameObject.layer;
		lineContainer.transform.parent		= transform;
		lineContainer.transform.position	= new Vector3(0,0,0);
		lineContainer.transform.localPosition = new Vector3(0,0,0);
			
		List<Vector3> linePoints;
		
		// createLineRenderer looks up each object by lineNr in lineRenderers, so the list must
		// start empty and each line must be added before that call.
		for(int lineNr = 0; lineNr<CSlot.Instance.Line; lineNr++){
			linePoints 					= createPoints(lineNr);

			GameObject line				= new GameObject("Line"+lineNr);
			line.layer					= gameObject.layer;
			line.transform.parent		= lineContainer.transform;
			line.transform.position		= new Vector3(0,0,0.5f);
			line.transform.localPosition = new Vector3(0,0,0.5f);
			lineRenderers.Add(line);
			line.SetActive(false);
			
			createLineRenderer(lineNr,linePoints, payLineWidth, LineColor.color(lineNr),LineColor.color(lineNr));
		}
	}

	void createLineRenderer(int lineNumber, List<Vector3> points, float width, Color c1, Color c2)
	{
		int[] paylineCells			= CGameManager.Instance.Paylines.paylines[lineNumber];       
        GameObject line				= lineRenderers[lineNumber];
		
		LineRenderer lineRenderer	= line.AddComponent<LineRenderer>();
		if (lineMaterial != null) lineRenderer.material			= lineMaterial;
		lineRenderer.receiveShadows	= false;
		lineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		lineRenderer.startColor		= c1;
		lineRenderer.endColor		= c2;
		lineRenderer.startWidth		= width;
		lineRenderer.endWidth		= width;
		lineRenderer.useWorldSpace	= false;
		// One position for each payline cell plus the two end extensions added in createPoints, so
		// the count matches the list filled below.
		lineRenderer.numPositions	= paylineCells.Length +2;
		lineRenderer.sortingOrder	= sortingOrder;
		lineRenderer.sortingLayerName = "UI";
		
		for(int j=0; j<points.Count; j++){  
			lineRenderer.SetPosition(j, points[j]); 
		}
	}

	List<Vector3> createPoints(int lineNumber)
	{
	    CSlot game			= CSlot.Instance;
        int[] paylineCells	= CGameManager.Instance.Paylines.paylines[lineNumber];
        List<Vector3> points= new List<Vector3>();

        for (int i = 0; i < paylineCells.Length; i++)
		{
            int cell		= paylineCells[i];
			// Cells are numbered row by row across the reels. With 5 reels and 3 rows, cell 7 is
			// reel 2, and 7/5 - 2 = -1 gives symbol index 1; cell 0 gives index 2 and cell 10
			// gives index 0, so the row order is flipped.
			int reelIndex	= cell % game.Reels.Count;
			int symIndex	= System.Math.Abs(cell / game.Reels.Count - (game.RowCount-1));
			Vector3 symPos	= game.transform.InverseTransformPoint( game.Reels[reelIndex].Symbols[symIndex].transform.position );

			// The first and last cells get an extra point one symbol width further out, so the
			// line reaches past the outer reels.
			if(i == 0) points.Add (new Vector2(symPos.x - game.SymbolWidth, symPos.y));
			points.Add (new Vector2(symPos.x , symPos.y));
			if (i == paylineCells.Length-1) points.Add (new Vector2(symPos.x + game.SymbolWidth, symPos.y));
		}
		return points;
	}

	/// <summary>
	/// Deactivates every line except index; the default -1 matches none and hides them all.
	/// </summary>
	public void hideLine(int index=-1){
		for(int i=0;i<lineRenderers.Count;i++){
			if(i == index) continue;
			lineRenderers[i].SetActive(false);
		}
	}

	public void ShowLine(int index)
	{
		ShowLine(index, true);
	}

	public void ShowLine(int index, bool hide){
		if( hide ) hideLine(index);
		lineRenderers[index].SetActive(true);
	}
}

}
