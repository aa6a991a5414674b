/*
 * Internal delegate producing a new T with no arguments, shaped like the public Factory<T>.
 */
namespace SelmeRen.Streamer.Json
{
    internal delegate T NewValue<T>();
}
