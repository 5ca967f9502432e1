/*
 * Static helpers that build writable file paths per platform, shuffle arrays and lists in place
 * with Unity's random generator, and create or delete directories. Directory errors come back as
 * false instead of being thrown.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SytaTo
{
	public class CUtil
	{
		public static CUtil _instance;
		
		public static CUtil Instance
		{
			get
			{
				if(_instance != null) return _instance;
				
				if(_instance == null) _instance = new CUtil(); 
				
				return _instance;
			}
		}
		
		/// <summary>
		/// On iPhone it drops the last five characters of dataPath, cuts from the last '/', and
		/// appends Documents, so "/a/b/X.app/Data" gives "/a/b/Documents/file". On Android and
		/// elsewhere it uses the parent folder of persistentDataPath or dataPath. A path with no
		/// '/' makes Substring throw.
		/// </summary>
		public static string pathForDocumentsFile(string filename)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
				path = path.Substring(0, path.LastIndexOf('/'));
				return Path.Combine(Path.Combine(path, "Documents"), filename);
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				string path = Application.persistentDataPath;
				path = path.Substring(0, path.LastIndexOf('/'));
				return Path.Combine(path, filename);
			}
			else
			{
				string path = Application.dataPath;
				path = path.Substring(0, path.LastIndexOf('/'));
				return Path.Combine(path, filename);
			}
		}
		
		public static void ShuffleArray<T>(T[] array)
		{
			int randomIndex1, randomIndex2;
			T value;
			// Performs Length swaps, each between two independently drawn indices from 0 to
			// Length-1 (the int max of Range is exclusive). Equal indices leave the array
			// unchanged, and an empty array is never touched.
			for (int i=0; i<array.Length; i++)
			{
				randomIndex1 = UnityEngine.Random.Range(0, array.Length);
				randomIndex2 = UnityEngine.Random.Range(0, array.Length);
				
				value = array[randomIndex1];
				array[randomIndex1] = array[randomIndex2];
				array[randomIndex2] = value;
			}
		}
		
		public static void ShuffleList<T>(List<T> list)
		{
			int randomIndex1, randomIndex2;
			T value;
			for (int i=0; i<list.Count; i++)
			{
				randomIndex1 = UnityEngine.Random.Range(0, list.Count);
				randomIndex2 = UnityEngine.Random.Range(0, list.Count);
				
				value = list[randomIndex1];
				list[randomIndex1] = list[randomIndex2];
				list[randomIndex2] = value;
			}
		}

		public static string GetPersistentDataPath(string path)
		{
			string _path = path;
			// Strips one leading '/' because Path.Combine returns a rooted second argument on its
			// own, which would discard persistentDataPath. A null path throws here.
			if(path.StartsWith("/"))
			{
				_path = path.Substring(1);
			}
			
			return Path.Combine(Application.persistentDataPath, _path);			
		}

		public static bool MkDir(string path, bool remake=false)
		{
			try
			{
				if(string.IsNullOrEmpty(path))
				{
					return false;
				}

				// An existing directory with remake false is accepted as is. With remake set it is
				// deleted recursively and then recreated. Null or empty paths and any IO exception
				// return false.
				bool exist = Directory.Exists(path);
				if(exist && !remake)
				{					
					return true;
				}
				else if(exist && remake)
				{
					Directory.Delete(path, true);
				}
				Directory.CreateDirectory(path);
			}
			catch(Exception e)
			{
				return false;
			}
			return true;
		}

		public static bool DelDir(string path, bool recursive = true)
		{
			try
			{
				// A missing directory counts as success. With recursive false, a non-empty
				// directory makes Delete throw, and the method returns false.
				if(!Directory.Exists(path))
				{
					return true;
				}
				Directory.Delete(path, recursive);
			}
			catch(Exception e)
			{
				return false;
			}
			return true;
		}
	}
}
