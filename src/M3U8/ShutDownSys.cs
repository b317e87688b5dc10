/*
 * Shuts down, restarts or logs off Windows through Win32 calls. Shut and Restart first call
 * myAdjustTokenPrivileges, which enables the shutdown privilege on the current process token,
 * because ExitWindowsEx needs it for those actions. Logout calls ExitWindowsEx directly.
 */
using System;
using System.Runtime.InteropServices;

namespace M3U8
{
    public static class ShutDownSys
    {
        /// <summary>
        /// Mirrors TOKEN_PRIVILEGES with exactly one LUID_AND_ATTRIBUTES entry. Pack = 1 gives a
        /// 16-byte layout of count, 8-byte LUID and attributes with no padding between them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct TokPriv1Luid
        {
            public int Count;
            public long Luid;
            public int Attr;
        }
        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern IntPtr GetCurrentProcess();
        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool OpenProcessToken(IntPtr h, int acc, ref IntPtr phtok);
        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool LookupPrivilegeValueA(string host, string name, ref long pluid);
        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall, ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen);
        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool ExitWindowsEx(int flg, int rea);
        /// <summary>
        /// Values of the matching Windows API constants.
        /// </summary>
        public const int SE_PRIVILEGE_ENABLED = 0x00000002;
        public const int TOKEN_QUERY = 0x00000008;
        public const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
        public const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";
        public const int EWX_LOGOFF = 0x00000000;
        public const int EWX_SHUTDOWN = 0x00000001;
        public const int EWX_REBOOT = 0x00000002;
        public const int EWX_FORCE = 0x00000004;
        public const int EWX_POWEROFF = 0x00000008;
        public const int EWX_FORCEIFHUNG = 0x00000010;

        public static void myAdjustTokenPrivileges()
        {
            //获得进程的访问令牌，获得关机权限
            TokPriv1Luid tp;
            // A pseudo-handle for the current process.
            IntPtr hproc = GetCurrentProcess();
            IntPtr htok = IntPtr.Zero;

            // The adjust right lets AdjustTokenPrivileges change the token, and the query right is
            // requested along with it.
            OpenProcessToken(hproc, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref htok);
            // One privilege, marked enabled.
            tp.Count = 1;
            tp.Luid = 0;
            tp.Attr = SE_PRIVILEGE_ENABLED;
            // Fills in the LUID of SeShutdownPrivilege on the local system, which a null host
            // selects.
            LookupPrivilegeValueA(null, SE_SHUTDOWN_NAME, ref tp.Luid);
            // A zero length and null pointers ask for no copy of the previous privilege state.
            AdjustTokenPrivileges(htok, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
        }
        public static void Shut()
        {
            myAdjustTokenPrivileges();
            // EWX_SHUTDOWN without EWX_FORCE, with 0xFFFF passed as the reason argument.
            ExitWindowsEx(EWX_SHUTDOWN, 0xFFFF);
        }
        public static void Restart()
        {
            myAdjustTokenPrivileges();
            ExitWindowsEx(EWX_REBOOT, 0xFFFF);
        }
        public static void Logout()
        {
            // Logging off the caller's own session needs no shutdown privilege, so the token is
            // left as it is.
            ExitWindowsEx(EWX_LOGOFF, 0xFFFF);
        }
    }
}
