/*
 * Declares the Windows sequential UUID call and a struct whose four fields match the 16-byte
 * native GUID layout of 4, 2, 2 and 8 bytes.
 */
using System.Runtime.InteropServices;


namespace TalraRo.AzureXplorer.Gen
{
    static class NativeMethods
    {
        [DllImport("rpcrt4.dll", SetLastError = false)]
        public static extern int UuidCreateSequential(out GUIDDATA Uuid);

        [StructLayout(LayoutKind.Sequential)]
        public struct GUIDDATA
        {
            public int Data1;
            public short Data2;
            public short Data3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=8)]
            public byte[] Data4;
        }
    }
}
