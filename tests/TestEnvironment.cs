// Every test runs as one device whose storage root is a fresh temporary folder.
using System;
using System.IO;
using System.Runtime.CompilerServices;

internal static class TestEnvironment
{
    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("WINRT_APPDATA", Path.Combine(Path.GetTempPath(), "obtatia-tests-" + Guid.NewGuid().ToString("N")));
        // The stand-in of this load reads its settings now, before a device's load sets others for a moment.
        foreach (var type in new[] { "Windows.Env", "Windows.Networking.Net" })
            RuntimeHelpers.RunClassConstructor(typeof(Windows.Networking.HostName).Assembly.GetType(type, true).TypeHandle);
    }
}
