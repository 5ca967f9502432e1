/*
 * Renders a numeric string as a row of UI Image children, one sprite per character, under a
 * container GameObject, or alternatively stitches the glyph sprites into a single texture-backed
 * Sprite. Glyph sprites come from list and are paired by index with GLYPHS into dic the first time
 * initContainer runs. Setting text rebuilds the children, shrinks the container to fit the
 * RectTransform width and aligns it. ChangeTo tweens a double with DOTween and rewrites text on
 * every update. When the tween completes, it writes the final value and notifies an optional
 * receiver through SendMessage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;


public class ImageFontNonPool : MonoBehaviour {
	public ImgaeAlignmentType alignment = ImgaeAlignmentType.center;
	public List<Sprite> list = new List<Sprite>();
	public Dictionary<string, Sprite> dic;
	/// <summary>
	/// Index i of GLYPHS is paired with list[i]. A character must be a key here to be drawn, and a
	/// repeated entry would make the dictionary Add in initContainer throw.
	/// </summary>
	public string[] GLYPHS = {"0","1", "2", "3", "4" ,"5", "6", "7", "8", "9", ","};
	/// <summary>
	/// Horizontal advance per glyph in container units; commas and periods advance half of it. The
	/// sprites themselves keep their native size.
	/// </summary>
	public int GLYPHS_WIDTH = 68;
	public int GLYPHS_HEIGHT = 130;
	public GameObject container;
	/// <summary>
	/// Applied once in Start when non-empty; any assignment to text clears it.
	/// </summary>
	public string initText = string.Empty;

	public string text {
		get {
			return _text;
		}
		set {
			initText = string.Empty;
			_text = value;
			textWidth = 0f;
			// Refreshes _width and builds container and dic on first use. Old children go through
			// Destroy, which Unity defers to the end of the frame.
			initContainer ();
			destroyChild ();
			container.transform.localPosition = Vector3.one;
			// The first glyph is centred half an advance in: 68 / 2 = 34 with the defaults, using
			// integer division.
			Vector3 pos = new Vector3 (GLYPHS_WIDTH / 2, 0);
			char[] ch = _text.ToCharArray ();
			for (int i = 0; i < _text.Length; i++) {
				GameObject go = new GameObject ();
				Image image = go.AddComponent (typeof(Image))as Image;
				image.name = ch[i].ToString();
				if(dic == null)
					break;
				// Throws if the character is not a key of dic.
				image.sprite = dic [ch [i].ToString ()];
				image.SetNativeSize ();
				image.raycastTarget = false;
				go.transform.SetParent (container.transform);
				// Commas and periods take half an advance: the cursor steps back a quarter before
				// and after placing them. With defaults, "1,2" puts 1 at 34, the comma at 85 and 2
				// at 136, for a textWidth of 68 + 34 + 68 = 170.
				if (ch [i].ToString () == "," || ch [i].ToString () == ".") {
					pos.x = pos.x - GLYPHS_WIDTH/4;
					textWidth += GLYPHS_WIDTH * 2 / 4;
				} else {
					textWidth += GLYPHS_WIDTH;
				}
				go.transform.localPosition = pos;
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.Euler (Vector3.zero);

				if (ch [i].ToString () == "," || ch [i].ToString () == ".") {
					pos.x = pos.x - GLYPHS_WIDTH/4;
				}

				pos.x = pos.x + GLYPHS_WIDTH;
			}

			float scale = 0f;
			container.transform.localScale = Vector3.one;
			// Shrinks uniformly only when the run is wider than the RectTransform. For example,
			// _width 136 and textWidth 170 give scale 0.8, after which textWidth equals _width;
			// narrower text keeps scale 1.
			if (_width < textWidth) {
				scale = _width / textWidth;
				container.transform.localScale = new Vector3(scale ,scale,1);

				textWidth = textWidth*scale;
			}

			// Any other alignment leaves the container at x = 1 from the reset above.
			if (alignment == ImgaeAlignmentType.center) {
				Vector3 localPos = container.transform.localPosition;
				localPos.x = (_width-textWidth) / 2;
				container.transform.localPosition = localPos;
			} else if(alignment == ImgaeAlignmentType.right){
				Vector3 localPos = container.transform.localPosition;
				// With defaults, _width 300 and textWidth 170 give x = 300 - 170 - 34 = 96.
				localPos.x = _width-textWidth-GLYPHS_WIDTH/2;
				container.transform.localPosition = localPos;
			}


			// An optional child named Mark is moved to the container's position, shifted left by
			// three quarters of its own rect width.
			GameObject mark= SytaTo.ObjectUtil.Find(this.gameObject,"Mark",true);
			if (mark != null) {
				Vector3 containPos = container.transform.localPosition;
				RectTransform markTransform = mark.GetComponent<RectTransform> ();
				containPos.x = containPos.x - markTransform.rect.width * 3 / 4;
				mark.transform.localPosition = containPos;
			}
		}
	}

	/// <summary>
	/// Copies pixels from sprite.rect's position in the texture, so the
	/// source texture must be readable.
	/// </summary>
	private Texture2D Image2Texture(Sprite sprite){
		// The copy is RGBA32 without mipmaps; Apply uploads the copied pixels so the texture can
		// be used.
		Texture2D texture2D = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height, TextureFormat.RGBA32, false);
		Color[] pixels                 = sprite.texture.GetPixels(
			Mathf.FloorToInt(sprite.rect.x), 
			Mathf.FloorToInt(sprite.rect.y), 
			Mathf.FloorToInt(sprite.rect.width), 
			Mathf.FloorToInt(sprite.rect.height)
		);

		texture2D.SetPixels(pixels);
		texture2D.Apply();
		return texture2D;
	}
	/// <summary>
	/// Joins two glyph textures side by side into a new texture and destroys both inputs, so
	/// callers must keep only the returned one. The result takes the right image's height, and only
	/// rows below the left image's height are written.
	/// </summary>
	private Texture2D CombineTexture(Texture2D background, Texture2D TodrawLogo, bool comma){
		int logoWidth = TodrawLogo.width;
		int logoHeight = TodrawLogo.height;
		int backgroundHeight = background.height;
		int newImageWidth = background.width + logoWidth;;
		int limit = 0;
		int w = 0;

		Texture2D newImage = null;
		if (!comma) {
			// Without a comma on either side, the join is two pixels tighter. With 68-wide inputs
			// the result is 134 wide: columns 0 to 66 come from background, and columns 67 to 133
			// come from TodrawLogo columns 1 to 67.
			newImageWidth = background.width + logoWidth-2;
			limit = background.width-2;
			w = background.width-2;
			newImage = new Texture2D(newImageWidth, logoHeight, TextureFormat.RGBA32, false);
		} else {
			// Next to a comma the widths simply add, and TodrawLogo's column 1 lands at
			// background.width + 1.
			newImageWidth = background.width + logoWidth;
			limit = background.width;
			w = background.width;
			newImage = new Texture2D(newImageWidth, logoHeight, TextureFormat.RGBA32, false);
		}
			
		//Copy bg image pixels to new image
		for (int y = 0; y < backgroundHeight; y++) {
			for (int x = 0; x < newImageWidth; x++) {
				if (x <= limit) {
					newImage.SetPixel (x, y, background.GetPixel (x, y));
				} else {
					newImage.SetPixel (x, y, TodrawLogo.GetPixel (x-w, y));
				}
			}
		}

		//Apply all SetPixel changes
		newImage.Apply ();
		Destroy (background);
		Destroy (TodrawLogo);
		return newImage;
	}

	/// <summary>
	/// Builds one Sprite instead of child Images: each glyph is copied out by Image2Texture and
	/// folded left to right into sumTexture through CombineTexture. It shares the text setter's
	/// setup, so existing children are destroyed and initText is cleared, but nothing new is placed
	/// in the container.
	/// </summary>
	public Sprite getImageFontSprite(string value){
		initText = string.Empty;
		_text = value;
		textWidth = 0f;
		initContainer ();
		destroyChild ();

		container.transform.localPosition = Vector3.one;
		Vector3 pos = new Vector3 (GLYPHS_WIDTH / 2, 0);
		char[] ch = _text.ToCharArray ();
		Texture2D sumTexture = null;

		for (int i = 0; i < _text.Length; i++) {
			if (dic == null)
				break;

			bool comma = false;

			// comma is set when this or the previous character is ',', giving the untrimmed join
			// on both sides of a comma.
			if(i == 0){
				sumTexture = Image2Texture (dic [ch [i].ToString ()]);
			}else{
				if (ch [i].ToString () == ",") {
					comma = true;
				}else if(ch[i-1].ToString() == ","){
					comma = true;
				}

				Texture2D textureTemp = Image2Texture (dic [ch [i].ToString ()]);
				if(sumTexture != null)
					sumTexture = CombineTexture (sumTexture, textureTemp,comma);
			}

			textWidth += GLYPHS_WIDTH;
		}

		// Pivot (0.5, 0) puts the sprite's origin at its bottom centre.
		Sprite resSprite =  Sprite.Create (sumTexture, new Rect (0,0,sumTexture.width,sumTexture.height), new Vector2 (0.5f,0));
		resSprite.name = value;
		sumTexture = null;
		Destroy (sumTexture);
		return resSprite;
	}	

	/// <summary>
	/// These setters act only once container exists, that is, after initContainer has run.
	/// </summary>
	public void SetRectTransform(Vector3 pos,Vector3 scale){
		if(container != null){
			container.transform.localPosition = pos;
			container.transform.localScale = scale;
		}
	}
	public void SetRectPosition(Vector3 pos){
		if(container != null){
			container.transform.localPosition = pos;
		}
	}
	public void SetRectScale(Vector3 scale){
		if(container != null){
			container.transform.localScale = scale;
		}
	}

	/// <summary>
	/// Draws a value assigned before the component started, for example from the inspector.
	/// </summary>
	void Start(){
		if (initText != string.Empty) {
			text = initText;
		}
	}

	/// <summary>
	/// _width is refreshed on every call, but container and dic are built only while container is
	/// null. List entries beyond GLYPHS.Length are ignored, and missing ones leave those glyphs out
	/// of dic.
	/// </summary>
	public void initContainer(){
		RectTransform rectTransform = gameObject.GetComponent <RectTransform> ();
		_width = rectTransform.rect.width;
		if (container == null) {
			container = new GameObject ();
			container.transform.SetParent (gameObject.transform, false);
			container.name = "_ImageFontNonPool_";
			container.transform.localPosition = new Vector3 (1, 1, 1);
			container.transform.localScale = new Vector3 (1, 1, 1);
			dic = new Dictionary<string, Sprite> ();
			for (int i = 0; i < GLYPHS.Length; i++) {
				if(list.Count > i)	
					dic.Add(GLYPHS[i],list[i]);
			}
		}
	}
	public void destroyChild(){
		if (container == null)
			return;
		foreach (Transform go in container.transform) {
			Destroy (go.gameObject);
		}
	}

	/// <summary>
	/// Completing the running tween fires its OnComplete, so End draws the tween's target before
	/// fCurrent drops to 0; text is not redrawn for the zero.
	/// </summary>
	public void Reset()
	{
		if(tweener != null)
			tweener.Complete ();
		fCurrent = 0;
	}

	/// <summary>
	/// A running tween is completed first, jumping to its target, so the new tween starts from that
	/// value. Each update redraws text through UpdateData, and completion calls End.
	/// </summary>
	public void ChangeTo(double target, float duration = 1.5f)
	{
		if (tweener != null) {
			tweener.Complete ();
		}
		bInChange = true;
		tweener = DOTween.To (() => fCurrent, x => fCurrent = x, target, duration) .OnUpdate (() => {
			UpdateData (fCurrent);
		}).OnComplete (() => {
			End();
		});
	}
	void End()
	{
		bInChange = false;

		// The "##,###" format prints nothing for zero, hence the explicit "0". Other values are
		// rounded to whole numbers with comma grouping, e.g. 1234567.4 becomes "1,234,567".
		if( fCurrent == 0.0f )
		{
			text = "0";
		}
		else
		{
			text = fCurrent.ToString("##,###", CultureInfo.InvariantCulture);
		}
		if (m_EventTarget != null){
			// DontRequireReceiver means no error is raised when the target has no such method.
			m_EventTarget.SendMessage(m_EventFunction, SendMessageOptions.DontRequireReceiver);
		}
	}
	/// <summary>
	/// Ignores f and formats fCurrent instead; outside a running ChangeTo it does nothing.
	/// </summary>
	public void UpdateData( double f )
	{
		if( !bInChange )
			return;

		if( fCurrent == 0 )
		{
			text = "0";
		}
		else
		{
			text = fCurrent.ToString("##,###", CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Sets the GameObject and method name that End notifies after each completed ChangeTo.
	/// </summary>
	public void SetReceiver(GameObject target, string functionName)
	{
		m_EventTarget = target;
		m_EventFunction = functionName;
	}

	/// <summary>
	/// Width of this object's RectTransform, read by initContainer.
	/// </summary>
	private float _width;
	private string _text;
	/// <summary>
	/// Sum of glyph advances from the last text assignment, scaled down with the container when it
	/// overflows _width.
	/// </summary>
	private float textWidth;
	private GameObject m_EventTarget;
	private string m_EventFunction;
	private Tweener tweener;
	/// <summary>
	/// Value animated by tweener; starts at 0 and is set back to 0 by Reset.
	/// </summary>
	private double fCurrent;
	/// <summary>
	/// True only between ChangeTo and End, gating UpdateData.
	/// </summary>
	private bool bInChange;
}
