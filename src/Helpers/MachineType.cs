namespace MbusOpcServerInterface.Helpers
{
    /// <summary>
    /// The machine field of a PE file header.
    /// </summary>
    public enum MachineType : ushort
    {
        IMAGE_FILE_MACHINE_I386 = 0x014c,
        IMAGE_FILE_MACHINE_IA64 = 0x0200,
        IMAGE_FILE_MACHINE_AMD64 = 0x8664,
    }
}
