using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;

namespace SytaTo
{
	/// <summary>
	/// Pairs a target Image with its completion callback. Equality covers both, so the same pair is
	/// registered only once.
	/// </summary>
	internal class DownloadCallback
	{
		private System.Action<string, Image, Texture2D> _callback;
		private Image _image;

		/// <summary>
		/// Initializes a new instance of the <see cref="DownloadCallback"/> class.
		/// </summary>
		/// <param name="image">Image component to set loaded texture</param>
		/// <param name="callback">function to be invoked after download complete</param>
		public DownloadCallback(Image image, System.Action<string, Image, Texture2D> callback)
		{
			_image = image;
			_callback = callback;
		}

		public void Invoke(Texture2D texture, string url = "")
		{
			// Skipped when the Image is null. Unity's == also treats a destroyed Image as null.
			if (_callback != null && _image != null)
				_callback(url, _image, texture);
		}

		public override bool Equals(object obj)
		{
			DownloadCallback t = obj as DownloadCallback;
			if (t == null)
				return false;

			// Delegate equality matches the same method on the same target, so separately created
			// delegates for one method still compare equal.
			return t._image == _image && t._callback == _callback;
		}

		/// <summary>
		/// Sum of the image and callback hashes. It falls back to the object hash when that sum is
		/// 0.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 0;
			if (_image != null)
				hash += _image.GetHashCode();
			if (_callback != null)
				hash += _callback.GetHashCode();
			if (hash == 0)
				hash = base.GetHashCode();

			return hash;
		}
	}

	/// <summary>
	/// One image request: its cache and save settings, target folders and every callback waiting on
	/// it.
	/// </summary>
	internal class DownloadingImage
	{
		private string _url;
		private bool _cache;
		private ImageCacheType _cacheType;
		private bool _save;
		private string _fileName;
        private List<string> _folder;
		private List<DownloadCallback> _callbacks;

        /// <summary>
		/// Initializes a new instance of the <see cref="DownloadingImage"/> class.
		/// </summary>
		/// <param name="url">url of image to download</param>
		/// <param name="cache">set true to store texture into memory cache</param>
		/// <param name="cacheType">type of memory cache</param>
		/// <param name="save">set true to save file in the local disk</param>
		public DownloadingImage(string url, bool cache, ImageCacheType cacheType, bool save)
		{
			_url = url;
			_cache = cache;
			_cacheType = cacheType;
			_save = save;

			// The file name comes from the URL through CImageManager.
			_fileName = CImageManager.GetUrlFromFileName(url);
            _callbacks = new List<DownloadCallback>();
            _folder = new List<string>();
		}
		
		public string Url { get { return _url; } }
		public bool Cache { get { return _cache; } }
		public ImageCacheType CacheType { get { return _cacheType; } }
		public bool Save { get { return _save; } }
		public string FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
		}

        public List<string> Folder	{ get { return _folder; }	}

		public List<DownloadCallback> Callbacks { get { return _callbacks; } }

		/// <summary>
		/// Adds the callback.
		/// </summary>
		/// <param name="image">Image.</param>
		/// <param name="callback">Callback.</param>
		public void AddCallback(Image image, System.Action<string, Image, Texture2D> callback)
		{
			DownloadCallback target = new DownloadCallback(image, callback);
			if (!_callbacks.Contains(target))
				_callbacks.Add(target);
		}

        public void AddFolder(string folder)
        {
            // Null or empty folders are ignored, and a folder already listed is not added again.
            if (!string.IsNullOrEmpty(folder))
            {
                if (!_folder.Contains(folder))
                {
                    _folder.Add(folder);
                }
            }
        }

		/// <summary>
		/// Invokes the update cb.
		/// </summary>
		/// <param name="texture">Texture.</param>
		public void InvokeCallback(Texture2D texture)
		{
			// Every waiting callback gets the same texture together with this request's URL.
			for (int i = 0; i < _callbacks.Count; i++)
				_callbacks[i].Invoke(texture, _url);
		}
	}
}
