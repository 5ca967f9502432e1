/*
 * Implements the help popup in two modes chosen by Init. SEND lets the player type a question and
 * submits it with a timestamp; RECEIVE shows the stored question-and-answer replies and then
 * clears them. Init has to run before the first Update, because Update reads _type, _btn and
 * _txtFieldText, which only Init assigns. Update handles Cmd or Ctrl+V pasting and, about ten
 * times a second, enables the action button when the mode allows it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace SytaTo
{
/// <summary>
/// Holds one help reply. Init's RECEIVE branch reads talkbody as the question, content as the
/// answer and replydate for the date label.
/// </summary>
public class TTLData
{
    public long    talkid;
    public long    dt;
    public string  replydate;
    public string  talkbody;
    public string  content;
}

public class CSupportLayer : CPopupLayer
{
    public enum SupportType
    {
        SEND,
        RECEIVE
    }

    public delegate void OnEventEntryCallback(PointerEventData data);
    
    private SupportType _type;

    private GameObject _send;
    private GameObject _receive;

    private ScrollRect _scrollRect;

    private Text _txtFieldText;
    private InputField _fieldText;

    private Text _txtDate;
    private Button _btn;

    /// <summary>
    /// Formats with the current culture: full weekday and month names, the day without padding, a
    /// two-digit 12-hour clock and an AM/PM designator.
    /// </summary>
    private const string TIME_FORMAT = "dddd, MMMM d, yyyy, hh:mm tt";

    private void AddEventTriggerEntry(EventTrigger trigger, EventTriggerType type, OnEventEntryCallback call)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = type;
        entry.callback.AddListener(
            delegate(BaseEventData data){
            call((PointerEventData)data);
            }
        );
        trigger.triggers.Add(entry);
    }

    public void Init(SupportType type)
    {
        _type = type;

        _send = ObjectUtil.Find(this.gameObject, "SendOutput");
        GameObject send = ObjectUtil.Find(this.gameObject, "Send");

        _receive = ObjectUtil.Find(this.gameObject, "ReceiveOutput");
        GameObject receive = ObjectUtil.Find(this.gameObject, "Receive");

        _send.SetActive(false);
        send.SetActive(false);

        _receive.SetActive(false);
        receive.SetActive(false);

        if(_type == SupportType.SEND)
        {
            _send.SetActive(true);
            send.SetActive(true);

            Text txtID = ObjectUtil.Find(send, "APPID", true).GetComponent<Text>();
            txtID.text = string.Format("My App ID   {0}", GameUser.Instance.Id);

            _btn = ObjectUtil.Find(send, "BT_Send", true).GetComponent<Button>();
            _btn.onClick.AddListener(OnButtonSend);
            _btn.interactable = false;

            GameObject sendOutput = ObjectUtil.Find(this.gameObject, "SendOutput");

            _fieldText = ObjectUtil.Find(sendOutput, "Input", true).GetComponent<InputField>();

            EventTrigger eventTrigger = _fieldText.GetComponent<EventTrigger>();
            // The trigger entry is added only when the input has no EventTrigger yet, so calling
            // Init again does not stack duplicate PointerEnter handlers; a trigger that already
            // exists gets none.
            if (eventTrigger == null)
            {
                eventTrigger = _fieldText.gameObject.AddComponent<EventTrigger>();
                AddEventTriggerEntry(eventTrigger, EventTriggerType.PointerEnter, OnPointerEnter);
            }

            _txtFieldText = ObjectUtil.Find(sendOutput, "Text", true).GetComponent<Text>();

            _txtDate = ObjectUtil.Find(send, "Date02", true).GetComponent<Text>();
            DateTime now = System.DateTime.Now;
            // This time is captured once, at Init, and is what OnButtonSend later submits, not the
            // moment of sending.
            _txtDate.text = now.ToString(TIME_FORMAT);
        }
        else if(_type == SupportType.RECEIVE)
        {
            _receive.SetActive(true);
            receive.SetActive(true);

            _btn = ObjectUtil.Find(receive, "BT_OK", true).GetComponent<Button>();
            _btn.onClick.AddListener(OnButtonClose);

            GameObject receiveOutput = ObjectUtil.Find(this.gameObject, "ReceiveOutput");
            _txtDate = ObjectUtil.Find(receive, "Date02", true).GetComponent<Text>();
            string strContent = string.Empty;
            // Entries are appended back to back with no separator, and the date label ends with
            // the last non-null entry's replydate. An empty list leaves the content blank and the
            // date text unchanged.
            for (int i=0; i<CGameManager.Instance.TTLReplyList.Count; i++)
            {
                TTLData data = CGameManager.Instance.TTLReplyList[i];
                if (data != null)
                {
                    string strContentTemp = string.Format("<color=#A1A1A1FF>Q. {0}</color>\n-\n<color=#FFFFFFFF>A. {1}</color>", data.talkbody, data.content);
                    strContent = strContent + strContentTemp;
                    _txtDate.text = data.replydate;
                }
            }
            _txtFieldText = ObjectUtil.Find(receiveOutput, "Content", true).GetComponent<Text>();
            _txtFieldText.text = strContent;

            // Once shown, the replies are cleared and the help badge is hidden, so opening RECEIVE
            // again shows nothing from this list.
            CGameManager.Instance.TTLReplyNew = false;
            CGameManager.Instance.TTLReplyList.Clear();
            CTopScene.Instance.HelpBadge.SetActive(false);
        }
    }

    public void OnPointerEnter(PointerEventData data)
    {
        if(_fieldText != null)
        {
            _fieldText.ActivateInputField();
            TouchScreenKeyboard.Open(_txtFieldText.text, TouchScreenKeyboardType.Default);
            // Moves the caret of the IMGUI text editor that currently has keyboard control to the
            // end of its text.
            var te = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
            if(te != null)
                te.MoveTextEnd();
        }
    }

    private float _deltaInput;

    // Update is called once per frame
    void Update () {
        // text editing
        if ((Input.GetKeyDown(KeyCode.V) && Input.GetKey(KeyCode.LeftCommand))
            || (Input.GetKeyDown(KeyCode.V) && Input.GetKey(KeyCode.LeftControl)))
        {
            // Pasting is gated on ClipboardHelper.clipBoard being non-empty, but the appended text
            // comes from GUIUtility.systemCopyBuffer.
            if(ClipboardHelper.clipBoard.Length>0)
            {
                string clipValue = GUIUtility.systemCopyBuffer;
                if(_fieldText != null)
                    _fieldText.text += clipValue;
                else
                    _txtFieldText.text += clipValue;
            }
        }

        // _deltaInput starts at 0 and grows by 0.1 per pass. If the popup opens at Time.time 30,
        // the check passes every frame until it catches up after 300 passes, and from then on
        // about every 0.1 s.
        if(Time.time>_deltaInput)
        {
            _deltaInput+= 0.1f;
    
            if(_type == SupportType.RECEIVE || _txtFieldText.text.Length > 0)
            {
                _btn.interactable = true;
            }
            else
            {
                _btn.interactable = false;
            }
        }
    }

    public override void OnButtonClose()
    {
        SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
        AppLogEvent.Instance.SendLogEvent(0, 0, "popup", "help", "close");

        Hide(false);
    }

    public void OnButtonSend()
    {
        SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
        AppLogEvent.Instance.ActionSettingsHelpSend();

        // Sends the date captured in Init and the visible text of the input's Text child.
        CProtocolManager.Instance.RequestProtocol(CProtocolManager.RequestItem.TTLSent, _txtDate.text, _txtFieldText.text);

        Hide(true);
    }

}

}
