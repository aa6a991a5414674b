/*
 * Read-only wrappers, one for each kind of authentication value, each holding a string fixed in
 * its constructor. Every ToString prints the type name followed by the value in braces, for
 * example Sid{abc]. Token keeps a wmid as well but does not print it.
 */
using SelmeRen.Streamer.Logging;
using System.Text;
namespace SelmeRen.Streamer.Client.Auth
{
	public class Sid : AuthToken
	{
		private string _value;
		
		public Sid(string sid)
		{
			_value = sid;
		}
		
		public string Value {
			get
			{
				return _value;
			}
		}

		/// <summary>
		/// A null value appends nothing, so new Sid(null), which AuthService can return, prints as
		/// Sid{}.
		/// </summary>
		public override string ToString ()
		{
			StringBuilder str = new StringBuilder();
			str.Append(GetType().Name);
			str.Append("{");
			str.Append(Value);
			str.Append("}");
			return str.ToString();
		}
	}
	
	public class Wmid : AuthToken
	{
		private string _value;
		
		public Wmid(string wmid)
		{
			_value = wmid;
		}
		
		public string Value {
			get
			{
				return _value;
			}
		}

		public override string ToString ()
		{
			StringBuilder str = new StringBuilder();
			str.Append(GetType().Name);
			str.Append("{");
			str.Append(Value);
			str.Append("}");
			return str.ToString();
		}
	}
	
		/// <summary>
		/// Stores the token together with the wmid it was issued for. Neither value is checked for
		/// null.
		/// </summary>
		public class Token : AuthToken
		{
			private string _value;
			private string _wmid;

			public Token(string token, string wmid )
			{
				_value = token;
				_wmid = wmid;
			}

			public string Value {
				get
				{
					return _value;
				}
			}

			public string Wmid {
				get
				{
					return _wmid;
				}
			}

			public override string ToString ()
			{
				StringBuilder str = new StringBuilder();
				str.Append(GetType().Name);
				str.Append("{");
				str.Append(Value);
				str.Append("}");
				return str.ToString();
			}
		}
	
	public class OAuthToken : AuthToken
	{
		private string _value;

		public OAuthToken(string token)
		{
			_value = token;
		}

		public string Value {
			get
			{
				return _value;
			}
		}

		public override string ToString ()
		{
			StringBuilder str = new StringBuilder();
			str.Append(GetType().Name);
			str.Append("{");
			str.Append(Value);
			str.Append("}");
			return str.ToString();
		}
	}
}
