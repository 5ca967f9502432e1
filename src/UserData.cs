/*
 * Two User subclasses: FBFriend tracks selection, last gift time, names and coin, and
 * FBInvitableFriend tracks selection and invite state. Each constructor sets its UserKind.
 */
namespace SytaTo
{
	public class FBFriend : User
	{
		private bool _checked = false;
		private long _lastGiftTime = 0;
		private string _firstName;
		private string _lastName;
		private long _coin;

		private const long EXPIRED_TIME = 21600;		// 6시간

		public FBFriend()
		{
			this._userKind = UserKind.Friend;
		}

		public bool IsChecked
		{
			get
			{
				return _checked;
			}
			set
			{
				_checked = value;
			}
		}

		public long LastGiftTime
		{
			get
			{
				return _lastGiftTime;
			}
			set
			{
				_lastGiftTime = value;
			}
		}

		public string FirstName
		{
			get
			{
				return _firstName;
			}
			set
			{
				_firstName = value;
			}
		}

		public string LastName
		{
			get
			{
				return _lastName;
			}
			set
			{
				_lastName = value;
			}
		}

		public long Coin
		{
			get
			{
				return _coin;
			}
			set
			{
				_coin = value;
			}
		}

		/// <summary>
		/// Returns true while the gap between TimeUtil.GetTimeStamp(true) and LastGiftTime is below
		/// EXPIRED_TIME. For example, a gift at 1,000 with the clock at 10,000 gives a gap of
		/// 9,000, which is below 21,600, so the result is true.
		/// </summary>
		public bool IsGiftExpired()
		{
			long curTime = TimeUtil.GetTimeStamp(true);

			bool result = ((curTime - _lastGiftTime) < EXPIRED_TIME);
			if ((curTime - _lastGiftTime) < EXPIRED_TIME)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Has the same effect as the LastGiftTime setter.
		/// </summary>
		public void SetLastGiftTime(long time)
		{
			_lastGiftTime = time;
		}
	}

	public class FBInvitableFriend : User
	{
		private bool _checked = false;
		private bool _invited = false;
		private long _inviteTime = 0;

		public FBInvitableFriend()
		{
			this._userKind = UserKind.InvitableFriend;
		}

		public bool IsChecked
		{
			get
			{
				return _checked;
			}
			set
			{
				_checked = value;
			}

		}

		public bool IsInvited
		{
			get
			{
				return _invited;
			}
			set
			{
				_invited = value;
			}
		}

		public long InviteTime
		{
			get
			{
				return _inviteTime;
			}
			set
			{
				_inviteTime = value;
			}
		}
	}

}
