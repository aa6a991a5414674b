namespace SelmeRen.Streamer.Client
{
    /// <summary>
    /// Simple number sequence ensuring upper limit never extend past JavaScript max safe integer (ECMA-262 6th Edition, 20.1.2.6).
    /// </summary>
    /// <remarks>
    /// <para>The limitation is general purpose and not specific to the client in which this class is used</para>
    /// <para>
    /// The representation is limited to the integer type which would be expected by a server written in Java or C#. However, the client serializes them
    /// as number to JavaScript, therefore the values must not go past <see cref="MAX_VALUE">this upper limit</see>.
    /// While it could be assumed that server sends back the number as number to be preserved in JavaScript, some optimization or serialization tweaks
    /// cannot be ruled out which may presents these as floating point values.
    /// </para>
    /// <para>Moreover Double.toString may return the literal string "NaN" which may prevents inspection as an integer. Generically limiting the numebr to
    /// MAX_SAFE_INTEGER provides for a convenient assertion in each client, which prevents roudings and not-a-number representation.</para>
    /// </remarks>
    internal class LongSequence
    {
        /// <summary>
        /// Non-valid value, set to 0 limits the possible values
        /// </summary>
        public const long NULL_VALUE = 0L;

        /// <summary>
        /// Inclusive minimum value
        /// </summary>
        public const long MIN_VALUE = 1L;

        /// <summary>
        /// Inclusive maximum value
        /// </summary>
        public const long MAX_VALUE = 9007199254740991L;

        /// <summary>
        /// The default sequence starts at MIN_VALUE, so the first Next() returns 1.
        /// </summary>
        public LongSequence()
            : this(MIN_VALUE)
        { }

        private readonly object valuelock = new object();

        /// <summary>
        /// Always within MIN_VALUE..MAX_VALUE and read or changed only under valuelock.
        /// </summary>
        private long value;

        /// <summary>
        /// Rejects anything outside 1..MAX_VALUE, so NULL_VALUE (0) can never be the starting
        /// value.
        /// </summary>
        public LongSequence(long initialvalue)
        {
            if (initialvalue < MIN_VALUE)
            {
                throw new System.ArgumentException("Initial value cannot be smaller then min value");
            }

            if (initialvalue > MAX_VALUE)
            {
                throw new System.ArgumentException("Initial value cannot be larger then max value");
            }

            this.value = initialvalue;

        }

        /// <summary>
        /// Returns a sequence value, increments it for the next available one.
        /// </summary>
        /// <returns>Retunrs this sequence current value before incrementintg it to the next one.</returns>
        public long Next()
        {
            // The lock makes read-then-increment atomic, so concurrent callers never get the same
            // value before a wrap.
            lock (valuelock)
            {
                var sequencevalue = value;

                // MAX_VALUE itself is still returned, and the following call restarts at
                // MIN_VALUE. Starting at 9007199254740990 yields ...990, ...991, then 1; 0 is
                // never issued.
                if (sequencevalue < MAX_VALUE)
                {
                    value++;
                }
                else
                {
                    value = MIN_VALUE;
                }
                return sequencevalue;
            }
        }
    }
}
