/*
 * Holds gift data in one lazily created instance: a friend-gift list, an inbox-gift list, a
 * receive limit and counter, and a refresh stamp. Friend gifts are marked DISABLED when removed,
 * and counts skip disabled entries. Inbox gifts are sorted by remaining time and removed by inbox
 * id. IsExpired compares the current stamp with the one saved by SetGiftRefreshTime.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace SytaTo
{
	public class GiftManager
	{
		const int GIFT_EXPIRE_TIME		= 2;
		
		private static GiftManager 	_instance;
		
		private List<SevenGift>		_fbGifts;
		private List<SevenGift>		_seventGifts;
		
		private long	_giftRefreshTime = 0;
		
		private int		_giftRecv = 0;
		private int		_giftLimit = 0;
		
		GiftManager()
		{
			_fbGifts = new List<SevenGift>();
			_seventGifts = new List<SevenGift>();
		}
		
		public static GiftManager Instance
		{
			
			get
			{
				if(_instance == null)
				{
					_instance = new GiftManager();
				}
				return _instance;
			}
			
		}
		
		public List<SevenGift> FBGifts
		{
			get
			{
				return _fbGifts;
			}
		}
		
		public List<SevenGift> SevenGifts
		{
			get
			{
				return _seventGifts;
			}
		}
		
		public int GiftLimit
		{
			get
			{
				return _giftLimit;
			}
			set
			{
				_giftLimit = value;
			}
		}
		
		public int GiftRecv
		{
			set
			{
				_giftRecv = 	value;
			}
		}
		
		/// <summary>
		/// Returns the limit minus the received count, which goes negative when GiftRecv exceeds
		/// GiftLimit; limit 5 and received 7 give -2.
		/// </summary>
		public int GiftLimitRemain
		{
			get
			{
				return _giftLimit - _giftRecv;
			}
		}
		
		/// <summary>
		/// Resets everything, including the refresh stamp, so IsExpired reports true right
		/// afterwards. ClearInbox empties only the inbox list.
		/// </summary>
		public void Clear()
		{
			_fbGifts.Clear();
			_seventGifts.Clear();
			_giftLimit = 0;
			_giftRecv = 0;
			_giftRefreshTime = 0;
		}
		
		public void ClearInbox()
		{
			_seventGifts.Clear();
		}
		
		public void AddFBGift(SevenGift gift)
		{
			_fbGifts.Add(gift);
		}

		public void SortFBGift()
		{
			// Sorts ascending by integer kind. List.Sort is unstable, so gifts of equal kind may
			// change order.
			_fbGifts.Sort(CompareKind);
		}

		static int CompareKindAndTime(SevenGift c1, SevenGift c2)
		{
			if((int)c1.kind > (int)c2.kind && c1.remain < c2.remain)
				return 1;
			else if((int)c1.kind < (int)c2.kind && c1.remain > c2.remain)
				return -1;
			else 
				return 0;
		}
		
		static int CompareKind(SevenGift c1, SevenGift c2)
		{
			int k1 = (int)c1.kind;
			int k2 = (int)c2.kind;
			if(k1 > k2)
				return 1;
			else if(k1 < k2)
				return -1;
			else 
				return 0;
		}
		
		/// <summary>
		/// Marks the first gift matching this sender and kind as DISABLED, so any other holder of
		/// that object sees it as removed, then drops it from the list. The break stops iteration
		/// over the list just modified.
		/// </summary>
		public void RemoveFBGift(string id, GiftType kind)
		{
			for(int i = 0; i < _fbGifts.Count; i++)
			{
				SevenGift gift = _fbGifts[i];
				if(gift != null
				   && gift.fromid == id
				   && gift.kind == kind)
				{
					gift.state = GiftState.DISABLED;
					_fbGifts.Remove(gift);
	                break;
	            }
				
			}
		}
		
		public void RemoveAllFBGift()
		{
			for(int i = 0; i <_fbGifts.Count; i++)
			{	
				SevenGift gift = _fbGifts[i];
				if(gift != null
				   && gift.state == GiftState.DISABLED
				)
				{
					_fbGifts.Remove(gift);
					// Steps back because Remove shifts the next element into index i, which would
					// otherwise be skipped.
					i--;
				}
			}
		}
		
		public void AddSevenGift(SevenGift gift)
		{
			_seventGifts.Add(gift);
		}
		
		public void SortSevenGift()
		{
			// CompareTime puts the larger remain first, so remains 3, 9, 5 sort to 9, 5, 3.
			_seventGifts.Sort(CompareTime);
		}
		
		static int CompareTime(SevenGift c1, SevenGift c2)
		{
			if(c1.remain < c2.remain)
				return 1;
			else if(c1.remain > c2.remain)
				return -1;
			else 
				return 0;
		}
		
		public void RemoveSevenGift(int id)
		{
			// The single entry is cleared whatever its inboxid is.
			if (_seventGifts.Count == 1)	// Web cache issue.(not update If count of gift is 1.)
			{
				_seventGifts.Clear();
				return;
			}
			
			for(int i = 0; i <_seventGifts.Count; i++)
			{
				SevenGift gift = _seventGifts[i];
				if(gift.inboxid == id)
				{
					_seventGifts.Remove(gift);
	                break;
	            }
			}
		}
		
		/// <summary>
		/// Adds active friend gifts to every inbox gift; inbox gifts are never filtered by state.
		/// </summary>
		public int Count()
		{
			return FBGiftCount() + SevenGiftCount();
		}
		
		public int FBGiftCount()
		{
			int count = 0;
			for(int i=0;i<_fbGifts.Count;i++)
			{
				SevenGift gift = _fbGifts[i];
				if(gift.state == GiftState.DISABLED)
					continue;
				else
					count++;
			}
			return count;
		}
		
		/// <summary>
		/// Returns true only when at least one active gift is HELP and no active gift is of any
		/// other kind. An empty or all-disabled list gives false.
		/// </summary>
		public bool IsAllHeartGift()
		{
			int otherCount = 0, helpCount = 0;
			for(int i=0;i<_fbGifts.Count;i++)
			{
				SevenGift gift = _fbGifts[i];
				if(gift.state == GiftState.DISABLED)
					continue;
				else
				{
					if(gift.kind == GiftType.HELP)
						helpCount++;
					else
						otherCount++;
				}
			}
			if( helpCount > 0 && otherCount == 0)
				return true;
			else
				return false;
		}
		
		/// <summary>
		/// Returns true when any active gift has a kind other than HELP.
		/// </summary>
		public bool HasFriendGift()
		{
			int otherCount = 0, helpCount = 0;
			for(int i=0;i<_fbGifts.Count;i++)
			{
				SevenGift gift = _fbGifts[i];
				if(gift.state == GiftState.DISABLED)
					continue;
				else
				{
					if(gift.kind == GiftType.HELP)
						helpCount++;
					else
						otherCount++;
				}
			}
			if( otherCount > 0)
				return true;
			else
				return false;
		}
		
		
		public int SevenGiftCount()
		{
			return _seventGifts.Count;
		}
		
		public void SetGiftRefreshTime()
		{
			_giftRefreshTime = TimeUtil.GetTimeStamp(true);
		}
		
		/// <summary>
		/// A refresh at 1000 stays fresh at 1002 and is expired at 1003. With a refresh stamp of 0,
		/// from construction or Clear, any later stamp counts as expired.
		/// </summary>
		public bool IsExpired()
		{
			long now = TimeUtil.GetTimeStamp(true);
			
			if(now - _giftRefreshTime <= GIFT_EXPIRE_TIME)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	}
}
