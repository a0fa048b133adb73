/*
 * Static version information: a fixed application version string and a build number.
 */
using UnityEngine;

namespace UnityEngine
{
    public static class ApplicationInfo 
    {
        public static readonly string AppVersion = "pre-alpha 0.1";
        public static readonly int BuildVersion;

    }
}
