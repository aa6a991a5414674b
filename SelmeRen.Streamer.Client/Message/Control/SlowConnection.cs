/*
 * Control message with four long figures: TimesExceeded, MaxExceed, CurrentDelta and SendingRate;
 * its text form comes from FMT.Fmt.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public class SlowConnection : CtrlMessage
    {
        public SlowConnection()
        {
        }

        public long TimesExceeded { get; set; }
        public long MaxExceed { get; set; }
        public long CurrentDelta { get; set; }
        public long SendingRate { get; set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
