/*
 * Compile-time settings shared by the game: environment and build labels, server, store and policy
 * addresses, social-platform identifiers, default key strings, install-attribution parameter names
 * with their default values, and slot display names.
 */
using System;

namespace SytaTo
{
	public class Constants
	{
		/// <summary>
		/// Because these are const, their values are copied into each referencing assembly at
		/// compile time, so changing one means rebuilding every user.
		/// </summary>
		public const string ENV	 				= "LIVE";
		public const string VERSION	 			= "1.3.4";
		public const string BUILD	 			= "309";
		public const string GAME_SERVER_HOST 	= "https://game.example";
		public const string PACKAGENAME			= "com.lantavex.sytatoslots";
		public const string MARKET 				= "GOOGLE";
		public const string MARKET_LINK			= "https://play.google.com/store/apps/details?id=com.lantavex.sytatoslots";
		
		public const string FACEBOOK_APPID			 	= "YOUR_FACEBOOK_APP_ID";
		public const string GIFT_OBJECT_ID					= "YOUR_GIFT_OBJECT_ID";
		public const string INVITE_OBJECT_ID				= "YOUR_INVITE_OBJECT_ID";
		public const string APPLICATION_NAME		 		= "7Luck Vegas - Free Slots";
		public const string APPLICATION_NAMESPACE	 		= "sytatovegas";
		
		// facebook link
		public const string FANPAGE_LINK					= "https://www.facebook.com/sytatovegas";
		
		// application link
		public const string PRIVACY_LINK 					= "https://service.example/7luckvegas/service/privacy.php";
		public const string SERVICE_LINK 					= "https://service.example/7luckvegas/service/terms.php";
		
		/// <summary>
		/// Key strings named for AES, HMAC and an initial AES key, stored as plain compile-time
		/// constants.
		/// </summary>
		public const string DEFAULT_AES_KEY					= "YOUR_DEFAULT_AES_KEY";
		public const string DEFAULT_HMAC_KEY				= "YOUR_DEFAULT_HMAC_KEY";
		public const string DEFAULT_INIT_AES_KEY			= "YOUR_DEFAULT_INIT_AES_KEY";

		// application attribute definition
		public const string UTM_CAMPAIGN					= "utm_campaign";
		/// <summary>
		/// Attribute names for campaign, source, medium, content, reward and nan_pid values.
		/// </summary>
		public const string UTM_SOURCE						= "utm_source";
		public const string UTM_MEDIUM						= "utm_medium";
		public const string UTM_CONTENT						= "utm_content";
		public const string REWARD_CAT						= "reward_cat";
		public const string REWARD_KEY						= "reward_key";
		public const string NANI_NAN_PID					= "nan_pid";
		
		/// <summary>
		/// Default attribute values: one organic source per platform, and "none" for medium and
		/// content.
		/// </summary>
		public const string FB_UTM_SOURCE					= "fb_organic";
		public const string ANDROID_UTM_SOURCE				= "android_organic";
		public const string IOS_UTM_SOURCE					= "ios_organic";
		public const string DEFAULT_UTM_MEDIUM				= "none";
		public const string DEFAULT_UTM_CONTENT				= "none";
		
		/// <summary>
		/// Indexed directly by slot id: entry 0 is empty so ids 1 through 15 land on their names.
		/// static readonly fixes the reference, but the elements can still be reassigned.
		/// </summary>
		public static readonly string[] SLOTNAME =
		{
			String.Empty,
			//Id 1-5
			"Double Fortune Jewels",
			"Shiny Pearl",
			"Crazy Wild",
			"Millionaire's Fortune",
			"Gold Bomb",
			//Id 6-10
			"Buffalo Coin",
			"Gloden Diamonds",
			"Black Pearl",
			"Wolf Jackpot",
			"Impeial Garden",
			//Id 11
			"Sizzling Sevens",
			//Id 12
			"Mustang Rush",
			//Id 13
			"Fortune Piggy",
			//Id 14
			"Queen of Atlantis",
			//Id 15
			"Buggalo Extreme",
		};
	}
}
