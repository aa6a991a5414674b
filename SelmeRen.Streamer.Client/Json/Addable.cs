/*
 * Abstracts adding a value to a list object passed as an untyped object.
 */
namespace SelmeRen.Streamer.Json
{
    interface Addable
    {
        void Add(object list, object value);
    }
}
