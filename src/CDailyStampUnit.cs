/*
 * Sets up the cells of a daily stamp board for CDailyStampLayer. CDailyStampUnit shows one day
 * cell. It compares the cell's index with stamp.days - 1 to choose which of its Default, Today and
 * Done children is active, hooks the Today button to the parent's ClickToDay or ClickRandomBox,
 * and writes the cell's coin amount. CRandomBox hooks a box cell's click to the parent's
 * OpenRandomBox and, through Open and Close, writes an amount and drives its Animator's "state".
 * Calling SetUi with init false shows today's cell as Done and the next cell as Tomorrow.
 */
#define USE_TWEEN_ANIMATION

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Animations;
using UnityEngine.Playables;
using DG.Tweening;
using LitJson;

#pragma warning disable 219

namespace SytaTo
{
	public class CDailyStampUnit
	{
		public int 		 _index;
		public CDailyStampLayer _parent;
		public GameObject _ui;
		public GameObject _Default;
		public GameObject _Today;
		public GameObject _Done;
		public GameObject _ImgFontObject;
		public ImageFont  _imgFont;
		public DailyStampData _data;
		public int _toDay;

		public void SetUi( CDailyStampLayer parent, int index, GameObject g, DailyStampData stamp, bool init = true )
		{
			int toDay = _toDay = stamp.days - 1;
			_parent = parent;
			_index  = index;
			_data   = stamp;
			_ui 	= g;

			_Default 	 = ObjectUtil.Find( _ui, "Default" );
			_Today  	 = ObjectUtil.Find( _ui, "Today" );
			_Done 		 = ObjectUtil.Find( _ui, "Done" );
			_ImgFontObject = ObjectUtil.Find( _ui, "ImgFont" );
			
			// This test must come before toDay < _index, because the next cell also meets that
			// test. With days 3, toDay is 2: cells 0 and 1 are Done, cell 2 is Today, cell 3 is
			// the next day and cells from 4 on show Day.
			if( toDay+1 == _index )
			{
				_Done.SetActive(false);
				_Today.SetActive(false);
				_Default.SetActive(true);
				if( init )
				{
					(ObjectUtil.Find(_Default, "Day")).SetActive(true);
					(ObjectUtil.Find(_Default, "Tomorrow")).SetActive(false);
				}
				else
				{
					(ObjectUtil.Find(_Default, "Day")).SetActive(false);
					(ObjectUtil.Find(_Default, "Tomorrow")).SetActive(true);
				}
			}
			else if( toDay < _index )
			{
				_Done.SetActive(false);
				_Today.SetActive(false);
				_Default.SetActive(true);

				(ObjectUtil.Find(_Default, "Day")).SetActive(true);
				(ObjectUtil.Find(_Default, "Tomorrow")).SetActive(false);
			}
			else if( toDay == _index )
			{
				if( init == true )
				{
					_Done.SetActive(false);
					_Today.SetActive(true);
					if (_Default != null)
					{
						_Default.SetActive(false);
					}
				}
				else
				{
					_Done.SetActive(true);
					_Today.SetActive(false);
					if (_Default != null)
					{
						_Default.SetActive(false);
					}
				}
			}
			else if( toDay > _index )
			{
				_Done.SetActive(true);
				_Today.SetActive(false);
				if (_Default != null)
				{
					_Default.SetActive(false);
				}
			}
			
			//RamdomBox
			if(_Today != null)
			{
				// Box days only: cells 1 and 3 open a random box instead of collecting.
				if( _index == _toDay )
				{
					if( _index == 1 || _index == 3 )
					{
						(ObjectUtil.Find( _Default, "UpFont")).GetComponent<ImageFont>().text = "50,000";
						(ObjectUtil.Find( _Today, "UpFont")).GetComponent<ImageFont>().text = "50,000";
						Button ramdomBox = _Today.GetComponent<Button>();
						if( ramdomBox != null )
						{
							ramdomBox.onClick.AddListener( () => { _parent.ClickRandomBox( ramdomBox ); } );
						}
					}
					else
					{
						Button todayCollect = _Today.GetComponent<Button>();
						if( todayCollect != null )
						{
							// Adding the listener when init is true and removing it when init is
							// false means a later SetUi(..., false) on the same cell takes off the
							// ClickToDay listener that an earlier SetUi(..., true) put on.
							if( init )
								todayCollect.onClick.AddListener(_parent.ClickToDay);
							else
								todayCollect.onClick.RemoveListener(_parent.ClickToDay);
						}
					}
				}
				else
				{
					Button todayCollect = _Today.GetComponent<Button>();
					if( todayCollect != null )
					{
						if( init )
							todayCollect.onClick.AddListener(_parent.ClickToDay);
						else
							todayCollect.onClick.RemoveListener(_parent.ClickToDay);
					}
				}
			}

			//coin
			if(_ImgFontObject)
			{
				_imgFont = _ImgFontObject.GetComponent<ImageFont>();
				// Amounts come from stamp.data by the cell index. With the "#,###" format, an
				// amount of 0 shows as an empty text.
				_imgFont.text = stamp.data[index].ToString("#,###");
			}
		}
	}

	public class CRandomBox
	{
		public int 		 _index;
		public CDailyStampLayer _parent;
		public GameObject _ui;
		public GameObject _Open;
		public GameObject _Close;
		public ImageFont  _OpenImgFont;
		public ImageFont  _CloseImgFont;
		public Animator	  _OpenAni;

		public void SetUi( CDailyStampLayer parent, int index, GameObject g, DailyStampData stamp )
		{
			_index 	= index;
			_ui 	= g;
			_parent = parent;

			_Open  	  		= ObjectUtil.Find( _ui, "Open" );
			_Close 	  		= ObjectUtil.Find( _ui, "Close" );
			_OpenImgFont  	= ObjectUtil.Find( _Open, "ImgFont" ).GetComponent<ImageFont>();
			_CloseImgFont 	= ObjectUtil.Find( _Close, "ImgFont" ).GetComponent<ImageFont>();

			Button ramdomBox = _ui.GetComponent<Button>();
			if( ramdomBox != null)
			{
				// The lambda captures the index parameter, so each box reports its own position to
				// OpenRandomBox.
				ramdomBox.onClick.AddListener( () => { _parent.OpenRandomBox( index ); } );
			}

			_OpenAni = ObjectUtil.Find(_ui, "BoxAni").GetComponent<Animator>();
		}

		public void Open( int val )
		{
			_OpenImgFont.text = val.ToString("#,###");
			_OpenAni.SetInteger("state", 1);			
		}

		public void Close( int val )
		{
			_CloseImgFont.text = val.ToString("#,###");

			// Close sets state 2 and swaps the Open child for the Close child, so the amount
			// written just above is the one left visible. Open only sets state 1.
			_OpenAni.SetInteger("state", 2);
			_Open.SetActive(false);
			_Close.SetActive(true);
		}
	}
}
