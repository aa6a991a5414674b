/*
 * Models authentication replies and builds a JsonMapper that turns reply text into them. The "@c"
 * member selects the mapping: ".SystemError" builds a SystemError and
 * ".AuthenticateEnduserResponse" builds an AuthenticateResponse. Both read their nested "code"
 * object through the same ResponseCode mapping.
 */
using System;

namespace SelmeRen.Streamer.Client.Auth
{
	internal abstract class AuthResponse
	{
		protected AuthResponse ()
		{
		}	

		public ResponseCode Code { get; set; }

		/// <summary>
		/// Holds the number and name from the "code" object. AuthService treats any Value other
		/// than 0 as a failed request.
		/// </summary>
		public class ResponseCode 
		{
			public ResponseCode() {}

			public int Value { get; set; }
			public string Name { get; set; }		
		}
	}
	
	internal class SystemError : AuthResponse
	{
		public SystemError() {}
	}
	
	internal class AuthenticateResponse : AuthResponse
	{
		public AuthenticateResponse() {}
		
		public string Sid { get; set; }
		public string Ssid { get; set; }
	}
	
	internal class AuthResponseJsonReader
	{
		private readonly SelmeRen.Streamer.Json.JsonMapper json;

    	public AuthResponseJsonReader()
		{
			// Each Add pairs an "@c" value, written with its leading dot, with the mapping that
			// builds that type.
			json = new SelmeRen.Streamer.Json.JsonMapper()
				.TypeIdProperty("@c")
				.Add(".SystemError", SystemError())
				.Add(".AuthenticateEnduserResponse", AuthenticateEnduserResponse());
		}
		
		static SelmeRen.Streamer.Json.TypeMapping<SystemError> SystemError	()
		{
			return new SelmeRen.Streamer.Json.TypeMapping<SystemError>()
				.New(() => {
					return new SystemError();
				})
				.Property<AuthResponse.ResponseCode>("code", ResponseCode(), (t, v) => {
					t.Code = v;
				});
		}

		public static SelmeRen.Streamer.Json.TypeMapping<AuthResponse.ResponseCode> ResponseCode()
		{
			return new SelmeRen.Streamer.Json.TypeMapping<AuthResponse.ResponseCode>()
				.New(() => {
					return new AuthResponse.ResponseCode();
				})
				.Long("value", (t, v) => {
					// The mapper delivers value as a long, and the cast narrows it to int.
					t.Value = (int)v;
				})
				.String("name", (t, v) => {
					t.Name = v;
				});
		}

		public static SelmeRen.Streamer.Json.TypeMapping<AuthenticateResponse> AuthenticateEnduserResponse()
		{
			return new SelmeRen.Streamer.Json.TypeMapping<AuthenticateResponse>()
				.New(() => {
					return new AuthenticateResponse();
				})
				.Property<AuthResponse.ResponseCode>("code", ResponseCode(), (t, v) => {
					t.Code = v;
				})
				.String("sid", (t,v) => {
					t.Sid = v;
				})
				.String("ssid", (t,v) => {
					t.Ssid = v;
				});
		}
		
		public AuthResponse Read(char[] input, int offset)
		{
			return (AuthResponse)json.Map(input, offset);
		}
	}
}
