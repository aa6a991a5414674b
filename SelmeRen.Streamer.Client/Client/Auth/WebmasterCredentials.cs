using System;
using System.Text;
namespace SelmeRen.Streamer.Client.Auth
{
	/// <summary>
	/// Base of the credentials a stream is opened with.
	/// </summary>
	public abstract class AuthCredentials
	{
	}

	/// <summary>
	/// Represents a set of credentials in order to authenticate with the streamer.
	/// </summary>
	public class WebmasterCredentials : AuthCredentials
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="WebmasterCredentials"/> class.
		/// </summary>
		/// <param name="wmid">The Webmaster Number.</param>
		public WebmasterCredentials(string wmid) 
		{
			// Stored as given, with no check for null or format.
			Wmid = wmid;
		}
		
		/// <summary>
		/// Gets or sets the wmid.
		/// </summary>
		/// <value>The Webmaster Number.</value>
		public string Wmid { get; private set; }
		
		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="WebmasterCredentials"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="WebmasterCredentials"/>.</returns>
		public override string ToString ()
		{
			StringBuilder str = new StringBuilder();
			str.Append(GetType().Name);
			str.Append("{");
			str.Append("wmid=").Append(Wmid);
			str.Append("}");
			return str.ToString();
		}
	}
	
	/// <summary>
	/// AuthService.Authenticate reads all three values into its request body.
	/// </summary>
	public class EnduserCredentials : AuthCredentials
	{
		public EnduserCredentials(string wmid, string username, string password)
		{
			Wmid = wmid;
			Username = username;
			Password = password;
		}
		
		/// <summary>
		/// Gets or sets the wmid.
		/// </summary>
		/// <value>The Webmaster Number.</value>
		public string Wmid { get; private set; }
				
		/// <summary>
		/// Gets the username.
		/// </summary>
		public string Username { get; private set;}
		/// <summary>
		/// Gets the password.
		/// </summary>
		public string Password { get; private set;}
		
		
		/// <summary>
		/// Masks the password so the string can be logged; wmid and username appear as is.
		/// </summary>
		public override string ToString ()
		{
			StringBuilder str = new StringBuilder();
			str.Append(GetType().Name);
			str.Append("{");
			str.Append("wmid=").Append(Wmid);
			str.Append(", username=").Append(Username);
			str.Append(", password=").Append("***");
			str.Append("}");
			return str.ToString();
		}
	}
	
	/// <summary>
	/// Carries an already known session id instead of a login.
	/// </summary>
	public class SidCredentials : AuthCredentials 
	{
		public SidCredentials (string sid)
		{
			this.Sid = sid;
		}
		
		/// <summary>
		/// Gets or sets the sid.
		/// </summary>
		/// <value>The sid.</value>
		public string Sid {get; private set;}
		
		/// <see cref="System.Object"/>
		public override string ToString ()
		{
			// The sid is printed in full, while the password and token in the other types are
			// masked.
			StringBuilder str = new StringBuilder();
			str.Append(GetType().Name);
			str.Append("{");
			str.Append("sid=").Append(Sid);
			str.Append("}");
			return str.ToString();
		}
	}
	
	public class TokenCredentials : AuthCredentials 
	{
		/// <summary>
		/// The arguments come token first, then wmid, which is the reverse of the wmid-first order
		/// in EnduserCredentials.
		/// </summary>
		public TokenCredentials (string token, string wmid)
		{
			this.Token = token;
			this.Wmid = wmid;
		}
		/// <summary>
		/// Gets or sets the token.
		/// </summary>
		/// <value>The token.</value>
		public string Token {get; private set;}
		
		/// <summary>
		/// Gets or sets the wmid.
		/// </summary>
		/// <value>The wmid.</value>
		public string Wmid { get; private set; }
		
		/// <see cref="System.Object"/>
		public override string ToString ()
		{
			StringBuilder str = new StringBuilder();
			str.Append(GetType().Name);
			str.Append("{");
			str.Append("  token=").Append("***");
			str.Append(", wmid=").Append(Wmid);
			str.Append("}");
			return str.ToString();
		}
	}
	
	/// <summary>
	/// Holds a single token with no wmid.
	/// </summary>
	public class OAuthTokenCredentials : AuthCredentials 
	{
		public OAuthTokenCredentials (string token)
		{
			this.Token = token;
		}
		/// <summary>
		/// Gets or sets the token.
		/// </summary>
		/// <value>The token.</value>
		public string Token {get; private set;}
		
		/// <see cref="System.Object"/>
		public override string ToString ()
		{
			// No part of the token is printed, only a fixed label.
			StringBuilder str = new StringBuilder();
			str.Append(GetType().Name);
			str.Append("{");
			str.Append("  OAuth Token");
			str.Append("}");
			return str.ToString();
		}
	}
}
