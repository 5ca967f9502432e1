/*
 * Renders one inbox gift row and handles its buttons. CInboxTableView creates the cell and calls
 * Initialize once to find the child widgets under "inboxCell". It then calls SetData each time the
 * row is filled, which paints a striped background and fills one of two panels by gift category:
 * free coins, payment or a mystery reward. Collect and Claim send a "claim" request through
 * CWebProtocol; okWebCallback removes the gift and has the parent refresh the list, badge and
 * balance, while errWebCallback re-enables the buttons. Mystery buttons instead remove the gift
 * locally and open a popup for that reward.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SytaTo {
  public class CInboxTableCell : TableViewCell {
    /// <summary>
    /// Widget references for two alternative panels: the coins panel (name, amount, Collect or
    /// mystery button) and the texts panel (name, text, Claim or mystery button). Each SetGift*
    /// method shows at most one of them.
    /// </summary>
    public class CInboxUI {
      public Image bg;
      public Image profile;
      public GameObject coins;
      public Text coinName;
      public Text coinContent;
      public Button btnCollect;
      public Button btnMysteryCoins;

      public GameObject txts;
      public Text txtName;
      public Text txtContent;
      public Button btnClaim;
      public Button btnMysteryTexts;
    }

    /// <summary>
    /// Image paths appended to CGameManager.Instance.CDN_URL to form the profile picture URL.
    /// Free-coin and payment gifts use the admin image, and each mystery kind has its own.
    /// </summary>
    private const string ADMIN_URL         = "/images/lobby/SytaToAdmin.png";

    private const string MYSTERY_DEAL_URL  = "/images/lobby/SytaToProfile04.png";
    private const string MYSTERY_LEVEL_URL = "/images/lobby/SytaToProfile05.png";
    private const string MYSTERY_MULTI_URL = "/images/lobby/SytaToProfile06.png";

    private GameObject _inboxCell;
    private CInboxUI _inboxUI;
    private CInboxTableView _parent;
    private bool _initialize = false;

    /// <summary>
    /// Serializable so Unity can serialize the event and its listeners can be set in the Inspector.
    /// </summary>
    [Serializable]
    public class CellHeightChangedEvent: UnityEvent<int, float> {
    }

    public CellHeightChangedEvent onCellHeightChanged;

    /// <summary>
    /// Finds widgets by name beneath "inboxCell", the prefab copy that CInboxTableView.AddTableCell
    /// places under the template cell. Every button starts hidden yet enabled and interactable, and
    /// both panels start hidden, so nothing shows until SetData picks a panel. If "inboxCell" is
    /// missing, _initialize still becomes true, but SetData returns early because _inboxCell is
    /// null.
    /// </summary>
    public void Initialize(CInboxTableView parent) {
      _parent = parent;

      _inboxCell = ObjectUtil.Find(gameObject, "inboxCell");
      if (_inboxCell != null) {
        _inboxUI = new CInboxUI();
        _inboxUI.bg = ObjectUtil.Find(_inboxCell, "BG").GetComponent<Image>();

        GameObject profile = ObjectUtil.Find(_inboxCell, "Profile");
        GameObject mask = ObjectUtil.Find(profile, "Mask");
        _inboxUI.profile = ObjectUtil.Find(mask, "Profile").GetComponent<Image>();

        _inboxUI.coins = ObjectUtil.Find(_inboxCell, "Coins");
        _inboxUI.coinName = ObjectUtil.Find(_inboxUI.coins, "Name").GetComponent<Text>();

        GameObject money = ObjectUtil.Find(_inboxUI.coins, "Money");
        _inboxUI.coinContent = ObjectUtil.Find(money, "Value").GetComponent<Text>();

        _inboxUI.btnCollect = ObjectUtil.Find(_inboxUI.coins, "CollectBtn").GetComponent<Button>();
        _inboxUI.btnCollect.gameObject.SetActive(false);
        _inboxUI.btnCollect.enabled = true;
        _inboxUI.btnCollect.interactable = true;

        _inboxUI.btnMysteryCoins = ObjectUtil.Find(_inboxUI.coins, "MysteryBtn").GetComponent<Button>();
        _inboxUI.btnMysteryCoins.gameObject.SetActive(false);
        _inboxUI.btnMysteryCoins.enabled = true;
        _inboxUI.btnMysteryCoins.interactable = true;

        _inboxUI.txts = ObjectUtil.Find(_inboxCell, "Texts");
        _inboxUI.txtName = ObjectUtil.Find(_inboxUI.txts, "Name").GetComponent<Text>();
        _inboxUI.txtContent = ObjectUtil.Find(_inboxUI.txts, "TextBottom").GetComponent<Text>();

        _inboxUI.btnClaim = ObjectUtil.Find(_inboxUI.txts, "ClaimBtn").GetComponent<Button>();
        _inboxUI.btnClaim.gameObject.SetActive(false);
        _inboxUI.btnClaim.enabled = true;
        _inboxUI.btnClaim.interactable = true;

        _inboxUI.btnMysteryTexts = ObjectUtil.Find(_inboxUI.txts, "MysteryBtn").GetComponent<Button>();
        _inboxUI.btnMysteryTexts.gameObject.SetActive(false);
        _inboxUI.btnMysteryTexts.enabled = true;
        _inboxUI.btnMysteryTexts.interactable = true;

        _inboxUI.coins.SetActive(false);
        _inboxUI.txts.SetActive(false);
      }

      _initialize = true;
    }

    public void SetData(SevenGift inboxGift) {
      if (!_initialize || _inboxCell == null) {
        return;
      }

      // Hide first so that a null gift leaves the row blank, since the table hands out reused
      // cells.
      _inboxCell.SetActive(false);
      if (inboxGift != null && _inboxCell != null) {
        _inboxCell.SetActive(true);
        // Alternating stripes come from the row index that CInboxTableView writes onto the gift:
        // rows 0, 2 and 4 get (61, 0, 112), and rows 1, 3 and 5 get (39, 0, 65).
        if (inboxGift.row % 2 == 0) {
          _inboxUI.bg.color = new Color32(61, 0, 112, 255);
        }
        else {
          _inboxUI.bg.color = new Color32(39, 0, 65, 255);
        }

        if (inboxGift.cat == "freecoin") {
          SetGiftFreeCoin(inboxGift);
        }
        else if (inboxGift.cat == "payment") {
          SetGiftPayment(inboxGift);
        }
        else if (inboxGift.cat == "mystery") {
          SetGiftMystery(inboxGift);
        }

      }
    }

    /// <summary>
    /// Chooses the layout by reward kind in a fixed order. A deal is tested on productid and uses
    /// the coins panel; a level booster or multiplier is tested on sub and uses the texts panel. If
    /// none matches, both panels stay hidden and no image is requested. Each branch swaps the
    /// ordinary Collect or Claim button for the mystery button, whose listener passes the whole
    /// gift to OnMysteryInbox.
    /// </summary>
    void SetGiftMystery(SevenGift inboxGift) {
      _inboxUI.coins.SetActive(false);
      _inboxUI.txts.SetActive(false);

      if (LobbyMysteryRewardType.IsDeal(inboxGift.productid)) {
        CImageManager.Instance.LoadNormalImage(CGameManager.Instance.CDN_URL + MYSTERY_DEAL_URL, _inboxUI.profile, LoadImage);
        _inboxUI.coins.SetActive(true);

        // <super special deal$359.9> or <super special cash drop$359.9>
        string[] contentNames = inboxGift.title.Split("$".ToCharArray());
        string coinName = string.Empty;
        string coinPrice = string.Empty;
        // Splitting "super special deal$359.9" on '$' gives ["super special deal", "359.9"], so
        // the name shows in cyan followed by "$359.9" in yellow. A title without '$' yields one
        // element, so the fixed name and the price from GetDealPrice are used instead. Text after
        // a second '$' is dropped.
        if (contentNames != null && contentNames.Length > 1) {
          coinName = contentNames[0];
          coinPrice = contentNames[1];
        } 
        else {
          coinName = "SUPER SPECIAL DEAL";
          coinPrice = LobbyMysteryRewardType.GetDealPrice(inboxGift.productid);
        }
        
        _inboxUI.coinName.text = string.Format("<color=#00fcff>{0} </color><color=#FFEC00FF> ${1}</color>", coinName, coinPrice);

        string remainTime = TimeUtil.GetDueDate(inboxGift.remain);
        _inboxUI.coinContent.text = string.Format("{0} <color=#AFAFAFFF><size=25>  / {1}</size></color>", inboxGift.content, remainTime);

        _inboxUI.btnCollect.onClick.RemoveAllListeners();
        _inboxUI.btnCollect.gameObject.SetActive(false);

        _inboxUI.btnMysteryCoins.gameObject.SetActive(true);
        _inboxUI.btnMysteryCoins.onClick.RemoveAllListeners();
        _inboxUI.btnMysteryCoins.onClick.AddListener(() => OnMysteryInbox(inboxGift));
        _inboxUI.btnMysteryCoins.enabled = true;
        _inboxUI.btnMysteryCoins.interactable = true;
      }
      else if (LobbyMysteryRewardType.IsLevelBooster(inboxGift.sub)) {
        CImageManager.Instance.LoadNormalImage(CGameManager.Instance.CDN_URL + MYSTERY_LEVEL_URL, _inboxUI.profile, LoadImage);
        _inboxUI.txts.SetActive(true);
        _inboxUI.txtName.text = string.Format("<color=#00fcff>{0}</color>", inboxGift.title);

        string remainTime = TimeUtil.GetDueDate(inboxGift.remain);
        _inboxUI.txtContent.text = string.Format("{0} <color=#AFAFAFFF><size=23>  / {1}</size></color>", inboxGift.content, remainTime);

        _inboxUI.btnClaim.onClick.RemoveAllListeners();
        _inboxUI.btnClaim.gameObject.SetActive(false);

        _inboxUI.btnMysteryTexts.gameObject.SetActive(true);
        _inboxUI.btnMysteryTexts.onClick.RemoveAllListeners();
        _inboxUI.btnMysteryTexts.onClick.AddListener(() => OnMysteryInbox(inboxGift));
        _inboxUI.btnMysteryTexts.enabled = true;
        _inboxUI.btnMysteryTexts.interactable = true;
      }
      else if (LobbyMysteryRewardType.IsMultiplier(inboxGift.sub)) {
        CImageManager.Instance.LoadNormalImage(CGameManager.Instance.CDN_URL + MYSTERY_MULTI_URL, _inboxUI.profile, LoadImage);
        _inboxUI.txts.SetActive(true);
        _inboxUI.txtName.text = string.Format("<color=#00fcff>{0}</color>", inboxGift.title);

        string remainTime = TimeUtil.GetDueDate(inboxGift.remain);
        _inboxUI.txtContent.text = string.Format("{0} <color=#AFAFAFFF><size=23>  / {1}</size></color>", inboxGift.content, remainTime);

        _inboxUI.btnClaim.onClick.RemoveAllListeners();
        _inboxUI.btnClaim.gameObject.SetActive(false);

        _inboxUI.btnMysteryTexts.gameObject.SetActive(true);
        _inboxUI.btnMysteryTexts.onClick.RemoveAllListeners();
        _inboxUI.btnMysteryTexts.onClick.AddListener(() => OnMysteryInbox(inboxGift));
        _inboxUI.btnMysteryTexts.enabled = true;
        _inboxUI.btnMysteryTexts.interactable = true;
      }
    }
   
    /// <summary>
    /// Disables both mystery buttons so a second tap does nothing; SetData re-enables them when the
    /// cell is next filled with a mystery gift. The gift is removed from GiftManager and the list
    /// and badge are refreshed before the gift layer closes, with no server request here. The
    /// reward checks run in the same order as in SetGiftMystery, so the popup matches the layout
    /// the row showed.
    /// </summary>
    void OnMysteryInbox(SevenGift inboxGift) {
      _inboxUI.btnMysteryCoins.enabled = false;
      _inboxUI.btnMysteryTexts.enabled = false;

      // local content update, Remove Gift cell
      GiftManager.Instance.RemoveSevenGift(inboxGift.inboxid);
      _parent.RefreshTableView();
      _parent.RefreshNewBadge();
      _parent.CloseGiftLayer();

      if (LobbyMysteryRewardType.IsDeal(inboxGift.productid)) {
        CMysteryDealLayer mysteryDealLayer = CPopupManager.Instance.CreateMysteryDealPopup(CTopScene.Instance.PopUI);
        mysteryDealLayer.Init(inboxGift.slotid, inboxGift.productid, inboxGift.sub, inboxGift.remain, true, false);
        // The popup takes its lobby scene from _parent.GiftLayer, so SetGiftLayer must have been
        // called on the table first.
        mysteryDealLayer.SetLobbyScene(_parent.GiftLayer.LobbyScene);
        mysteryDealLayer.Show(CTopScene.Instance.PopUI);
      }
      else if (LobbyMysteryRewardType.IsLevelBooster(inboxGift.sub)) {
        CLevelBoosterLayer levelBoosterLayer = CPopupManager.Instance.CreateLevelBoosterPopup(CTopScene.Instance.PopUI);
        levelBoosterLayer.Init(inboxGift.slotid, inboxGift.sub, inboxGift.remain, true);
        levelBoosterLayer.SetLobbyScene(_parent.GiftLayer.LobbyScene);
        levelBoosterLayer.Show(CTopScene.Instance.PopUI);
      }
      else if (LobbyMysteryRewardType.IsMultiplier(inboxGift.sub)) {
        CMysteryMultiplierLayer mysteryMultiplierLayer = CPopupManager.Instance.CreateMysteryMultiplierPopup(CTopScene.Instance.PopUI);
        mysteryMultiplierLayer.Init(inboxGift.slotid, inboxGift.sub, inboxGift.remain, true);
        mysteryMultiplierLayer.SetLobbyScene(_parent.GiftLayer.LobbyScene);
        mysteryMultiplierLayer.Show(CTopScene.Instance.PopUI);
      }
    }

    /// <summary>
    /// Free-coin gifts use the coins panel with the admin picture. Only the "clicker" and "merge"
    /// subs send an analytics event, passing the pay amount; the other listed subs take no action.
    /// </summary>
    void SetGiftFreeCoin(SevenGift inboxGift) {
      _inboxUI.coins.SetActive(true);
      _inboxUI.txts.SetActive(false);

      CImageManager.Instance.LoadNormalImage(CGameManager.Instance.CDN_URL + ADMIN_URL, _inboxUI.profile, LoadImage);

      if (inboxGift.sub == "clicker") {
        AppLogEvent.Instance.FreeCoinClickerEvent(inboxGift.pay);
      }
      else if (inboxGift.sub == "apppage") {
      }
      else if (inboxGift.sub == "merge") {
        AppLogEvent.Instance.FreeCoinMergeEvent(inboxGift.pay);
      }
      else if (inboxGift.sub == "admin") {
      }
      else if(inboxGift.sub == "wheel") {

      }
      else if(inboxGift.sub == "ttl") {

      }
      else if(inboxGift.sub == "mobilepush") {
      }
      else if(inboxGift.sub == "welcome") {
      }

      _inboxUI.coinName.text = string.Format("{0}", inboxGift.content);

      string remainTime = TimeUtil.GetDueDate(inboxGift.remain);
      // "##,##0" groups thousands and keeps at least one digit: a pay of 12500 shows as "12,500"
      // and 0 as "0", followed by the due date in small grey text.
      _inboxUI.coinContent.text = string.Format("{0:##,##0} <color=#AFAFAFFF><size=25>  / {1} </size></color>", inboxGift.pay, remainTime);

      _inboxUI.btnMysteryCoins.gameObject.SetActive(false);

      _inboxUI.btnCollect.gameObject.SetActive(true);
      _inboxUI.btnCollect.onClick.RemoveAllListeners();
      _inboxUI.btnCollect.onClick.AddListener(() => OnCollectInbox(inboxGift.inboxid));
      _inboxUI.btnCollect.enabled = true;
      _inboxUI.btnCollect.interactable = true;
    }

    /// <summary>
    /// Payment gifts use the texts panel with a fixed heading and the gift's content as the body.
    /// Their Claim button sends the same request as Collect.
    /// </summary>
    void SetGiftPayment(SevenGift inboxGift) {
      _inboxUI.coins.SetActive(false);
      _inboxUI.txts.SetActive(true);

      CImageManager.Instance.LoadNormalImage(CGameManager.Instance.CDN_URL + ADMIN_URL, _inboxUI.profile, LoadImage);
      if (inboxGift.sub == "purchased") {
      }
      
      _inboxUI.txtName.text = string.Format("Your missing purchased Daily Spin.");
      _inboxUI.txtContent.text = string.Format("{0}", inboxGift.content);

      _inboxUI.btnMysteryTexts.gameObject.SetActive(false);

      _inboxUI.btnClaim.gameObject.SetActive(true);
      _inboxUI.btnClaim.onClick.RemoveAllListeners();
      _inboxUI.btnClaim.onClick.AddListener(() => OnClaimInbox(inboxGift.inboxid));
      _inboxUI.btnClaim.enabled = true;
      _inboxUI.btnClaim.interactable = true;
    }

    /// <summary>
    /// Success path shared by Collect and Claim. An invalid parsed result returns with nothing
    /// changed. Otherwise the id taken from the response, not from the button, is removed from
    /// GiftManager and the table reloads. The coin balance is set to the returned usercoin only
    /// when paycoin is positive.
    /// </summary>
    private void okWebCallback(JsonData data) {
      InboxGiftClaim inboxGiftClaim = CWebProtocolParser.ParseUserInboxClaim(data);
      if (!inboxGiftClaim.valid) {
        return;
      }

      // local content update, Remove Gift cell
      GiftManager.Instance.RemoveSevenGift(inboxGiftClaim.inboxid);
      _parent.RefreshTableView();
      _parent.RefreshNewBadge();
      if (inboxGiftClaim.paycoin > 0L) {
        CTopScene.Instance.SetCoinBalance((double)inboxGiftClaim.usercoin, 0);
      }
    }

    /// <summary>
    /// Re-enables both buttons so the user can retry after a failed claim.
    /// </summary>
    private void errWebCallback(string data) {
      _inboxUI.btnCollect.enabled = true;
      _inboxUI.btnCollect.interactable = true;
      _inboxUI.btnClaim.enabled = true;
      _inboxUI.btnClaim.interactable = true;
      CProtocolManager.Instance.CheckProtocolStatus(data);
    }

    /// <summary>
    /// The enabled flag acts as an in-flight guard. It is cleared before the request and set again
    /// only by errWebCallback or by SetData, so a repeated tap sends no second claim. An id of zero
    /// or less sends nothing, though the open event is logged either way.
    /// </summary>
    public void OnCollectInbox(long inboxId) {
      AppLogEvent.Instance.ActionInboxInboxOpen();
      if (inboxId > 0L && _inboxUI.btnCollect.enabled) {
        _inboxUI.btnCollect.enabled = false;
        CWebProtocol.UserInbox("claim", (long)inboxId).Call(okWebCallback, errWebCallback);
      }
    }

    public void OnClaimInbox(long inboxId) {
      AppLogEvent.Instance.ActionInboxInboxOpen();
      if (inboxId > 0L && _inboxUI.btnClaim.enabled) {
        _inboxUI.btnClaim.enabled = false;
        CWebProtocol.UserInbox("claim", (long)inboxId).Call(okWebCallback, errWebCallback);
      }
    }

    /// <summary>
    /// Callback for CImageManager.LoadNormalImage. It wraps the whole texture in a sprite pivoted
    /// at its center and sets it as overrideSprite, so the Image's own sprite stays underneath. A
    /// null texture leaves the current picture in place.
    /// </summary>
    private void LoadImage(string url, Image target, Texture2D texture) {
      if (null != texture) {
        target.overrideSprite = Sprite.Create(texture, new Rect(0, 0, (float)texture.width, (float)texture.height), new Vector2(0.5f, 0.5f));
      }
    }
  }
}
