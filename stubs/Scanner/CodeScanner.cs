// Stands in for the device's code scanner (the camera reading the code printed on a toy). There is no
// camera: the game starts and stops scanning, and a test holds a code in front of it with Show; the
// game then reads that code once.
namespace Devices
{
    public static class CodeScanner
    {
        static bool s_Scanning;
        static int? s_Code;

        /// <summary>Whether the game is scanning now.</summary>
        public static bool Scanning
        {
            get { return s_Scanning; }
        }

        public static void Start()
        {
            s_Scanning = true;
            s_Code = null;
        }

        public static void Stop()
        {
            s_Scanning = false;
            s_Code = null;
        }

        /// <summary>Test hook: a code in front of the camera, read while scanning.</summary>
        public static void Show(int code)
        {
            s_Code = code;
        }

        /// <summary>The code seen since the last read, if scanning; each code is read once.</summary>
        public static bool TryRead(out int code)
        {
            code = s_Code ?? 0;
            if (!s_Scanning || s_Code == null)
            {
                return false;
            }
            s_Code = null;
            return true;
        }
    }
}
