/*
 * Looks up a property by its name, returning the result as an untyped object.
 */
using System;

namespace SelmeRen.Streamer.Json
{
    interface WithProperties
    {
        object Property(String name);
    }
}
