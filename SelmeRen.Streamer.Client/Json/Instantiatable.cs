/*
 * Abstracts creating a new instance, returned as an untyped object.
 */
namespace SelmeRen.Streamer.Json
{
    interface Instantiatable
    {
        object New();
    }
}
