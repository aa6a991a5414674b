using System;
using System.Net;
using System.IO;
using System.Text;
using SelmeRen.Streamer.Logging;

namespace SelmeRen.Streamer.Client.Auth
{
	/// <summary>
	/// Communicates with the authentication service.
	/// </summary>
	/// <remarks>
	/// Constructed from a host (domain or ip) and a path.
	/// </remarks>
	public class AuthService
	{
		public const int TIMEOUT_MS_DEFAULT = 5000;
		
		private static Logger log = LoggerFactory.Get(typeof(AuthService));
		
		private readonly Uri uri;
		private readonly AuthResponseJsonReader json;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AuthService"/> class.
		/// </summary>
		/// <param name="host">The host.</param>
		/// <param name="path">The path to the authentication endpoint.</param>
		public AuthService(string host, string path)
		{
			// With the https scheme and no port set, the URI uses the default port 443. The query
			// is fixed, and path is used as given.
			UriBuilder builder = new UriBuilder();
			builder.Scheme = "https";
			builder.Host = host;
			builder.Path = path;
			builder.Query = "legacy=false";
			
			this.uri = builder.Uri;
			
			this.json = new AuthResponseJsonReader();
			
			this.Timeout = TIMEOUT_MS_DEFAULT;
		}
		
		/// <summary>
		/// Gets or sets the timeout in milli seconds when trying to acquire a 
		/// response from the authentication service.
		/// </summary>
		/// <value>The timeout in ms.</value>
		public int Timeout { get; set; }
		
		/// <summary>
		/// Authenticates the end user.
		/// </summary>
		/// <param name="credentials">The credentials.</param>
		/// <returns>The session id.</returns>
		/// <remarks>
		/// This gets the session id.
		/// </remarks>
		public Sid Authenticate(EnduserCredentials credentials)
		{
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri);
			req.Method = "POST";
			
			// Wmid is inserted unquoted, so it must already be valid JSON, such as a number. A
			// null username or password becomes an empty string between the quotes.
			string json = string.Format("{{\"@c\":\".AuthenticateEnduser\",\"wmId\":{0},\"username\":\"{1}\",\"password\":\"{2}\"}}", credentials.Wmid, JsonEscape(credentials.Username), JsonEscape(credentials.Password));
			byte[] jsonBytes = System.Text.Encoding.UTF8.GetBytes(json);
			
			req.ContentType = "application/json";
			// This is the byte count of the UTF-8 body, not the char count; the two differ for
			// non-ASCII input.
			req.ContentLength = jsonBytes.Length;

			// Send to request
			using (System.IO.Stream requestStream = req.GetRequestStream())
			{
				requestStream.Write(jsonBytes, 0, jsonBytes.Length);
			}
			
			
			// This timeout covers the GetResponse call below.
			req.Timeout = this.Timeout;
			
			string sid = null;
			
			try
			{
				using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
				{
					// GetResponse throws WebException for error statuses, so this check catches
					// only success statuses other than 200.
					if (resp.StatusCode != HttpStatusCode.OK)
						throw new AuthException("Authentication failed.");
					
					System.IO.Stream stream = resp.GetResponseStream();
					
					char[] jsonResponseRaw = new StreamReader(stream).ReadToEnd().ToCharArray();
					
					// We have some valid JSON
					AuthResponse jsonResponse = this.json.Read(jsonResponseRaw, 0);
					
					if (jsonResponse.Code.Value != 0)
						throw new AuthException("Authentication request failed.");
					
					// A response of any other type throws InvalidCastException, which is logged
					// and rethrown below.
					sid = ((AuthenticateResponse)jsonResponse).Sid;
				}
			}
			catch (Exception e)
			{
				log.Debug(e, "Bad request");
				// A bare throw keeps the original exception and stack, AuthException included.
				throw;
			}
			
			if (sid == null)
			{
				log.Debug("Authentication failed");
			}
			
			return new Sid(sid);
		}
		
		private static string JsonEscape(string value)
		{
			if (value == null)
				return null;
			
			// Backslashes are escaped first; escaping quotes first would double the backslash just
			// added before each quote.
			return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}
		
	}
}
