/*
 * Gives each cell a reuse key, which is its runtime class name.
 */
using UnityEngine;

namespace SytaTo
{
	public class TableViewCell : MonoBehaviour 
	{
		public virtual string reuseIdentifier
		{
			get {
				return this.GetType().Name;			
			}
		}
	}
}
