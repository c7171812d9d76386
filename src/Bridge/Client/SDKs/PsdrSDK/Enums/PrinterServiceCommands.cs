/*
 * Enumerations of print-service command codes and Wi-Fi network categories, plain value lists with
 * no behavior of their own.
 */
namespace Ixvevo.Bridge.Client.SDKs.PsdrSDK.Enums
{
    // Values for these elemnts should be unique
    public enum PrintCommands
    {
        /// <summary>
        /// Codes run from 0 to 15 with no gaps, so a new command must take a fresh number to keep
        /// the uniqueness rule above.
        /// </summary>
        GetPrinterPorts = 0,
        GetPrinterInfo = 1,
        ClearPrintJobs = 2,
        SetPrinterOnline = 3,
        ResumePrinter = 4,
        SetPrinterPort = 5,
        CreatePrinterPort = 6,
        GetInstalledPrintQueues = 7,
        InstallPrinter = 8,
        GetWifiNetworkCategory = 9,
        SetWifiNetworkCategory = 10,
        GetWifiPassphrase = 11,
        TriggerDriverUpdate = 12,

        CheckElevatedAccess = 13,
        TerminateExtension = 14,
        GetPrintInfoFromSerialNumber = 15
    }


    public enum WifiNetworkCategory
    {
        /// <summary>
        /// No explicit values are given, so these are 0, 1 and 2 in declaration order, and
        /// reordering the members changes their numbers.
        /// </summary>
        NetworkCategoryPublic,
        NetworkCategoryPrivate,
        NetworkCategoryDomainAuthenticated
    }
}
