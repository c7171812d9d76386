/*
 * Maps each network-category result code to the text reported for it, and Success maps to an empty
 * string. PsdrTestResponse.SetDiagnoseFailed reads the UserDeclinedUAC and
 * DesktopExtensionNotRunning entries to word a UAC failure.
 */
using System.Collections.Generic;

namespace Ixvevo.PrintScanDoctor.Enums
{
    /// <summary>
    /// The map is read by indexer, so a result code without an entry throws KeyNotFoundException
    /// instead of falling back to a default text. Any new PsdrNetworkCategoryResult member that
    /// reaches such a lookup needs its own entry.
    /// </summary>
    static class Errors
    {
        // Network category messages.
        internal static readonly Dictionary<PsdrNetworkCategoryResult, string> NwCategoryMessageMap = new Dictionary<PsdrNetworkCategoryResult, string>()
        {
            { PsdrNetworkCategoryResult.AccessDenied, "Access denied. Only HP UWP apps are allowed to access desktop extension." },
            { PsdrNetworkCategoryResult.CannotSetToDomainNW, "Network Category cannot be set to domain" },
            { PsdrNetworkCategoryResult.DesktopExtensionNotRunning, "Desktop extension is not running because either process launch API failed or UAC prompt was not answered within 30 seconds" },
            { PsdrNetworkCategoryResult.DiagnosticsNotSupported, "Diagnostics is not supported on this system." },
            { PsdrNetworkCategoryResult.InternalError, "Internal Library Error" },
            { PsdrNetworkCategoryResult.InvalidInputParam, "Invalid Input Parameters" },
            { PsdrNetworkCategoryResult.OperationTimedout, "Operation could not be completed before timeout." },
            { PsdrNetworkCategoryResult.Success, "" },
            { PsdrNetworkCategoryResult.UserDeclinedUAC, "Desktop extension is not running because user declined the UAC prompt" },
            { PsdrNetworkCategoryResult.WirelessInterfaceNotFound, "No wireless interface was found" },
            { PsdrNetworkCategoryResult.WirelessNetworkNotConnected, "No wireless interface was connected" }
        };
    }
}
