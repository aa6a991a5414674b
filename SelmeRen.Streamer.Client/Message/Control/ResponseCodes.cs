/*
 * Integer response codes; 200, 400, 401 and 500 match standard HTTP meanings, while 450, 452 and
 * 454 are custom codes in the 4xx range.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public static class ResponseCodes
    {
        public const int OK_CODE = 200;
        public const int BADREQUEST_CODE = 400;
        public const int UNAUTHORIZED_CODE = 401;
        public const int TOSLOW_CODE = 450;
        public const int CONNECTION_LIMIT_EXCEEDED = 452;
        public const int DATA_SOURCE_RESET = 454;
        public const int INTERNALSERVERERROR_CODE = 500;
    }
}
