/*
 * Abstracts assigning a typed value to a target passed as an untyped object.
 */
namespace SelmeRen.Streamer.Json
{
    interface Settable<T>
    {
        void Set(object target, T value);
    }
}
