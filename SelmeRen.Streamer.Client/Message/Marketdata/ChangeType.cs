/*
 * Change kinds backed by char codes, so casting 'M' to ChangeType yields MODIFY.
 */
namespace SelmeRen.Streamer.Message.Marketdata
{
    public enum ChangeType
    {
        ADD = 'A',
        MODIFY = 'M',
        CANCEL = 'C',
        EXECUTE = 'E',
        UNKNOWN = 'F'
    }
}
