/*
 * Base user record with id, name, picture URL, level and kind. Id starts as "0", and Name and
 * PictureUrl start as empty strings. The friend subclasses set the kind in their constructors;
 * otherwise it stays Unknown.
 */
namespace SytaTo
{
	public class User
	{
		protected string _id = "0";
		protected string _name = string.Empty;
		protected string _pictureUrl = string.Empty;
		protected int _level;
		protected UserKind _userKind = UserKind.Unknown;

		public User()
		{

		}

		public string Id
		{ 
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}

		public string Name
		{ 
			get
			{
				return _name;
			}
			set
			{
				_name= value;
			}
		}

		public string PictureUrl
		{ 
			get
			{
				return _pictureUrl;
			}
			set
			{
				_pictureUrl = value;
			}
		}

		public int Level
		{ 
			get
			{
				return _level;
			}
			set
			{
				_level = value;
			}
		}

		public UserKind UserKind
		{ 
			get
			{
				return _userKind;
			}
			set
			{
				_userKind = value;
			}
		}
	}
}
