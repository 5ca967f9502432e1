/*
 * Invite reward popup with two panels chosen by how many invites have been sent. Below the limit
 * it shows the reward earned so far, what the remaining invites could pay, and a button that hands
 * control back through MoreInviteCallback. At or above the limit it shows the collect panel.
 * Either way, leaving the popup sets the top-scene balance to the stored usercoin.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using VelbeVex;

namespace SytaTo {
  public class InviteGiftLayer : CPopupLayer {
    GameObject _moreFriends = null;
    GameObject _collectCoin = null;
    ulong _usercoin = 0;
    ulong _paycoin = 0;
    int _maxInvite = 0;
    int _sentInvite = 0;
    int _numInvite = 0;
    int _limitInvite = 200; //default
    
    /// <summary>
    /// Called with true when the user chooses to invite more. It is cleared after one call, so it
    /// fires at most once.
    /// </summary>
    public delegate void MoreInviteCallback(bool rv);
    MoreInviteCallback _moreInviteCallback = null;

    public void SetMoreInviteCallback(MoreInviteCallback callback) {
      _moreInviteCallback = callback;
    }

    public void SetData(ulong usercoin, ulong paycoin, int inviteLimit, int inviteSent, int inviteNum) {
      ShowBG(true);
      _usercoin = usercoin;
      _paycoin = paycoin;
      _limitInvite = inviteLimit;
      _sentInvite = inviteSent;
      _numInvite = inviteNum;
      _maxInvite = FacebookManager.Instance.InvitableFriends.Count;
      Init();
    }

    private void Init() {
      _moreFriends = ObjectUtil.Find(gameObject, "MoreFriends");
      _collectCoin = ObjectUtil.Find(gameObject, "CollectCoin");
      _moreFriends.SetActive(false);
      _collectCoin.SetActive(false);

      // SetData always overwrites the initial limit. With a limit of 200, 50 sent shows the
      // invite-more panel, while 200 or more shows the collect panel.
      if (_sentInvite < _limitInvite) {
        InitMoreFriends();
      }
      else {
        InitCollectCoin();
      }
    }

    private void InitMoreFriends() {
      _moreFriends.SetActive(true);
      GameObject frame01 = ObjectUtil.Find(_moreFriends, "Frame01");
      InitInviteFrame(frame01);

      GameObject frame02 = ObjectUtil.Find(_moreFriends, "Frame02");
      InitInviteMoreFrame(frame02);

      Button btnMoreInvite = ObjectUtil.Find(_moreFriends, "BT_MoreInvite").GetComponent<Button>();
      btnMoreInvite.onClick.AddListener(OnButtonMoreInvite);
    }

    private void InitInviteFrame(GameObject frame) {
      Text id_friend = ObjectUtil.Find(frame, "FriendValue").GetComponent<Text>();
      id_friend.text = string.Format("Invited {0} Friend(s)", _numInvite);

      ImageFont id_coins = ObjectUtil.Find(frame, "CoinValue").GetComponent<ImageFont>();
      id_coins.text = _paycoin.ToString("##,##0");
    }

    private void InitInviteMoreFrame(GameObject frame) {
      // Each further invite is shown as worth 250 coins: a limit of 200 with 50 sent gives 150
      // friends and 37,500 coins. "##,##0" still prints "0" when nothing remains.
      int moreInviteNum = _limitInvite - _sentInvite;
      int moreInviteCoins = 250*moreInviteNum;

      Text id_friend = ObjectUtil.Find(frame, "FriendValue").GetComponent<Text>();
      id_friend.text = string.Format("250 Coins X {0} Friend(s) <color=#A536Af> [MAX {1}] </color>", moreInviteNum, _limitInvite);

      ImageFont id_coins = ObjectUtil.Find(frame, "CoinValue").GetComponent<ImageFont>();
      id_coins.text = moreInviteCoins.ToString("##,##0"); 
    }

    /// <summary>
    /// Updates the balance, deactivates the popup, then calls back once.
    /// </summary>
    private void OnButtonMoreInvite() {
      CTopScene.Instance.SetCoinBalance((double)_usercoin, 0, 0.5f);
      this.gameObject.SetActive(false);

      if (_moreInviteCallback != null) {
        _moreInviteCallback(true);
        _moreInviteCallback = null;
      }
    }

    private void InitCollectCoin() {
      _collectCoin.SetActive(true);
      
      Text id_friend = ObjectUtil.Find(_collectCoin, "FriendValue").GetComponent<Text>();
      id_friend.text = string.Format("250 Coins X {0} Friends <color=#A536Af> [MAX {1}] </color>", _numInvite, _limitInvite);

      ImageFont id_coins = ObjectUtil.Find(_collectCoin, "CoinValue").GetComponent<ImageFont>();
      id_coins.text = _paycoin.ToString("##,##0"); 

      Button btnCollect = ObjectUtil.Find(_collectCoin, "BT_Collect").GetComponent<Button>();
      btnCollect.onClick.AddListener(OnButtonClose);
    }

    /// <summary>
    /// Hide receives the InitialPopup flag, and ShowMysteryComplete runs after the popup is hidden.
    /// </summary>
    public override void OnButtonClose() {
      SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

      CTopScene.Instance.SetCoinBalance((double)_usercoin, 0, 0.5f);
      if (InitialPopup) {
        this.Hide(true);
      }
      else {
        this.Hide(false);
      }

      CTopScene.Instance.ShowMysteryComplete();
    }

  }
}
