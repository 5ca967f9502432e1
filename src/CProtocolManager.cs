/*
 * Sends the game's startup and feature requests through CWebProtocol builders and routes each
 * reply by its "proto" field to CWebProtocolParser or to game data objects. A lazily created
 * singleton MonoBehaviour keeps a loading counter, compares it with the 12 states listed in Init,
 * and reports progress through one LoadingCallback. Startup data arrives either from a single
 * batched API call or from separate per-state requests. Inbox collection runs two requests joined
 * by their own counter. RequestProtocol calls show a wait spinner only when CGameManager.Place is
 * above -1.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace SytaTo {
public class CProtocolManager : MonoBehaviour
{
  private const string LOG_TAG = "ProtocolManager";

  public static CProtocolManager _instance;

  /// <summary>
  /// Returns the cached instance, else an existing scene component, else a new GameObject named
  /// LOG_TAG with the component added. Init runs only on this lazy path, so an _instance assigned
  /// directly skips it and leaves _loadingProtocol null.
  /// </summary>
  public static CProtocolManager Instance
  {
      get
      {
          if (_instance != null) return _instance;

          _instance = FindObjectOfType(typeof(CProtocolManager)) as CProtocolManager;
          if (_instance == null)
          {
              GameObject go = new GameObject(LOG_TAG);
              _instance = go.AddComponent(typeof(CProtocolManager)) as CProtocolManager;
          }
          _instance.Init();

          return _instance;
      }
  }

  /// <summary>
  /// Only its Count is read: okWebEnterCallback reports ready once _loadingProgress reaches it.
  /// </summary>
  List<LoadingGameState> _loadingProtocol;
  public delegate void LoadingCallback(bool rv, string proto);
  private LoadingCallback _loadingCallback;
  public void SetLoadingCallback(LoadingCallback callback)
  {
    _loadingCallback = callback;
  }

  /// <summary>
  /// Both successes and errors of the loading requests increment it, so failures count toward
  /// readiness. Nothing here resets it.
  /// </summary>
  int _loadingProgress = 0;
  bool _enterLobby = false;
  void Init()
  {
    _loadingProtocol = new List<LoadingGameState>
    {
      LoadingGameState.UserCore,
      LoadingGameState.SlotList,
      LoadingGameState.UserUpdate,
      LoadingGameState.StoreItem,
      LoadingGameState.InviteBonus,
      LoadingGameState.GiftRecv,
      LoadingGameState.TimeBonus,
      LoadingGameState.DailySpin,
      LoadingGameState.DailyStamp,
      LoadingGameState.UserInbox,
      LoadingGameState.TTLRecv,
      LoadingGameState.SlotRuntime
    };
  }

  public enum RequestItem
  {
    None = -1,
    TTLSent = 0,
    Reward,
    Mystery,
    LuckyBall,
    BingoGame,
    SlotRuntime,
    Vault,
    TTLReply
  }

  /// <summary>
  /// Passes the status or error text to the loading callback with ready set to false.
  /// </summary>
  public void CheckProtocolStatus(string status)
  {
    if (_loadingCallback != null)
    {
      _loadingCallback(false, status);
    }
  }

  /// <summary>
  /// Serves as the error handler for RequestProtocol and for the loading requests. One failure
  /// hides the spinner, reports not-ready and advances _loadingProgress.
  /// </summary>
  public void errWebEnterCallBack(string obj)
  {
    if(CGameManager.Instance.Place > -1)
    {
    CTopScene.Instance.ShowWaitSpinner(false);
    }
    CheckProtocolStatus(obj);
    _loadingProgress ++;
  }

  /// <summary>
  /// None does nothing. SlotRuntime has no case, so it reaches default, which hides the spinner
  /// just shown. Feature requests pass the Golden16Lines slot type id.
  /// </summary>
  public void RequestProtocol(RequestItem req, string param1 = null, string param2 = null){
    if(req != RequestItem.None)
    {
      if(CGameManager.Instance.Place > -1)
      {
      CTopScene.Instance.ShowWaitSpinner(true);
      }
      switch(req){
        case RequestItem.TTLSent:
          CWebProtocol.HI_TTLRequest(param1, param2).Call(okRequestCallback, errWebEnterCallBack);
        break;
        case RequestItem.TTLReply:
          CWebProtocol.HI_TTLReply().Call(okRequestCallback, errWebEnterCallBack);
        break;
        case RequestItem.Reward:
          CWebProtocol.Reward().Call(okRequestCallback, errWebEnterCallBack);
        break;
        case RequestItem.Mystery:
          CWebProtocol.MysterySlotMission((int)Slot.SlotGameType.Golden16Lines,0,0,string.Empty,"INBOX").Call(okRequestCallback, errWebEnterCallBack);
        break;
        case RequestItem.BingoGame:
          CWebProtocol.BingoGame((int)Slot.SlotGameType.Golden16Lines).Call(okRequestCallback, errWebEnterCallBack);
          break;
        case RequestItem.LuckyBall:
          CWebProtocol.LuckyBallBonus((int)Slot.SlotGameType.Golden16Lines).Call(okRequestCallback, errWebEnterCallBack);
        break;
        case RequestItem.Vault:
          CWebProtocol.Vault((int)Slot.SlotGameType.Golden16Lines).Call(okRequestCallback, errWebEnterCallBack);
        break;
        default:
          if(CGameManager.Instance.Place > -1)
          {
          CTopScene.Instance.ShowWaitSpinner(false);
          }
        break;
      }

    }
  }

  public void okRequestCallback(JsonData data)
  {
    if(CGameManager.Instance.Place > -1)
    {
    CTopScene.Instance.ShowWaitSpinner(false);
    }
    // Replies are matched on exact proto strings; an unknown or missing proto only hides the
    // spinner.
    string proto = JsonWrapper.GetString(data, "proto");

    if(proto == "ttl_request") {
       CSupportSuccessLayer layer = CPopupManager.Instance.CreateSupportSuccessPopup(CTopScene.Instance.PopUI, false);
        layer.Show(CTopScene.Instance.PopUI);
    }else if(proto == "ttl_reply"){
      CWebProtocolParser.ParseTTLReply(data);
    }else if(proto == "reward"){

      string state = JsonWrapper.GetString(data, "state");
      long bonus = JsonWrapper.GetLong(data, "reward_bonus");

      // Any pending app-link reward is cleared before the new bonus is stored and the popup flag
      // is raised.
      GameUser.Instance.ClearAppLinkReward();
      GameUser.Instance.RewardBonus = bonus;
      GameUser.Instance.RewardPopupEnable = true;

    }else if(proto == "mystery"){
        CGameManager.Instance.MysterySlotList.SetJsonData(data);
        CTopScene.Instance.InitBuyButton();
        CTopScene.Instance.SetLevelBooster(GameUser.Instance.IsXpBooster);

    }else if(proto == "bingo"){
      CGameManager.Instance.BingoGameData.SetJsonData(data);
    }
    else if(proto == "vault"){
      CGameManager.Instance.VaultData.SetJsonData(data);
    }
  }

  /// <summary>
  /// Resets the join counter and sends the gift and inbox requests together.
  /// </summary>
  public void RequestInboxCollect(System.Action<bool> giftCallback)
  {
    _giftCallback = giftCallback;
    _giftLoading = 0;

    CWebProtocol.GiftBonus("gift_recv", null).Call(okGiftCallback, errGiftCallBack);
    CWebProtocol.UserInbox("query", 0).Call(okGiftCallback, errGiftCallBack);
  }
  public void okGiftCallback(JsonData data)
  {
    _giftLoading++;

    string proto = JsonWrapper.GetString(data, "proto");
    if(proto == "gift_recv") {
         CWebProtocolParser.ParseFacebookGiftRecv(data);
    }else if(proto == "user_inbox"){
      CWebProtocolParser.ParseUserInbox(data);
    }

    // Both successes bring the counter to 2 and send true. If one request fails first, false is
    // sent at that point; the later success still brings the count to 2 and sends true, so the
    // callback can run twice.
    if (_giftLoading >= 2 && _giftCallback != null)
    {
      _giftCallback(true);
    }
  }

  /// <summary>
  /// Reports false on each error without waiting for the other request.
  /// </summary>
  public void errGiftCallBack(string obj)
  {
    _giftLoading++;
    if (_giftCallback != null)
    {
      _giftCallback(false);
    }
  }

  /// <summary>
  /// The reply goes to okRequestAPICallback; errors go to errWebEnterCallBack and therefore also
  /// advance _loadingProgress.
  /// </summary>
  public void RequestLoadingAPI(int preloader = 0)
  {
    CWebProtocol.RequestAPI(preloader).Call(okRequestAPICallback, errWebEnterCallBack);
  }
  public void RequestAPI(List<string> target, System.Action<JsonData> okWebCallback, System.Action<string> errWebCallback)
  {
    CWebProtocol.RequestAPI(target).Call(okWebCallback, errWebCallback);
  }
  /// <summary>
  /// Single-target overload that wraps target in a one-element list.
  /// </summary>
  public void RequestAPI(string target, System.Action<JsonData> okWebCallback, System.Action<string> errWebCallback)
  {
    CWebProtocol.RequestAPI(new List<string>{ target }).Call(okWebCallback, errWebCallback);
  }
  // 값을 담고 넘겨줌
  public void okRequestAPICallback(JsonData data)
  {
    // Parses each section of the batched reply that is present and skips missing ones. user_inbox
    // is read as an array and every other section as an object. Afterwards ready true is reported
    // with proto "api", whichever sections arrived.
    JsonData json = null;
    json = JsonWrapper.GetObject(data, "user_core");
    if (json != null)
    {
      CWebProtocolParser.ParseUserCore(json);
    }

    json = JsonWrapper.GetObject(data, "time_bonus");
    if (json != null)
    {
      CWebProtocolParser.ParseTimeBonus(json);
    }

    json = JsonWrapper.GetObject(data, "daily_bonus2");
    if (json != null)
    {
      CWebProtocolParser.ParseDailySpinBonus(json);
    }

    json = JsonWrapper.GetObject(data, "daily_stamp");
    if (json != null)
    {
      CWebProtocolParser.ParseDailyStampBonus(json);
    }

    json = JsonWrapper.GetObject(data, "gift_recv");
    if (json != null)
    {
      CWebProtocolParser.ParseFacebookGiftRecv(json);
    }

    json = JsonWrapper.GetObject(data, "invite_list");
    if (json != null)
    {
      CWebProtocolParser.ParserFacebookInviteList(json);
    }

    json = JsonWrapper.GetObject(data, "ttl_reply");
    if (json != null)
    {
      CWebProtocolParser.ParseTTLReply(json);
    }

    json = JsonWrapper.GetObject(data, "payment_payout");
    if (json != null)
    {
      CWebProtocolParser.ParseStoreItem(json);
    }

    json = JsonWrapper.GetArray(data, "user_inbox");
    if (json != null)
    {
      CWebProtocolParser.ParseUserInbox(json);
    }

    json = JsonWrapper.GetObject(data, "slot_list");
    if (json != null)
    {
      CWebProtocolParser.ParseSlotList(json);
    }

    json = JsonWrapper.GetObject(data, "lobby_stage");
    if (json != null)
    {
      CWebProtocolParser.ParseLobbyStage(json);
    }

    json = JsonWrapper.GetObject(data, "popups");
    if (json != null)
    {
      CWebProtocolParser.ParseWebPopup(json);
    }

    json = JsonWrapper.GetObject(data, "slot_runtime");
    if (json != null)
    {
      CWebProtocolParser.ParseSlotRuntime(json);
    }

    if (_loadingCallback != null)
    {
      bool ready = true;
      string proto = "api";
      _loadingCallback(ready, proto);
    }
  }


  /// <summary>
  /// Null callbacks default to the shared loading handlers, so these requests count toward
  /// _loadingProgress. SlotRuntime and Max have no case, so nothing is sent for them and no
  /// callback runs.
  /// </summary>
  public void RequestGameInfo(LoadingGameState req, System.Action<JsonData> okWebCallback=null, System.Action<string> errWebCallback=null){

    if(okWebCallback == null)
      okWebCallback = okWebEnterCallback;

      if(errWebCallback == null)
        errWebCallback = errWebEnterCallBack;

    switch(req){
      case LoadingGameState.UserCore:
          CWebProtocol.UserCore().Call(okWebCallback, errWebCallback);
      break;
      case LoadingGameState.GiftRecv:
          CWebProtocol.GiftBonus("gift_recv",null).Call(okWebCallback, errWebCallback);
      break;
      case LoadingGameState.TimeBonus:
          CWebProtocol.TimeBonus("query").Call(okWebCallback, errWebCallback);
      break;
      case LoadingGameState.DailySpin:
          CWebProtocol.DailySpin("query", "0").Call(okWebCallback, errWebCallback);
      break;
      case LoadingGameState.DailyStamp:
          CWebProtocol.DailyStamp("query").Call(okWebCallback, errWebCallback);
      break;
      case LoadingGameState.UserInbox:
          CWebProtocol.UserInbox("query",0).Call(okWebCallback, errWebCallback);
      break;
      case LoadingGameState.VipInfo:
          CWebProtocol.VipInfo().Call(okWebCallback, errWebCallback);
      break;
      case LoadingGameState.InviteBonus:
          CWebProtocol.InviteBonus("invite_list",null).Call(okWebCallback, errWebCallback);
      break;
      case LoadingGameState.TTLRecv:
          CWebProtocol.TTLReply().Call(okWebCallback, errWebCallback);
      break;
      case LoadingGameState.StoreItem:
          CWebProtocol.StoreItem().Call(okWebCallback, errWebCallback);
      break;
      case LoadingGameState.UserUpdate:
          CWebProtocol.UserUpdate().Call(okWebCallback, errWebCallback);
      break;
      case LoadingGameState.GameUserInfo:
          CWebProtocol.FBGameUserInfo().Call(okWebCallback, errWebCallback);
      break;
      case LoadingGameState.SlotList:
          CWebProtocol.SlotList().Call(okWebCallback, errWebCallback);
      break;
    }
  }

  public void okWebEnterCallback(JsonData data)
  {
    // Each success is counted before its proto is parsed; the proto is then passed to the listener
    // so it knows which reply arrived.
    _loadingProgress ++;

    string proto = JsonWrapper.GetString(data, "proto");
    if(proto == "user_core") {
         CWebProtocolParser.ParseUserCore(data);
    }else if(proto == "time_bonus"){
      CWebProtocolParser.ParseTimeBonus(data);
    }else if(proto == "daily_bonus"){
      CWebProtocolParser.ParseDailySpinBonus(data);
    }else if(proto == "daily_stamp"){
      CWebProtocolParser.ParseDailyStampBonus(data);
    }else if(proto == "vip_info"){
      CWebProtocolParser.ParseVipInfo(data);
    }else if(proto == "gift_recv"){
      CWebProtocolParser.ParseFacebookGiftRecv(data);
    }else if(proto == "invite_list"){
      CWebProtocolParser.ParserFacebookInviteList(data);
    }else if(proto == "ttl_reply"){
      CWebProtocolParser.ParseTTLReply(data);
    }else if(proto == "payment_payout"){
      CWebProtocolParser.ParseStoreItem(data);
    }else if(proto == "update"){
      CWebProtocolParser.ParseUserUpdate(data);
    }else if(proto == "user_inbox"){
      CWebProtocolParser.ParseUserInbox(data);
    }else if(proto == "list"){
      CWebProtocolParser.ParseSlotList(data);
    }else if(proto == "buddy_info"){
      CWebProtocolParser.ParseFacebookGameUserInfo(data);
    }else if(proto == "popups") {
      CWebProtocolParser.ParseWebPopup(data);
    }

    if (_loadingCallback != null)
    {
      bool ready = false;
      // For example, 10 successes and 1 failure make 11; the next success makes 12 and reports
      // ready true even though one part failed.
      if (_loadingProgress >= _loadingProtocol.Count)
      {
        ready = true;
      }

      _loadingCallback(ready, proto);
    }
  }

  /// <summary>
  /// Declared in a different order from the Init list. VipInfo and GameUserInfo can be requested
  /// but are not in that list, yet their replies still raise the count.
  /// </summary>
  public enum LoadingGameState
  {
    UserCore,
    GiftRecv,
    TimeBonus,
    DailySpin,
    DailyStamp,
    UserInbox,
    VipInfo,
    InviteBonus,
    TTLRecv,
    StoreItem,
    UserUpdate,
    GameUserInfo,
    SlotList,
    SlotRuntime,
    Max
  }

  /// <summary>
  /// Join state for RequestInboxCollect, reset there before each pair of requests.
  /// </summary>
  System.Action<bool> _giftCallback;
  int _giftLoading = 0;

}
}
