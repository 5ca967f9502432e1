// ImageFont

using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;



/// <summary>
/// Draws numbers from per-glyph sprites, either as pooled Image children laid out under a container
/// by the text setter or as one merged sprite from getImageFontSprite, and can animate a value
/// toward a target with DOTween.
/// </summary>
public class ImageFont : MonoBehaviour {

	public AlignmentType alignment = AlignmentType.center;
	float _width;
	public Dictionary<string, Sprite> dic;
	public Dictionary<string, GameObject> dicGameObject;

	/// <summary>
	/// list[i] is the sprite for GLYPHS[i]; glyphs past the end of the list get no sprite and no
	/// template.
	/// </summary>
	public List<Sprite> list = new List<Sprite>();
	public GameObject container;

	public string[] GLYPHS = {
			"0", "1", "2", "3", "4", "5", "6", "7", "8", "9", ","
		};

	public int GLYPHS_WIDTH = 68;
	public int GLYPHS_HEIGHT = 130;

	/// <summary>
	/// Set in the inspector and applied once in Start; any later assignment to text clears it.
	/// </summary>
	public string initText = string.Empty;

	// Dynamic Text
	string _text;
	float textWidth = 0;
	public string text {
		get {
			return _text;
		}
		// Layout of "1,0": the first centre is at 34; '1' is placed at 34 and the next centre is
		// 102; ',' shifts to 85, is placed there and shifts again to 68, so the next centre is
		// 136; '0' is placed at 136, giving textWidth = 68 + 34 + 68 = 170. Every character must
		// be a key of dicGameObject, or the lookup throws.
		set {
			initText = string.Empty;
			
			_text = value;
			textWidth = 0;

			initContainer ();
			destroyChild ();
			container.transform.localPosition = Vector3.one;
			
			int i = 0;
			Vector3 startMargin = new Vector3 (GLYPHS_WIDTH / 2, 0);

			char[] tempChar = _text.ToCharArray ();
			for (; i < _text.Length; i++) {
				GameObject temObj = pool.Spawn (dicGameObject[tempChar[i].ToString()], container.transform);
				if (tempChar[i].ToString() == "," || tempChar[i].ToString() == ".") {
					startMargin.x = startMargin.x - GLYPHS_WIDTH/4 ;
					textWidth += GLYPHS_WIDTH * 2 / 4;
				} else {
					textWidth += GLYPHS_WIDTH;
				}
				temObj.transform.localPosition = startMargin;
				temObj.transform.localScale = Vector3.one;
				if (tempChar[i].ToString() == "," || tempChar[i].ToString() == ".") {
					startMargin.x = startMargin.x - GLYPHS_WIDTH/4 ;
				}
				startMargin.x = startMargin.x+GLYPHS_WIDTH;

			}
			
			float rate = 0;
			container.transform.localScale = Vector3.one;
			// Shrinks uniformly to fit: a textWidth of 170 in a _width of 120 gives a rate of
			// about 0.706 and a textWidth of 120 afterwards; text that already fits keeps a scale
			// of 1.
			if (_width < textWidth) {
				rate = _width / textWidth;
				container.transform.localScale = new Vector3 (rate, rate, 1);
				textWidth = textWidth * rate;
			}
			
			// With a _width of 300 and a textWidth of 170, centre alignment puts the container at
			// x 65 and right alignment at 300 - 170 - 34 = 96; left alignment keeps x at 1.
			if (alignment == AlignmentType.center) {
				Vector3 originPos = container.transform.localPosition;
				originPos.x = (_width - textWidth)/2;
				container.transform.localPosition = originPos;
			} else if (alignment == AlignmentType.right) {
				Vector3 originPos = container.transform.localPosition;
				originPos.x = _width - textWidth - GLYPHS_WIDTH/2;
				container.transform.localPosition = originPos;
			}
			
			// The optional child named Mark sits to the left of the digits, three quarters of its
			// own width before the container's x.
			GameObject Mark = SytaTo.ObjectUtil.Find (gameObject, "Mark", true);
			if (Mark != null) {
				Vector3 Lc = container.transform.localPosition;
				RectTransform GgoRc = Mark.GetComponent<RectTransform>();
				Lc.x = Lc.x -  GgoRc.rect.width * 3 /4;
				Mark.transform.localPosition = Lc;
			}
		}
		
	}

	// 스프라이트를 텍스쳐 1장으로 만들어서 보내주는 매서드
	Texture2D Image2Texture(Sprite sprite)
	{
		// 새로운 텍스쳐 생성
		Texture2D texture = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height, TextureFormat.RGBA32, false);

		// 기존 이미지 픽셀 값 가져오기
		Color[] pixels = sprite.texture.GetPixels(Mathf.FloorToInt(sprite.rect.x), 
		                                          Mathf.FloorToInt(sprite.rect.y), 
		                                          Mathf.FloorToInt(sprite.rect.width), 
		                                          Mathf.FloorToInt(sprite.rect.height));

		// 새로운 텍스쳐에 픽셀 값 입력
		texture.SetPixels(pixels);
		// The result is a standalone RGBA32 copy of the sprite's rect, and the sprite's texture
		// must be readable for the GetPixels above.
		texture.Apply();

		return texture;
	}
	
	// 합쳐진 이미지를 전달해 줄 매서드 ( 최초의 텍스쳐 , 합쳐질 텍스쳐 , 컴마 유무 정보 )
	Texture2D CombineTexture(Texture2D background, Texture2D TodrawLogo, bool comma)
	{
		
		// 합쳐질 텍스쳐 가로크기, 인덱스카운터 변수, 새로만들어질 세로 크기
		int TodrawLogo_width = TodrawLogo.width, tempIndex = 0, height = TodrawLogo.height;
		
		// 오리지날이미지 높이, 새로만들어진 텍스쳐 전체 가로크기
		int background_height = background.height, width = background.width + TodrawLogo_width;
		
		int indexWidth = 0 , addWidth = 0;

		Texture2D texture = null;

		// Without a comma, one column is trimmed on each side of the join: widths of 68 and 68
		// give 134, with x 0 to 66 taken from background and x 67 to 133 from logo columns 1 to
		// 67.
		if ( !comma ) {
			// 컴마가 아닐 경우 빈픽셀 제거
			width = background.width + TodrawLogo_width - 2;
			indexWidth = background.width - 2;
			addWidth = background.width - 2;

			// 새로운 텍스쳐 생성
			texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
		} else {

			width = background.width + TodrawLogo_width;
			indexWidth = background.width;
			addWidth = background.width;

			// 새로운 텍스쳐 생성
			texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
		}





		// 새로운 텍스쳐에 픽셀 값 입력
		for (int y = 0; y < background_height; y++)
			
		{

			// Rows are copied up to background's height, while the new texture takes TodrawLogo's
			// height.
			for (int x = 0; x < width; x++)
				
			{
				// 오리지날 이미지까지만 새로운 픽셀값에 넣어주기 
				if (x <= indexWidth)
					texture.SetPixel(x, y, background.GetPixel(x, y));
				
				// 추가될 이미지 픽셀값 추가
				else
				{
					texture.SetPixel(x, y, TodrawLogo.GetPixel(x-addWidth, y));


				}
			}
		}

		// 적어넣었던 픽셀 데이터 적용 시키기
		texture.Apply();

		// 비워둔 오리지날 이미지 제거
		Destroy(background);
		// Both inputs are destroyed, so the caller must use only the returned texture.
		Destroy(TodrawLogo);

		// 일단 만들어진 텍스쳐 보내주기
		return texture;
		
	}
	
	// 최종 스프라이트 만들어서 전달해 주기
	public Sprite getImageFontSprite(string value)
	{
		initText = string.Empty;
		
		_text = value;
		textWidth = 0;
		
		initContainer ();
		destroyChild ();
		container.transform.localPosition = Vector3.one;

		// 일단 돌면서 텍스쳐만 합쳐 놓기..
		int i = 0;

		char[] tempChar = _text.ToCharArray ();
		Texture2D tempTex = null;
		for (; i < _text.Length; i++) {
			if ( dic == null ) break;
			bool comma = false;
			
			
			if (i == 0) {
				tempTex = Image2Texture (dic [tempChar [i].ToString ()]);
				
			} else {
				// The join counts as a comma join when either side of the seam is ','.
				if (tempChar[i].ToString() == "," || tempChar[i-1].ToString() == ",") {
					comma = true;
				}
				Texture2D text1 = Image2Texture (dic [tempChar [i].ToString ()]);
				if (tempTex != null)
					tempTex = CombineTexture (tempTex, text1, comma);
			}

			
			textWidth += GLYPHS_WIDTH;

		}

		// Pivot (0.5, 0) puts the sprite's origin at its bottom centre.
		Sprite resulte = Sprite.Create (tempTex, new Rect (0, 0, tempTex.width, tempTex.height), new Vector2 (0.5f, 0.0f));

		// 네이밍
		resulte.name = value;

		tempTex = null;
		Destroy (tempTex);

		return resulte;
	}

	/// <summary>
	/// These setters do nothing until initContainer has created the container.
	/// </summary>
	public void SetRectTransform(Vector3 pos, Vector3 scale) {

		if( container != null ) {
			container.transform.localPosition = pos;
			container.transform.localScale = scale;
		}
	}

	public void SetRectPosition(Vector3 pos) {

		if( container != null ) {
			container.transform.localPosition = pos;
		}
	}

	public void SetRectScale(Vector3 scale) {

		if( container != null ) {
			container.transform.localScale = scale;
		}
	}

	
	// Use this for initialization
	void Start () {
		if (initText != string.Empty) {
			text = initText;
		}
	}
	
	CImageFontPool pool;
	// sub functions
	
	public void initContainer() {
		// Runs once: _width is read from this RectTransform on first use, so later size changes
		// are not picked up, and the container, the pool, both glyph dictionaries and one template
		// Image object per glyph that has a sprite are built here.
		if (container == null) {
			RectTransform rect = this.gameObject.GetComponent<RectTransform>();
			_width = rect.rect.width;
			container = new GameObject();
			pool = new CImageFontPool();
			container.transform.SetParent(this.gameObject.transform,false);
			container.name = "_ImageFont_";
			
			pool.setParent(this.gameObject);

			container.transform.localPosition = new Vector3(1, 1, 1);
			container.transform.localScale = new Vector3 (1, 1, 1);
			
			dic = new Dictionary<string, Sprite>();
			dicGameObject = new Dictionary<string, GameObject>();
			for (int i = 0; i < GLYPHS.Length; i++) {
				
				if (list.Count > i ) {
					dic.Add (GLYPHS [i], list [i]);
					
					
					
					GameObject oneObject = new GameObject ();
					Image sImage = oneObject.AddComponent (typeof(Image)) as Image;
					oneObject.name = GLYPHS [i];
					sImage.name = GLYPHS [i];
					sImage.sprite = list [i];
					sImage.SetNativeSize();
					sImage.raycastTarget = false;
					dicGameObject.Add (GLYPHS[i], oneObject);

					oneObject.transform.SetParent (pool.instance.transform);
					
					pool.AddPoolItem (oneObject, 0);
					
					
				}
			}
			
			pool.CreateStartupPoolsImage();
		}
	}
	
	public void destroyChild() {
		
		if (container == null) {
			return;
		}
		int childCount = container.transform.childCount;
		
		// childCount is read once and child 0 is taken on every pass, so each pass reaches the
		// next child only after Unspawn has moved the previous one out of container.
		for (int i = 0; i < childCount; i++) {
			pool.Unspawn(container.transform.GetChild(0).gameObject);
		}
	}

	// 숫자 변화하기
	Tweener tweener;
	double fCurrent;

	/// <summary>
	/// Completing the tween runs End, which shows the target and notifies the receiver; the counter
	/// is then zeroed without redrawing the text.
	/// </summary>
	public void Reset() {
		if( tweener != null ) {
			tweener.Complete ();
		}

		fCurrent = 0;
	}

	/// <summary>
	/// The tween starts from the current fCurrent, so successive calls count on from wherever the
	/// last one ended; ChangeTo(2500) from 0 redraws the text on every update for 1.5 seconds.
	/// </summary>
	public void ChangeTo(double target, float duration=1.5f) {
		
		if (tweener != null) {
			tweener.Complete ();
		}

		bInChange = true;
		
		tweener = DOTween.To (() => fCurrent, 
		                              x => fCurrent = x, target, duration)
							.OnUpdate (() => {UpdateData(fCurrent);})
							.OnComplete (() => {this.End();});

	}

	bool bInChange = false;

	void End() {
		
		bInChange = false;
		
		if (fCurrent == 0) {
			text = "0";
		}
		else{
			// "##,###" with the invariant culture groups thousands and rounds fractions, so
			// 1234567.6 gives "1,234,568"; 0 would format as an empty string, hence the "0"
			// branch.
			text = fCurrent.ToString("##,###", CultureInfo.InvariantCulture);
		}
		
		if (m_EventTarget != null) {
			m_EventTarget.SendMessage (m_EventFunction, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void UpdateData(double f)
	{

		// Updates that arrive outside a ChangeTo run are ignored.
		if (!bInChange)
			return;

		if (fCurrent == 0) {
			text = "0";
		}
		else{
			text = fCurrent.ToString("##,###", CultureInfo.InvariantCulture);

		}
	}

	
	GameObject m_EventTarget;
	string m_EventFunction;
	
	/// <summary>
	/// After each tween ends, End calls functionName on target through SendMessage;
	/// DontRequireReceiver means no error when the target has no such method.
	/// </summary>
	public void SetReceiver (GameObject target, string functionName) {
		
		m_EventTarget = target;
		m_EventFunction = functionName;
		
	}
}
