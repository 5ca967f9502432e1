/*
 * Holds key/value pairs up to a capacity, dropping the least recently used key when full. A
 * Dictionary stores the pairs while a LinkedList orders the keys with the most recent first, so
 * every change must touch both. Add and successful lookups move a key to the front; eviction
 * removes from the back.
 */
using System;
using System.Collections.Generic;

namespace SytaTo
{
	/// <summary>
	/// LRU(Least Recently Used) Dictionary
	/// </summary>
	public class LRUDictionary<K, V> where K : class where V : class
	{
		private Dictionary<K, V> _dictionary;
		private LinkedList<K> _keyLRU = null;
		private int _capacity;
		
		public LRUDictionary(int _capacity = 100)
		{
			this._capacity = _capacity;
			_dictionary = new Dictionary<K, V>();
			_keyLRU = new LinkedList<K>();
		}
		
		public int Capacity
		{
			get
			{
				return _capacity;
			}
			set
			{
				int sizeBefore = _capacity;
				_capacity = value;
				
				// Only shrinking prunes entries; raising the capacity leaves them as they are.
				if (sizeBefore > _capacity) {
					Resize();
				}
			}
		}
		
		public V Add(K key, V value, bool overwrite = true)
		{
			// Null keys and values are refused, which lets a null result mean "absent".
			if (key == null || value == null) {
				return null;
			}
			
			V oldValue = null;
			_dictionary.TryGetValue(key, out oldValue);
			
			// With overwrite off, the existing value returns and its recency does not change.
			if (oldValue != null && overwrite == false) {
				return oldValue;
			}
			
			if (oldValue != null) {
				Remove(key);
			}
			
			// Evicts the back key first: capacity 2 holding [B, A], adding C drops A and leaves
			// [C, B].
			if (_keyLRU.Count >= _capacity) {
				LinkedListNode<K> node = _keyLRU.Last;
				_keyLRU.RemoveLast();
				_dictionary.Remove(node.Value);
			}
			
			_keyLRU.AddFirst(key);
			_dictionary.Add(key, value);
			
			return value;
		}
		
		public void Remove(K key)
		{
			_dictionary.Remove(key);
			
			// LinkedList.Find scans from the front, so Remove and lookups cost time linear in the
			// entry count.
			LinkedListNode<K> node = _keyLRU.Find(key);
			if (node != null) {
				_keyLRU.Remove(node);
			}
		}

		public V TryGetValue(K key)
		{
			V value = null;
			_dictionary.TryGetValue(key, out value);
			// A hit moves the key to the front; a miss returns null and leaves the order alone.
			if (value != null) {
				LinkedListNode<K> node = _keyLRU.Find(key);			
				if (node != null) {
					K k = node.Value;
					_keyLRU.Remove(node);
					_keyLRU.AddFirst(k);
				}
				else {
					_keyLRU.AddFirst(key);
				}
			}
			
			return value;
		}
		
		/// <summary>
		/// capacity(-size)크기 만큼 오래된 테이블을 정리
		/// </summary>
		private void Resize()
		{
			if (_capacity >= _keyLRU.Count) {	// 줄이고자 하는 크기가 LRU 크기보다 크거나 같으면
				return;
			}
			// _capacity < _keyLRU.Count
			
			while(true) {
				LinkedListNode<K> node = _keyLRU.Last;
				_keyLRU.RemoveLast();
				_dictionary.Remove(node.Value);
				
				// Each pass drops the oldest key until the count equals the new capacity.
				if (_capacity == _keyLRU.Count) {
					break;
				}
			}
		}
	}
}
