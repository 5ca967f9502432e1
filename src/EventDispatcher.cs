/*
 * Keeps a process-wide registry of listeners keyed by event name and calls them when an event with
 * that name is dispatched. Each name maps to a linked list of items holding a target, which
 * identifies the registration for removal, and a callback. Items are appended, so they run in
 * registration order. The dispatch overloads wrap their argument in a CustomEvent and forward to
 * DispatchCustomEvent(CustomEvent). Once Dispose sets the static flag, adding, removing and
 * dispatching all return without doing anything.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace SytaTo
{
	/// <summary>
	/// Event listener item.
	/// </summary>
	internal class EventListenerItem
	{
		public string eventName = null;
		public object target = null;
		public EventListener listener = null;

		public EventListenerItem(string eventName, object target, EventListener listener)
		{
			this.eventName = eventName;
			this.target = target;
			this.listener = listener;
		}
	}

	/// <summary>
    /// Event dispatcher exception.
    /// </summary>
	public class EventDispatcherException : Exception
	{

		public EventDispatcherException(string message) : base(message)
		{

		}
	}

	/// <summary>
	/// Event dispatcher.
	/// </summary>
	public class EventDispatcher
	{
		private const string LOG_TAG = "EventDispatcher";

		private static EventDispatcher instance = null;
		private static bool dispose = false;

		/// <summary>
		/// Both RemoveEventListener overloads delete a key once its list is empty, so a name whose
		/// listeners were all removed does not stay in the map.
		/// </summary>
		private Dictionary<string, LinkedList<EventListenerItem>> eventListenerMap = new Dictionary<string, LinkedList<EventListenerItem>>();

		private List<Action> performList = new List<Action>();

		private EventDispatcher()
		{

		}

		/// <summary>
		/// Gets the <see cref="SytaTo.EventDispatcher"/> instance.
		/// </summary>
		/// <value>The instance.</value>
		public static EventDispatcher Instance {
			// Created lazily on first access. The same instance is kept after Dispose, which
			// leaves it inert rather than replacing it.
			get {
				if (instance == null) {
					instance = new EventDispatcher();
				}

				return instance;
			}
		}

		public static bool IsDispose {
			get {
				return dispose;
			}
		}

		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
			// The flag is static and nothing in this class clears it, so after this call the
			// dispatcher stays inactive for the rest of the process.
			dispose = true;
			eventListenerMap.Clear();
		}

		/// <summary>
		/// Adds the event listener.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		/// <param name="target">Target.</param>
		/// <param name="listener">Listener.</param>
		public void AddEventListener(string eventName, object target, EventListener listener)
		{
			if (dispose) {
				return;
			}

			if (target == null) {
				throw new EventDispatcherException("Target is null");
			}

			if (String.IsNullOrEmpty(eventName)) {
				throw new EventDispatcherException("Name is empty");
			}

			if (listener == null) {
				throw new EventDispatcherException("Listener is null");
			}

			LinkedList<EventListenerItem> itemList = null;
			eventListenerMap.TryGetValue(eventName, out itemList);
			if (itemList == null) {
				itemList = new LinkedList<EventListenerItem>();
				eventListenerMap.Add(eventName, itemList);
			}

			// No duplicate check is made, so adding the same target and listener twice makes the
			// listener run twice per dispatch.
			EventListenerItem item = new EventListenerItem(eventName, target, listener);
			itemList.AddLast(item);
		}

		/// <summary>
		/// Removes the event listener.
		/// </summary>
		/// <param name="target">Target.</param>
		public void RemoveEventListener(object target)
		{
			if (dispose) {
				return;
			}

			if (target == null) {
				throw new EventDispatcherException("Target is null");
			}

			if (eventListenerMap.Count == 0) {
				return;
			}

			// Empty keys are collected and removed after the loop because removing dictionary
			// entries while enumerating it would throw InvalidOperationException.
			List<string> emptyKeys = new List<string>();
			foreach (KeyValuePair<string, LinkedList<EventListenerItem>> pair in eventListenerMap)
			{
				LinkedList<EventListenerItem> itemList = pair.Value;
				string key = pair.Key;

				if (itemList == null || itemList.Count == 0) {
					continue;
				}

				LinkedListNode<EventListenerItem> next;
				LinkedListNode<EventListenerItem> node = itemList.First;
				while (node != null) {
					// Next is read before Remove because a removed node is detached and its Next
					// becomes null.
					next = node.Next;
					EventListenerItem item = node.Value;
					if (item == null) {
						itemList.Remove(node);
						node = next;
						continue;
					}

					// Targets are compared by reference, so every item registered with this exact
					// object is removed, under any event name.
					if (item.target == target) {
						itemList.Remove(node);
					}
					node = next;
				}

				if (itemList.Count == 0) {
					emptyKeys.Add(key);
				}
			}

			int count = emptyKeys.Count;
			if (count > 0) {
				for (int i = 0; i < count; i++) {
					eventListenerMap.Remove(emptyKeys[i]);
				}
			}
		}

		/// <summary>
		/// Removes the event listener.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		/// <param name="target">Target.</param>
		public void RemoveEventListener(string eventName, object target)
		{
			if (dispose) {
				return;
			}

			if (target == null) {
				throw new EventDispatcherException("Target is null");
			}

			if (String.IsNullOrEmpty(eventName)) {
				throw new EventDispatcherException("Name is empty");
			}

			LinkedList<EventListenerItem> itemList = null;
			eventListenerMap.TryGetValue(eventName, out itemList);

			if (itemList == null) {
				return;
			}

			LinkedListNode<EventListenerItem> next;
			LinkedListNode<EventListenerItem> node = itemList.First;
			while (node != null) {
				next = node.Next;
				EventListenerItem item = node.Value;
				if (item == null) {
					itemList.Remove(node);
					node = next;
					continue;
				}

				if (item.target == target) {
					itemList.Remove(node);
				}
				node = next;
			}

			// Only items under this name are removed; a target registered under two names keeps
			// its other registration.
			if (itemList.Count == 0) {
				eventListenerMap.Remove(eventName);
			}
		}

		/// <summary>
		/// Dispatchs the custom event.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		/// <param name="rc">Rc.</param>
		public void DispatchCustomEvent(string eventName, int rc)
		{
            if (dispose)
            {
                return;
            }

            if (String.IsNullOrEmpty(eventName)) {
                return;
            }

            CustomEvent evt = new CustomEvent(eventName);
            // The int is boxed into the payload, and listeners read it back with GetData<int>().
            evt.UserData = rc;
			DispatchCustomEvent(evt);
		}

		/// <summary>
		/// Dispatchs the custom event.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		public void DispatchCustomEvent(string eventName)
		{
			if (String.IsNullOrEmpty(eventName)) {
				return;
			}

			if (dispose) {
				return;
			}

			CustomEvent evt = new CustomEvent(eventName);
			DispatchCustomEvent(evt);
		}

		/// <summary>
		/// Dispatchs the custom event.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		/// <param name="rv">If set to <c>true</c> rv.</param>
		public void DispatchCustomEvent(string eventName, bool rv)
		{
            if (dispose)
            {
                return;
            }

            if (String.IsNullOrEmpty(eventName)) {
                return;
            }

            CustomEvent evt = new CustomEvent(eventName);
            evt.UserData = rv;
			DispatchCustomEvent(evt);
		}

		/// <summary>
		/// Dispatchs the custom event.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		/// <param name="obj">User data.</param>
		public void DispatchCustomEvent(string eventName, object obj)
		{
			if (String.IsNullOrEmpty(eventName)) {
				return;
			}

			if (dispose) {
				return;
			}

			CustomEvent evt = new CustomEvent(eventName);
			evt.UserData = obj;
			DispatchCustomEvent(evt);
		}
		/// <summary>
		/// Dispatchs the custom event.
		/// </summary>
		/// <param name="evt">Evt.</param>
		public void DispatchCustomEvent(CustomEvent evt)
		{
			if (evt == null) {
				return;
			}

			if (dispose) {
				return;
			}

			if (String.IsNullOrEmpty(evt.EventName)) {
				return;
			}

			LinkedList<EventListenerItem> itemList = null;
			eventListenerMap.TryGetValue(evt.EventName, out itemList);

			if (itemList == null || itemList.Count == 0) {
				return;
			}

			// Listeners run over a copy of the list, so a listener that adds or removes listeners
			// changes the next dispatch, not this one. An exception thrown by a listener stops the
			// remaining listeners.
			foreach (EventListenerItem item in new List<EventListenerItem>(itemList))
			{
				if (item != null) {
					item.listener(evt);
				}
			}
		}
    }
}
