/*
 * Re-exports the block and message header lengths as constants.
 */
namespace SelmeRen.Streamer.Client.Qitch
{
    static class HeaderLengths
    {
        public const int BLOCK_HEADER_LENGTH = BlockHeader.LENGTH;
        public const int MESSAGE_HEADER_LENGTH = MessageHeader.LENGTH;
    }
}
