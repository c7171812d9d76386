namespace Ixvevo.Bridge.Client.SDKs.DeviceSDK.Enums
{
    // Values for these elemnts should be unique
    internal enum DeviceServiceCommands
    {
        /// <summary>
        /// Single-bit values, so each command stays distinct; adding a value should use a new bit.
        /// </summary>
        Disable = 0x02,
        Enable = 0x04,
        Status = 0x08,
    }

}
