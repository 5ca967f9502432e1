/*
 * Weighted picker: Add keeps each nonzero weight with its id, and Choice maps a number in
 * 0..ValueTotal-1 to the id whose cumulative span holds it, or -1.
 */
using System.Collections.Generic;
using UnityEngine;

public class BEChoice
{
	private List<int> IDs = new List<int>();
	private List<int> Values = new List<int>();
	public int ValueTotal;
	
	public BEChoice()
	{
		
	}
	public void Clear()
	{
		IDs.Clear();
		Values.Clear();
		ValueTotal = 0;
	}
	public void Add(int id, int value)
	{
		if(value == 0) return;
		IDs.Add(id);
		Values.Add(value);
		ValueTotal += value;
	}
	/// <summary>
	/// Weights 3 and 5 give spans 0-2 and 3-7; choice 4 fails the first test, drops to 1, then
	/// returns the second id.
	/// </summary>
	public int Choice(int choice)
	{
		if(choice < 0 || ValueTotal <= choice) return -1;
		for (int nEnum=0;nEnum< Values.Count;nEnum++)
		{
			if (choice < Values[nEnum])
				return IDs[nEnum];
			
			choice -= Values[nEnum];
		}
		return -1;
	}
}
