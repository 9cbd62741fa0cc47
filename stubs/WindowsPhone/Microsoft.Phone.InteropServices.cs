// Stand-in of Microsoft.Phone.InteropServices. There is no COM here: the camera-LED driver's class is
// compiled into the app, so a native DLL has nothing to register.
using System;

namespace Microsoft.Phone.InteropServices
{
    public static class ComBridge
    {
        public static void RegisterComDll(string componentDllPath, Guid classId)
        {
        }
    }
}
