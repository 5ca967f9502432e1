/*
 * Describes one slot machine in the lobby. It carries catalogue fields that are filled from JSON
 * or copied from another SlotData, lobby flags, and references to the Unity buttons and objects
 * that display the slot. SetSlotJsonData fills the server fields and derives assetBundle; SetData
 * copies catalogue fields from one instance to another.
 */
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
	public class SlotKind
	{
		public const int landing = -5;
		public const int comingsoon = 99990;
	}

	public class SlotData
	{
		public string name;
		public int kind;
		public string scene;
		public string assetBundle;
		public int level;
		public int order;
		public bool slock;
		public bool isnewopen;
		public bool isdownload;
		public bool permanent;
		public string badge;
		public string image;
		public double release;
		public string version;
		public int lastplay;
		public SlotState slotState;
		public bool isnewslot;
		public bool isfeatured;
		public bool islastplayed;
		public bool iscomingsoon;
		public bool isevent;
		public bool islandingpage;
        public bool ismystery;
        public bool isopentoall;
        public bool isupdate;

        public string landingBadge;	

		public Button machineBtn = null;
		public Button mysteryBtn = null;
        public Button missionBtn = null;

        public GameObject machineObject = null;
		public GameObject machineBT = null;
		public GameObject mysteryBT = null;
		public GameObject statusObject = null;
		public GameObject lockObject = null;
		public GameObject unlockObject = null;
		public GameObject mysteryObject = null;
        public GameObject mysteryFirstObject = null;
        public GameObject missionLeftObject = null;
        public GameObject missionRightObject = null;
        public GameObject downloadObject = null;
		public GameObject playObject = null;
		public GameObject comingObject = null;
		public GameObject loadingObject = null;
		public GameObject parentObject = null;

        public bool mysteryFirstOpen = false;

        public long lastAniTime = 0;
        public bool playAni = true;

        public GameObject stagePage = null;
		public int stagePosition;

        public RectTransform progressBar;
        public ImageFont progressTxt;

		public SlotData ()
		{
		}

		/// <summary>
		/// Only these seven keys are read; level, order, version and the lobby flags keep whatever
		/// values they already had.
		/// </summary>
		public void SetSlotJsonData(JsonData json)
		{
			this.permanent = JsonWrapper.GetBoolean(json, "permanent");
			this.badge = JsonWrapper.GetString(json, "badge");
			this.scene = JsonWrapper.GetString(json, "scene");
			this.name = JsonWrapper.GetString(json, "name");
			this.kind = JsonWrapper.GetInt(json, "kind");
			this.image = JsonWrapper.GetString(json, "image");
			this.release = JsonWrapper.GetDouble(json, "release");
			// The bundle name is the scene name in lower case, so a scene "Reels" gives "reels".
			// ToLower is called on scene directly, so the JSON must supply a scene string or this
			// line throws.
			this.assetBundle = this.scene.ToLower();
		}

		/// <summary>
		/// Copies catalogue fields only. order, the lobby flags (isnewslot, isfeatured,
		/// islastplayed, iscomingsoon, isevent, islandingpage, ismystery, isopentoall, isupdate),
		/// the animation and progress state, and every Button and GameObject reference keep this
		/// instance's values.
		/// </summary>
		public void SetData(SlotData other)
		{
			this.name = other.name;
			this.kind = other.kind;
			this.scene = other.scene;
			this.assetBundle = other.assetBundle;
			this.level = other.level;
			this.slock = other.slock;
			this.isnewopen = other.isnewopen;
			this.isdownload = other.isdownload;
			this.permanent = other.permanent;
			this.badge = other.badge;
			this.image = other.image;
			this.release = other.release;
			this.version = other.version;
			this.lastplay = other.lastplay;
			this.landingBadge = other.landingBadge;
			this.slotState = other.slotState;
		}
	}
}
