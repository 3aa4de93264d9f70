using System;
using System.IO;

namespace MbusOpcServerInterface.Helpers
{
    class Bitness
    {
        /// <summary>
        /// Determines whether a given .dll file is 32-bit or 64-bit.
        /// </summary>
        private static MachineType GetDllMachineType(String dllPath)
        {
            // See http://www.microsoft.com/whdc/system/platform/firmware/PECOFF.mspx
            // Offset to PE header is always at 0x3C.
            // The PE header starts with "PE\0\0" =  0x50 0x45 0x00 0x00,
            // followed by a 2-byte machine type field.
            // See http://msdn.microsoft.com/en-us/library/windows/desktop/ms680313(v=vs.85).aspx
            using (FileStream fs = new FileStream(dllPath, FileMode.Open, FileAccess.Read))
            using (BinaryReader br = new BinaryReader(fs))
            {
                fs.Seek(0x3c, SeekOrigin.Begin);
                // A file shorter than the offsets read here makes the reader throw. A non-PE file
                // fails the signature check below.
                Int32 peOffset = br.ReadInt32();
                fs.Seek(peOffset, SeekOrigin.Begin);
                UInt32 peHead = br.ReadUInt32();
                if (peHead != 0x00004550) // "PE\0\0", little-endian
                    throw new Exception("Can't find PE header");
                // The machine field follows the signature directly, so no seek is needed.
                MachineType machineType = (MachineType)br.ReadUInt16();
                br.Close();
                return machineType;
            }
        }

        /// <summary>
        /// Exceptions from opening or parsing the file are not caught here. Only I386, AMD64 and
        /// IA64 give a definite answer.
        /// </summary>
        public static Boolean? UnmanagedBinaryIs64Bit(String dllPath)
        {
            MachineType machineType = GetDllMachineType(dllPath);
            switch (machineType)
            {
                case MachineType.IMAGE_FILE_MACHINE_AMD64:
                case MachineType.IMAGE_FILE_MACHINE_IA64:
                    return true;
                case MachineType.IMAGE_FILE_MACHINE_I386:
                    return false;
            }
            return null; //Unknown
        }
    }
}
