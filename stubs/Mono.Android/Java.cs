// Stand-in for Xamarin.Android's Java bindings that the app uses.
using System;

namespace Java.Lang
{
    public class Object
    {
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
