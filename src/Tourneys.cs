/*
 * Plain data holders: Tourneys describes one tourney with its times as strings, and TourneyList
 * wraps an array of them together with response envelope fields.
 */
namespace SytaTo
{
	public class Tourneys 
	{
		public string tourney_id;
		public string dt;
		public string name;
		public string start_time;
		public string duration;
		public string state;
		public int start_unix;

		public Tourneys(){}
	}

	public class TourneyList
	{
		public int now;
		public Tourneys[] tourneys;
		public string is_valid;
		public string proto;
		public string userid;
		public string appid;
		public int ts;
		
		public TourneyList(){}
	}
}
