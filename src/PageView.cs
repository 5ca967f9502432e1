/*
 * Lays out a horizontally scrolling row of pages under m_content, keeps the page nearest the
 * _center marker as the current one, and optionally shows a bar of clickable flags, one per page.
 * Pages are added with AddPage, and Make must then be called: it sizes the per-page distance array
 * and sets isComplete, which lets Update run. Each frame, Update picks the nearest page and eases
 * the content toward it, unless Onvaluechange has flagged a fast scroll. ScrollToPage tweens the
 * content instead, and on completion it reports the page through the navigation callback and
 * refreshes the flags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class PageView : MonoBehaviour, UnityEngine.EventSystems.IEndDragHandler {

	public void SetUseNavigation(bool isUse)
	{
		m_useNavigation = isUse;
	}

	public RectTransform m_content;
	private RectTransform m_rt;

	private List<GameObject> m_pages = new List<GameObject>();
	public List<GameObject> PageList{ get { return m_pages; } }
	
	public int GetPageCount()
	{
		return m_pages.Count;
	}

	public int CurrentIndex{ get { return m_currPageIndex; } }

	private int m_currPageIndex = 0;
	
	public delegate void PageFlagCallback(int page);
	protected PageFlagCallback m_onNavigateArrow;
	public void SetNaviCallback(PageFlagCallback arrow)
	{
		m_onNavigateArrow = arrow;
	}

	protected PageFlagCallback m_onDragEnd;
	/// <summary>
	/// Called with the current page when a drag of the view ends.
	/// </summary>
	public void SetDragCallback(PageFlagCallback drag)
	{
		m_onDragEnd = drag;
	}

	/// <summary>
	/// The index passed out is whatever Update last chose as the nearest page.
	/// </summary>
	public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if(m_onDragEnd != null)
			m_onDragEnd(m_currPageIndex);
	}

	/// <summary>
	/// The distance between two pages, for views that set it before Init instead of measuring it
	/// in Make.
	/// </summary>
	public float ScrollHorizonalOffset
	{
		get { return bttnDistance; }
		// The setter drops the fraction, so 800.7 is stored as 800.
		set { bttnDistance = (int)value; }
	}

	public GameObject m_prefabMystery = null;
	public GameObject m_prefabLanding = null;
	public GameObject m_prefabStageFirst = null;
	public GameObject m_prefabStage = null;
	public GameObject m_prefab = null;

	public RectTransform _center;
	float[] _distance;

	private int bttnDistance;
	[HideInInspector] private bool isRunning;
	public bool isComplete;

	public UnityEngine.UI.ScrollRect _RectPanel;

	public GameObject ClonePrefab()
	{
		GameObject ret = null;
		if(m_prefab != null)
			ret = GameObject.Instantiate(m_prefab);
		return ret;
	}

	public GameObject ClonePrefabLanding()
	{
		GameObject ret = null;
		if(m_prefabLanding != null)
			ret = GameObject.Instantiate(m_prefabLanding);
		return ret;
	}

	public GameObject ClonePrefabStageFirst()
	{
		GameObject ret = null;
		if(m_prefabStageFirst != null)
			ret = GameObject.Instantiate(m_prefabStageFirst);
		return ret;
	}

	public GameObject ClonePrefabStage()
	{
		GameObject ret = null;
		if(m_prefabStage != null)
			ret = GameObject.Instantiate(m_prefabStage);
		return ret;
	}

	public GameObject ClonePrefabMystery()
	{
		GameObject ret = null;
		if(m_prefabMystery != null)
			ret = GameObject.Instantiate(m_prefabMystery);
		return ret;
	}

	public void Init()
	{
		m_rt = GetComponent<RectTransform>();

		
	}

	public void Make()
	{
		int size = m_pages.Count;
		// There is one slot per page counted now, so every AddPage call must come before Make.
		_distance = new float[size];
		// The spacing is read from pages 1 and 2 when there are three pages or more (example: x of
		// 800 and 1600 gives a spacing of 800); else the one set in ScrollHorizonalOffset stays.
		if(size > 2)
			bttnDistance = (int)Mathf.Abs(m_pages[2].GetComponent<RectTransform>().anchoredPosition.x - m_pages[1].GetComponent<RectTransform>().anchoredPosition.x);
		
		isComplete = true;
	}

	public void ScrollToPage(int index, bool snap = false, float scrollDelta = 0.2f)
	{
		if(index <= 0)
			index = 0;
		else if(index > m_pages.Count)
			index = m_pages.Count;
		
		// The page at index i sits i spacings to the right, so the content moves left by that
		// amount: index 3 with a spacing of 800 targets x = -2400.
		float pageMoveX = -index * bttnDistance;

		// The third argument is DOTween's snapping flag, which rounds the tweened values to whole
		// numbers.
		m_content.DOAnchorPos(new Vector2(pageMoveX, 0), scrollDelta, snap).OnComplete(delegate()
		{
			// The index and the callback change only when the tween finishes. Update also rewrites
			// the index every frame.
			m_currPageIndex = index;
			if(m_onNavigateArrow != null)
				m_onNavigateArrow(m_currPageIndex);
			SwicthIndexFlag();

		});
	}

	//페이지 번호 버튼(Flag__)에서 페이지를 넘길 때
	public void ScrollToPageArrow(int pageNum)
	{
		ScrollToPage(pageNum,false,0.2f);
	}

	public void AddPage(GameObject page)
	{
		m_pages.Add(page);
		
		page.transform.SetParent(m_content, false);
		page.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		page.transform.localPosition = new Vector3(0,0,0);
		
		RectTransform rt = page.GetComponent<RectTransform>();
		// A centred pivot and anchors make anchoredPosition.x count from the content's centre,
		// which the spacing in Make relies on.
		rt.pivot = new Vector2(0.5f,0.5f);
		rt.anchorMax = new Vector2(0.5f,0.5f);
		rt.anchorMin = new Vector2(0.5f,0.5f);
		
		// create index flag
		if(m_indexBar != null)
		{
			// This is a fresh local on each call, so every flag's listener keeps its own page
			// number.
			int pageNum = m_pages.Count - 1;
			
			string flagName = string.Format("Flag{0}",pageNum);
			GameObject obj = new GameObject(flagName);
			UnityEngine.UI.Image img = obj.AddComponent<UnityEngine.UI.Image>();
			
			img.sprite = m_spriteOff;
			
			obj.AddComponent<UnityEngine.UI.Button>();
			
			UnityEngine.UI.Button button = obj.GetComponent<UnityEngine.UI.Button>();
			button.onClick.AddListener(()=>{
				ScrollToPageArrow(pageNum);
			});
			
			obj.transform.SetParent(m_indexBar);
			
			obj.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			obj.transform.localPosition = new Vector3(0,0,0);
			
			m_flags.Add(obj);
			
			m_indexBar.gameObject.SetActive(m_useNavigation);
			
			// The flags are highlighted only once a second flag exists.
			if(m_flags.Count >= 2)
				SwicthIndexFlag();
		}
	}
	
	public bool m_useNavigation;
	public Sprite m_spriteOn = null;
	public Sprite m_spriteOff = null;
	public RectTransform m_indexBar = null;
	
	private List<GameObject> m_flags = new List<GameObject>();
	
	private void SwicthIndexFlag()
	{
		// An index beyond the last flag leaves every sprite unchanged.
		if(m_flags != null && m_indexBar != null && m_currPageIndex < m_flags.Count)
		{
			for(int i=0;i<m_flags.Count;i++)
				m_flags[i].GetComponent<UnityEngine.UI.Image>().sprite = m_spriteOff;
			m_flags[m_currPageIndex].GetComponent<UnityEngine.UI.Image>().sprite = m_spriteOn;
		}
	}
	
	public void RemoveAllPages()
	{
		for(int i=0;i<m_pages.Count;i++)
			Destroy(m_pages[i]);					
		m_pages.Clear();
		
		for(int i=0;i<m_flags.Count;i++)
			Destroy(m_flags[i]);						
		m_flags.Clear();
		
		m_currPageIndex = 0;
	}

	private Vector3 scale = new Vector3(0.0085f, 0.0085f,0.0085f);
	
	void Update()
	{
		if( _distance == null || !isComplete)
			return;

		//최소 거리를 감지해 가장 가운데에 있는 페이지 찾기.
		for (int i = 0; i < m_pages.Count; i++) 
		{
			_distance[i] = Mathf.Abs(_center.position.x - m_pages[i].transform.position.x);
		}

		// When two pages are equally close, the loop below keeps the later one.
		float minDistance = Mathf.Min(_distance);
		
		for(int i=0;i<m_pages.Count;i++)
		{
			if(minDistance == _distance[i])
			{
				m_currPageIndex = i;
			}
		}

		// During a fast scroll, the content is not pulled back, so a fling can carry on.
		if(!isRunning)
			LerpToTargetPosition(m_currPageIndex * -bttnDistance);    
	}

	private void LerpToTargetPosition(int pos)
	{
		// Each frame covers a share of the gap equal to deltaTime × 20: at 60 fps that is about a
		// third, so the content closes in quickly without jumping.
		float newX = Mathf.Lerp(m_content.anchoredPosition.x, pos, Time.deltaTime * 20);
		Vector2 newPos = new Vector2(newX, m_content.anchoredPosition.y);

		m_content.anchoredPosition = newPos;
	}

	public void Onvaluechange()
	{
		// Any horizontal speed above 250 marks the view as running, which stops the easing in
		// Update.
		if(Mathf.Abs(_RectPanel.velocity.x) > 250)	
			isRunning = true;
		else
			isRunning = false;
	}

	private void ScaleUpAndScaleDown(int index)
	{
		for(int i=0;i<m_pages.Count;i++)
		{
			if(i == index)
			{
				if(m_pages[i].GetComponent<RectTransform>().localScale.x <=1)
					m_pages[i].GetComponent<RectTransform>().localScale += Vector3.Lerp(scale, m_pages[i].GetComponent<RectTransform>().localScale, Time.deltaTime * 0.5f);

			}
			else
			{
				if(m_pages[i].GetComponent<RectTransform>().localScale.x >= 0.85f)
					m_pages[i].GetComponent<RectTransform>().localScale -= Vector3.Lerp(scale, m_pages[i].GetComponent<RectTransform>().localScale, Time.deltaTime * 0.5f);
			}
		}
	}
}
