/*
 * Holds one pay entry of a spin result as public fields; ToString formats it for logging and
 * expands the pos bit mask into the indexes of its set bits.
 */
using System;

namespace SytaTo
{
	public class PayData
	{
		public int line;
		public int pos;
		public ulong pay;
		public ulong oripay;
		public ulong ori;
		public int mul;
		public int fiveofakind;
		public int freegame;
		public int bucks;
		public ulong prog;

		public PayData()
		{
		}

		public override string ToString()
		{
			string log = string.Empty;
			string logpos = string.Empty;

			// Example: pos 13 is binary 1101, so logpos becomes " 3 2 0", listing the highest bit
			// first.
			string tmp = Convert.ToString(pos, 2);
			for (int i = 0; i < tmp.Length; ++i)
			{
				if (tmp.Substring(i, 1) == "1")
					logpos += " " + (tmp.Length - (i + 1));
			}

			log = "line = " + line + ":pos = " + pos + "(" + logpos + "):pay = " + pay + ":oripay = " + oripay + " :ori = " + ori + ":mul = " + mul + ":freegame = " + freegame + ":bucks = " + bucks + ":prog = " + prog;
			return log;

		}
	}
}
