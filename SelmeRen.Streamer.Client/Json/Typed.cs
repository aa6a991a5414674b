/*
 * Exposes a type descriptor for an object, returned as an untyped object.
 */
using System;

namespace SelmeRen.Streamer.Json
{
    interface Typed
    {
        object Type();
    }
}
