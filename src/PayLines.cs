/*
 * Plain holder for a payline count, payline and bet-channel tables, and initial bets.
 */
using UnityEngine;

namespace SytaTo
{
    public class PayLines
    {
        public int payline;
		public int[][] paylines; 
		public int[][] betchans;
        public int[] initbets;
	}
}
