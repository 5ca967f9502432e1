/*
 * Shows a paged paytable whose page images are downloaded at startup, and closes it on a click
 * outside its background. Start registers the single static instance, hides the object and
 * requests one image per name in images for the page at the same index. LoadImage counts
 * successful loads and marks the table ready once all have arrived. The static Show, Next, Prev
 * and PayTableHide calls all act on that instance.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace SytaTo.Slot{
	public class CPaytable : MonoBehaviour {
		public bool isShowPossible = false;
		private static CPaytable instance;
		public int completeCnt = 0;

		public List<GameObject>	pages = new List<GameObject>();
		public List<string> 		images = new List<string>();

		public Image				Dialog;

		private int Page;

		private Camera ca;

		void Start(){
			instance = this;
			gameObject.SetActive(false);
	
			foreach (Camera obj in Camera.allCameras) {
				if(obj.name == "PaytableCamera") {
					ca = obj;
					break;
				}
			}

			for(int i=0;i<images.Count;i++) {
				var url = string.Format("{0}/images/paytable/{1}.png", CGameManager.Instance.CDN_URL, images[i]);
				var image = pages[i].GetComponent<Image> ();
				if (image != null) {
					Color32 tmpColor = image.color;
					// A page stays transparent until its texture arrives; pages must have at least
					// as many entries as images.
					image.color = new Color32 (tmpColor.r, tmpColor.g, tmpColor.b, 0);
					CImageManager.Instance.LoadNormalImage (url, image, LoadImage);
				}

			}
		}

		void LoadImage (string url, Image target, Texture2D texture)
		{
			// A failed load leaves the page transparent and is not counted, so isShowPossible
			// stays false.
			if (texture != null && target != null) {
				Color32 tmpColor = target.color;
				target.color = new Color32 (tmpColor.r, tmpColor.g, tmpColor.b, 255);
				target.overrideSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				completeCnt++;
				if(images.Count == completeCnt) {
					isShowPossible = true;
				}
			}
		}

		void Update()
		{
			Ray ray = ca.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit = new RaycastHit ();
			// Runs only while the object is active; a held left-button press whose ray hits any
			// collider other than "PayBG" closes the table.
			if (Input.GetMouseButton (0) && Physics.Raycast (ray, out hit)) {
				if(hit.transform.gameObject.name != "PayBG") {
					Hide();
				}
			}
		}

		public virtual void Hide(){
			SoundPlayer.Instance.SoundPlayByName( "CommonButtonClick", 0.0f);
			gameObject.SetActive(false);
			CGame.Instance.closePayTables();
		}

		public void ImageShow(int index){
			Page = index;
			// Wraps around: one past the last page shows page 0, and -1 shows the last page.
			if(Page >= pages.Count) Page = 0;
			if(Page < 0) Page = pages.Count-1;
			UpdateUI();
		}

		public void UpdateUI(){
			for(int i=0;i<pages.Count;i++){
				if(Page == i) pages[i].SetActive(true);
				else		pages[i].SetActive(false);
			}
		}

		public virtual void _Show(){
			ImageShow(0);
			gameObject.SetActive(true);
		}
		static public void Show(){
			instance._Show();
		}

		static public void Next(){
			instance.ImageShow(instance.Page+1);
		}

		static public void Prev(){
			instance.ImageShow(instance.Page-1);
		}

		static public void PayTableHide(){
			instance.Hide();
		}

		static public bool IsShowPossible(){
			if (instance == null)
				return false;
			return instance.isShowPossible;
		}
	}
}
