namespace Ixvevo.Bridge.Client.SDKs.WindowsNTSDK.Enums
{
    // Values for these elemnts should be unique
    public enum WindowsNTServiceCommands : uint
    {
        /// <summary>
        /// Each command is a separate bit; the next free one is 0x40.
        /// </summary>
        StartNTService = 0x02,
        StopNTService = 0x04,
        GetNTServiceStatus = 0x08,
        GetNTServiceStartupType = 0x10,
        SetNTServiceStartupType = 0x20,
    }
}
