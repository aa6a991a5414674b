/*
 * Delegate assigning a value of type V onto a target of type T.
 */
namespace SelmeRen.Streamer.Json
{
    internal delegate void Setter<T, V>(T target, V value);
}
