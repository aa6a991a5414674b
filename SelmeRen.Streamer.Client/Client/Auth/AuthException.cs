using System;

namespace SelmeRen.Streamer.Client.Auth
{
	/// <summary>
	/// Exception in AuthService
	/// </summary>
	public class AuthException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AuthException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		public AuthException(string message) : base(message){}
	}
}
