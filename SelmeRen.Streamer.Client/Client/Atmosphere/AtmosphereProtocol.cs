namespace SelmeRen.Streamer.Client.Atmosphere
{
	/// <summary>
	/// Defines the constants of the protocol.
	/// </summary>
	internal static class AtmosphereProtocol
	{
		/// <summary>
		/// The supported version(s) of Atmosphere Protocol.
		/// </summary>
		public static readonly string VERSIONS = "2.3.0";
		/// <summary>
		/// The first tracking id to be used in requests.
		/// </summary>
		public static readonly string INITIAL_TRACKINGID = "0";
		
		/// <summary>
		/// The message type implict tells the transport.
		/// </summary>
		public static class TRANSPORT
		{
			/// <summary>
			/// WEBSOCKET.
			/// </summary>
			public static readonly string WEBSOCKET = "websocket";
			/// <summary>
			/// STREAMING.
			/// </summary>
			public static readonly string STREAMING = "streaming";
			/// <summary>
			/// POLLING.
			/// </summary>
			public static readonly string POLLING = "polling";
			/// <summary>
			/// CLOSE.
			/// </summary>
			public static readonly string CLOSE = "close";
		}
		
		/// <summary>
		/// HTTP header names of the protocol. HTTP matches header names case-insensitively, so the
		/// mixed casing here does not affect matching.
		/// </summary>
		public static class HTTP_HEADER
		{
			/// <summary>
			/// X_ATMOSPHERE_FRAMEWORK.
			/// </summary>
			public static readonly string X_ATMOSPHERE_FRAMEWORK = "X-Atmosphere-Framework";
			/// <summary>
			/// X_ATMOSPHERE_TRANSPORT.
			/// </summary>
			public static readonly string X_ATMOSPHERE_TRANSPORT = "X-Atmosphere-Transport";
			/// <summary>
			/// X_ATMO_PROTOCOL.
			/// </summary>
			public static readonly string X_ATMO_PROTOCOL = "X-atmo-protocol";
			/// <summary>
			/// X_ATMOSPHERE_TRACKING_ID.
			/// </summary>
			public static readonly string X_ATMOSPHERE_TRACKING_ID = "X-Atmosphere-tracking-id";
		}
	}
}
