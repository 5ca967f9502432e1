/*
 * Carries an event name and one optional payload from EventDispatcher to its listeners; the
 * payload is written through UserData and read back typed.
 */
using UnityEngine;

namespace SytaTo
{
	public class CustomEvent
	{
		private string eventName = null;
		private object userData = null;

		public CustomEvent(string eventName)
		{
			this.eventName = eventName;
			this.userData = null;
		}

		public string EventName
		{
			get { return eventName; }
		}

		public object UserData
		{
			set { userData = value; }
		}

		/// <summary>
		/// A payload of another type yields default(T); for example, a boxed int read with
		/// GetData&lt;bool&gt;() gives false.
		/// </summary>
		public T GetData<T>() where T : struct
		{
			if (userData is T)
			{
				return (T)userData;
			}

			return default(T);
		}

		public T GetUserData<T>() where T : class
		{
			if (userData == null)
			{
				return null;
			}

			return userData as T;
		}

		public object GetUserObject()
		{
			return userData;
		}
	}
}
