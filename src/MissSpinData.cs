/*
 * Holds the state of one missed spin as settable properties (game kind, chan, line, next and bet)
 * plus an IsMiss flag that starts false.
 */
namespace SytaTo
{
	public class MissSpinData
	{
		private bool _isMiss;
		private int _gameKind;
		private int _chan;
		private int _line;
		private int _next;
		private int _bet;
		
		public MissSpinData()
		{
			_isMiss = false;
		}

		public bool IsMiss
		{
			get
			{
				return _isMiss;
			}
			set
			{
				_isMiss = value;
			}
		}

		public int GameKind
		{
			get
			{
				return _gameKind;
			}
			set
			{
				_gameKind = value;
			}
		}

		public int Chan
		{
			get
			{
				return _chan;
			}
			set
			{
				_chan = value;
			}
		}

		public int Line
		{
			get
			{
				return _line;
			}
			set
			{
				_line = value;
			}
		}

		public int Next
		{
			get
			{
				return _next;
			}
			set
			{
				_next = value;
			}
		}

		public int Bet
		{
			get
			{
				return _bet;
			}
			set
			{
				_bet = value;
			}
		}

		/// <summary>
		/// Resets only IsMiss and GameKind; Chan, Line, Next and Bet keep their last values until
		/// they are set again.
		/// </summary>
		public void ClearAll()
		{
			_isMiss = false;
			_gameKind = 0;
		}
	}
}
