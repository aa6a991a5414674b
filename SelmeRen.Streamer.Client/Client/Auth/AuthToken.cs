/*
 * Abstracts an authentication credential that exposes nothing but its string value.
 */
namespace SelmeRen.Streamer.Client.Auth
{
    public interface AuthToken
    {
        string Value { get; }
    }
}
