/*
 * TourneyUser adds a point total, a rank and an is-me flag to User, and orders users by point.
 * TourneyData holds the current tourney standings (my rank, the top and ranked user lists, a
 * string map of users, and the prize pool) until ClearAll drops them.
 */
using System;
using System.Collections.Generic;
using SytaTo.Slot;
using UnityEngine;

namespace SytaTo
{
	public class TourneyUser : User, IComparable<TourneyUser>
	{
		private int _point;
		private int _rank;
		private bool _isMe;
		
		public TourneyUser()
		{
		}

		public int Point
		{
			get
			{
				return _point;
			}
			set
			{
				_point = value;
			}
		}

		public int Rank
		{
			get
			{
				return _rank;
			}
			set
			{
				_rank = value;
			}
		}

		public bool IsMe
		{
			get
			{
				return _isMe;
			}
			set
			{
				_isMe = value;
			}
		}

		/// <summary>
		/// Rank and IsMe are not reset.
		/// </summary>
		public void Clear()
		{
			Id = "0";
			Name = string.Empty;
			_point = 0;
		}

		/// <summary>
		/// Orders by Point ascending, so List.Sort puts the lowest score first; a null argument
		/// compares as smaller.
		/// </summary>
		public int CompareTo(TourneyUser comparePart) 
		{
			if (comparePart == null)
				return 1;
			else
				return this.Point.CompareTo(comparePart.Point);
		}
	}

	public class TourneyData
	{
		private int _myrank = 0;
		private List<TourneyUser> _tops = null;
		private List<TourneyUser> _ranks = null;
		private Dictionary<string, string> _users = null;
		private int _prizePool = 0;
		private float[] _prizePoolList = null;
		
		public TourneyData()
		{
		}

		public int Myrank
		{ 
			get
			{
				return _myrank;
			}
			set
			{
				_myrank = value;
			}
		}

		public List<TourneyUser> Tops
		{
			get
			{
				return _tops;
			}
			set
			{
				_tops = value;
			}
		}

		public List<TourneyUser> Ranks
		{ 
			get
			{
				return _ranks;
			}
			set
			{
				_ranks = value;
			}
		}

		public Dictionary<string, string> Users
		{
			get
			{
				return _users;
			}
			set
			{
				_users = value;
			}
		}

		public int PrizePool
		{ 
			get
			{
				return _prizePool;
			}
			set
			{
				_prizePool = value;
			}
		}

		public float[] PrizePoolList
		{ 
			get
			{
				return _prizePoolList;
			}
			set
			{
				_prizePoolList = value;
			}
		}

		/// <summary>
		/// Each collection is emptied before its field is set to null, so any other holder of the
		/// same list or dictionary also sees it empty. PrizePool and PrizePoolList keep their
		/// values.
		/// </summary>
		public void ClearAll()
		{
			_myrank = 0;
			if (_tops != null)
			{
				_tops.Clear();
				_tops = null;
			}
			if (_ranks != null)
			{
				_ranks.Clear();
				_ranks = null;
			}
			if (_users != null)
			{
				_users.Clear();
				_users = null;
			}
		}
	}
}
