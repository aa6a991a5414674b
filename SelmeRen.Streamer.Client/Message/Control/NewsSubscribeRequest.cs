/*
 * News subscription request made of an array of filters plus a flag to skip the heavy initial
 * load. Each NewsFilter gives a Name and one or more Value strings, carries an AssociationType of
 * AND, OR or NOT, and has a Delete flag.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public class NewsFilter
    {
        public enum AssociationType
        {
            AND,
            OR,
            NOT
        }

        public NewsFilter()
        {
        }

        public string Name { get; set; }
        public string[] Value { get; set; }
        public AssociationType Association { get; set; }
        public bool Delete { get; set; }
    }

    public class NewsSubscribeRequest : RequestMessage
    {
        public NewsSubscribeRequest()
        {
        }

        public NewsFilter[] NewsFilters { get; set; }
        public bool SkipHeavyInitialLoad { get; set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
