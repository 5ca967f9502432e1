/*
 * Popup that shows a collected gift's coin amount and user count. On close it sets the top-scene
 * coin balance to the stored total.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using VelbeVex;

namespace SytaTo {
  public class CollectGiftLayer : CPopupLayer {
    Text _users = null;
    ImageFont _paycoin = null;
    long _usercoin = 0;

    public void SetData(long usercoin, long paycoin, int users) {
      Init();
      _usercoin = usercoin;
      _users.text = string.Format("{0}", users);
      // "##,###" groups thousands, so 1234567 becomes "1,234,567", but 0 gives an empty string.
      _paycoin.text = string.Format("{0:##,###}", paycoin);
    }

    private void Init() {
      Button btnCollect = ObjectUtil.Find(gameObject, "BT_Collect").GetComponent<Button>();
      btnCollect.onClick.AddListener(OnButtonClose);
      
      _users = ObjectUtil.Find(gameObject, "GiftValue").GetComponent<Text>();
      _paycoin = ObjectUtil.Find(gameObject, "Num").GetComponent<ImageFont>();
    }

    /// <summary>
    /// Closing runs in this order: sound, balance, hide, notify OnActivatedFromBack, then destroy
    /// when _selfDestroy is set.
    /// </summary>
    public override void OnButtonClose() {
      SoundPlayer.Instance.SoundPlayByName("CommonButtonClick"); 

      CTopScene.Instance.SetCoinBalance((double)_usercoin, 0);
      this.gameObject.SetActive(false);

      if(OnActivatedFromBack != null) {
        OnActivatedFromBack();
      }

      if (_selfDestroy) {
        DestroyObject(this.gameObject);
      }
    }

  }
}
