/*
 * Enumerations of registry command codes and registry value types.
 */
namespace Ixvevo.Bridge.Client.SDKs.WindowsRegistrySDK.Enums
{
    // Values for these elemnts should be unique
    public enum WindowsRegistryServiceCommands : uint
    {
        /// <summary>
        /// CheckRegistryPathExists is 0 and has no bit set, while every other command is a single
        /// bit from 0x02 to 0x80.
        /// </summary>
        CheckRegistryPathExists = 0,
        WriteRegistryKey = 0x02,
        ReadRegistryValue = 0x04,
        ReadRegistryValues = 0x08,
        WriteRegistryValue = 0x10,
        DeleteRegistryKey = 0x20,
        DeleteRegistryValue = 0x40,
        ReadRegistrySubKeys = 0x80,
    }

    public enum RegistryValueDataTypes
    {
        /// <summary>
        /// These numbers match the Windows registry value type codes, which skip 8 to 10.
        /// </summary>
        REG_SZ = 1,
        REG_EXPAND_SZ = 2,
        REG_BINARY = 3,
        REG_DWORD = 4,
        REG_DWORD_BIG_ENDIAN = 5,
        REG_LINK = 6,
        REG_MULTI_SZ = 7,
        REG_QWORD = 11
    }
}
