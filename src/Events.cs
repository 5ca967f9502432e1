/*
 * Defines the event names used as keys with EventDispatcher, grouped by prefix into HTTP
 * responses, socket and slot protocol messages, spin start and end, and UI events. Listeners match
 * on the exact string value, so a constant's text, not its name, decides which listeners a
 * dispatch reaches.
 */
using UnityEngine;

namespace SytaTo
{
	public class Events
	{
		// HTTP Event
		public const string HTTP_RC_MOBILE = "HTTP::RCMobile";
		public const string HTTP_UPDATE_USER_INFO = "HTTP::UpdateUserInfo";
		public const string HTTP_DAILY_INFO = "HTTP::DailyInfo";
		public const string HTTP_DAILY_SPIN = "HTTP::DailySpinEvent";
		public const string HTTP_DAILY_SPIN_PAY = "HTTP::DailySpinPayEvent";
		public const string HTTP_DAILY_SPIN_2X = "HTTP::DailySpin2xEvent";
		public const string HTTP_INBOX_INFO = "HTTP::InboxInfoEvent";
		public const string HTTP_INBOX_GET = "HTTP::InboxGetEvent";
		public const string HTTP_INBOX_COLLECT = "HTTP::InboxCollectEvent";
		public const string HTTP_TIME_BONUS_INFO = "HTTP::TimeBonusInfo";
		public const string HTTP_TIME_BONUS_CLICK = "HTTP::TimeBonusClick";
		public const string HTTP_SLOT_RANK = "HTTP::SlotRank";
		public const string HTTP_SLOT_JACKPOT = "HTTP::SlotJackpot";

		// Socket Event
		public const string SOCKET_CONNECT = "SocketProtocol::Connect";
		/// <summary>
		/// Two constants with the same text would share one listener list, so every value in this
		/// class is distinct.
		/// </summary>
		public const string SOCKET_RECEIVE = "SocketProtocol::Receive";
		public const string SOCKET_DISCONNECT = "SocketProtocol::Disconnect";

		//@WebSocket
		public const string SOCK_PROTO_LOGIN = "Socket::Proto::Login";
		public const string SOCK_PROTO_SLOT_ENTER = "Socket::Slot::Enter";
		public const string SOCK_PROTO_SLOT_PAYLINE = "Socket::Slot::PayLine";
		public const string SOCK_PROTO_SLOT_BET_CHANGE = "Socket::Slot::BetChange";
		public const string SOCK_PROTO_SLOT_SPIN = "Socket::Slot::Spin";
		public const string SOCK_PROTO_SLOT_LEAVE = "Socket::Slot::Leave";

		public const string HTTP_PROTO_SLOT_LOGIN = "HTTP::Slot::Login";
		public const string HTTP_PROTO_SLOT_ENTER = "HTTP::Slot::Enter";
		public const string HTTP_PROTO_SLOT_BET_CHANGE = "HTTP::Slot::BetChange";
		public const string HTTP_PROTO_SLOT_SPIN = "HTTP::Slot::Spin";
		public const string HTTP_PROTO_SLOT_NEXT = "HTTP::Slot::Next";
		/// <summary>
		/// The dictionary lookup is case-sensitive, so every dispatcher and listener must use this
		/// value's upper-case CHOICE exactly as written.
		/// </summary>
		public const string HTTP_PROTO_SLOT_CHOICE = "HTTP::Slot::CHOICE";

		public const string SLOT_SPIN_START = "SlotSpin::Start";
		public const string SLOT_SPIN_END = "SlotSpin::End";

		public const string UI_SLOT_JACKPOT = "UI::SlotJackpotEvent";
		public const string UI_SLOT_FREESPIN = "UI::SlotFreeSpinEvent";

		/// <summary>
		/// The class holds only constants, so an instance carries no state.
		/// </summary>
		public Events()
		{

		}
	}
}
