/*
 * Result objects for printer install, driver update, network category and Wi-Fi passphrase
 * operations. Each constructor starts in a failure state, and the internal UpdateResponse or
 * UpdateNwCategoryResponse overloads then overwrite Result and Message from an exception, a UAC
 * outcome or explicit values, logging the outcome through LoggerUtil. Exceptions are matched by
 * comparing HResult for equality with PsdrServiceErrors and Constants values, and the first match
 * wins. Every overload overwrites the earlier values rather than merging with them, so the last
 * call before the object is returned decides what the caller sees.
 */
using System;
using Ixvevo.Bridge.Client.SDKs.PsdrSDK.Enums;
using Ixvevo.PrintScanDoctor.Issues.Utils;


namespace Ixvevo.PrintScanDoctor.Enums
{
    public class PsdrInstallPrinterResponse
    {
        public PsdrInstallResult Result { get; set; }
        public String Message { get; set; }
        public String TimeElapsed { get; set; }

        /// <summary>
        /// Starts at FailedInternalError because default(PsdrInstallResult) is Success, and a
        /// response nothing has updated would otherwise report success.
        /// </summary>
        public PsdrInstallPrinterResponse()
        {
            Result = PsdrInstallResult.FailedInternalError;
            Message = "";
            TimeElapsed = "0_0";
        }

        internal void UpdateResponse(AggregateException ae)
        {
            // Flatten unwraps nested AggregateExceptions. Each inner exception goes through
            // UpdateResponse(Exception) in turn and overwrites Result and Message, so with several
            // inner exceptions only the last one's mapping remains, though every one is logged.
            foreach (Exception exception in ae.Flatten().InnerExceptions)
            {
                this.UpdateResponse(exception);
            }
        }

        internal void UpdateResponse(Exception e)
        {
            LoggerUtil.LogException(e);

            // Checks run in order: install timeout, RPC server unavailable, access denied. Any
            // other HResult becomes FailedInternalError with the code in hex; for example, Message
            // "Boom" with HResult 0x80004005 gives "Exception: Boom(80004005).".
            if (PsdrServiceErrors.InstallTimeoutError == e.HResult)
            {
                Result = PsdrInstallResult.DeviceDiscoveryFailed;
                Message = "WSD function discovery failed";
            }
            else if (Constants.RpcServerUnavailable == e.HResult)
            {
                Result = PsdrInstallResult.DesktopExtensionNotRunning;
                Message = "Desktop extension is not running because either process launch API failed or UAC prompt was not answered within 30 seconds";
            }
            else if (Constants.AccessDenied == e.HResult)
            {
                Result = PsdrInstallResult.AccessDenied;
                Message = "Access denied. Only HP UWP apps are allowed to access desktop extension.";
            }
            else
            {
                Result = PsdrInstallResult.FailedInternalError;
                Message = "Exception: " + e.Message + "(" + e.HResult.ToString("X") + ").";
            }

            LoggerUtil.LogInfo($"Result={this.Result}, Message={this.Message}");
        }

        internal void UpdateResponse(PsdrInstallResult result, String message)
        {
            this.Result = result;
            this.Message = message;

            LoggerUtil.LogInfo($"Result={this.Result}, Message={this.Message}");
        }

        internal void UpdateResponse(UacResponse uacResponse)
        {
            // Only UacResponse.Declined maps to UserDeclinedUAC, and every other value is reported
            // as DesktopExtensionNotRunning.
            if (uacResponse == UacResponse.Declined)
            {
                Result = PsdrInstallResult.UserDeclinedUAC;
                Message = "Desktop extension is not running because user declined the UAC prompt";
            }
            else
            {
                Result = PsdrInstallResult.DesktopExtensionNotRunning;
                Message = "Desktop extension is not running because either process launch API failed or UAC prompt was not answered within 30 seconds";
            }

            LoggerUtil.LogInfo($"uacResponse = {uacResponse}, Result={this.Result}, Message={this.Message}");
        }
    }

    public class PsdrUpdateDriverResponse
    {
        public PsdrUpdateDriverResult Result { get; set; }
        public String Message { get; set; }
        public String TimeElapsed { get; set; }

        public PsdrUpdateDriverResponse()
        {
            Result = PsdrUpdateDriverResult.Failed;
            Message = "";
            TimeElapsed = "0";
        }

        internal void UpdateResponse(bool updateDriverStatus, long timeElapsed)
        {
            if (updateDriverStatus)
            {
                Result = PsdrUpdateDriverResult.Success;
                Message = "";
            }
            else
            {
                Result = PsdrUpdateDriverResult.Failed;
                Message = "Update Driver Failed";
            }

            // Integer division by Constants.Second (1000) treats timeElapsed as milliseconds, so
            // 2500 becomes "2" and anything under 1000 becomes "0".
            TimeElapsed = (timeElapsed / Constants.Second).ToString();
        }
    }

    /// <summary>
    /// Adds a Category that starts as Unknown. The base constructor runs first and sets Result to
    /// InternalError with the message "Internal Library Error".
    /// </summary>
    public class PsdrGetNwCategoryResponse : PsdrNwCategoryResponse
    {
        public PsdrWifiNetworkCategory Category { get; set; }

        public PsdrGetNwCategoryResponse() : base()
        {
            Category = PsdrWifiNetworkCategory.Unknown;
        }
    }

    /// <summary>
    /// Has no members of its own, so it carries only the base Result and Message.
    /// </summary>
    public class PsdrSetNwCategoryResponse : PsdrNwCategoryResponse
    { }

    public class PsdrNwCategoryResponse
    {
        public PsdrNetworkCategoryResult Result { get; set; }
        public String Message { get; set; }

        public PsdrNwCategoryResponse()
        {
            Result = PsdrNetworkCategoryResult.InternalError;
            Message = "Internal Library Error";
        }

        /// <summary>
        /// A null or empty message is replaced by the entry for result in
        /// Errors.NwCategoryMessageMap, or by the enum name such as "InternalError" when the map
        /// has no entry. A non-empty message is kept as given.
        /// </summary>
        internal void UpdateNwCategoryResponse(PsdrNetworkCategoryResult result, string message = "")
        {
            this.Result = result;
            this.Message = message;

            if (String.IsNullOrEmpty(message))
            {
                this.Message = Errors.NwCategoryMessageMap.ContainsKey(result) ? Errors.NwCategoryMessageMap[result] : result.ToString();
            }

            LoggerUtil.LogInfo($"Result={this.Result}, Message={this.Message}");
        }

        internal void UpdateNwCategoryResponse(UacResponse uacResponse)
        {
            // Same UAC mapping as the install response, but with PsdrNetworkCategoryResult values.
            if (uacResponse == UacResponse.Declined)
            {
                Result = PsdrNetworkCategoryResult.UserDeclinedUAC;
                Message = "Desktop extension is not running because user declined the UAC prompt";
            }
            else
            {
                Result = PsdrNetworkCategoryResult.DesktopExtensionNotRunning;
                Message = "Desktop extension is not running because either process launch API failed or UAC prompt was not answered within 30 seconds";
            }

            LoggerUtil.LogInfo($"uacDeclined = {uacResponse},, Result={this.Result}, Message={this.Message}");
        }
    }

    public class PsdrGetWiFiPassphraseResponse
    {
        public PsdrGetWirelessPassphraseResult Result { get; set; }
        public String PassPhrase { get; set; }
        public String Message { get; set; }

        public PsdrGetWiFiPassphraseResponse()
        {
            // Starts at InternalError because this enum's zero value is Success.
            Result = PsdrGetWirelessPassphraseResult.InternalError;
            PassPhrase = "";
            Message = "";
        }

        internal void UpdateResponse(AggregateException ae)
        {
            // For each flattened inner exception, Message is first set to the exception text with
            // its hex HResult. The WLAN and encryption codes then change only Result, while access
            // denied and RPC unavailable also replace Message. An HResult that matches no branch
            // leaves Result at its earlier value, either the constructor's InternalError or the
            // choice from a previous pass. Each pass ends by setting PassPhrase to null.
            foreach (Exception exception in ae.Flatten().InnerExceptions)
            {
                Message = "Exception: " + exception.Message + " (" + exception.HResult.ToString("X") + ").";

                if (PsdrServiceErrors.WlanNotConnected == exception.HResult)
                {
                    Result = PsdrGetWirelessPassphraseResult.WirelessNetworkNotConnected;
                }
                else if (PsdrServiceErrors.WlanNoInterfaceFound == exception.HResult)
                {
                    Result = PsdrGetWirelessPassphraseResult.WirelessInterfaceNotFound;
                }
                else if (PsdrServiceErrors.WirelessProfileNoEncryption == exception.HResult)
                {
                    Result = PsdrGetWirelessPassphraseResult.WirelessNetworkNotEncrypted;
                }
                else if (Constants.AccessDenied == exception.HResult)
                {
                    Result = PsdrGetWirelessPassphraseResult.AccessDenied;
                    Message = "Access denied. Only HP UWP apps are allowed to access desktop extension.";
                }
                else if (Constants.RpcServerUnavailable == exception.HResult)
                {
                    Result = PsdrGetWirelessPassphraseResult.DesktopExtensionNotRunning;
                    Message = "Desktop extension is not running because either process launch API failed or UAC prompt was not answered within 30 seconds";
                }

                PassPhrase = null;

                LoggerUtil.LogInfo($"Result = {this.Result}, Message =  {this.Message}");
            }
        }

        /// <summary>
        /// Sets all three fields directly with no mapping; the message defaults to empty.
        /// </summary>
        internal void UpdateResponse(PsdrGetWirelessPassphraseResult result, String passphrase, String message = "")
        {
            this.Result = result;
            this.PassPhrase = passphrase;
            this.Message = message;

            LoggerUtil.LogInfo($"Result = {this.Result}, Message =  {this.Message}");
        }

        internal void UpdateResponse(UacResponse uacResponse)
        {
            // The UAC path sets PassPhrase to an empty string, while the exception path sets it to
            // null, so a failed response can carry either.
            PassPhrase = "";
            if (uacResponse == UacResponse.Declined)
            {
                Result = PsdrGetWirelessPassphraseResult.UserDeclinedUAC;
                Message = "Desktop extension is not running because user declined the UAC prompt";
            }
            else
            {
                Result = PsdrGetWirelessPassphraseResult.DesktopExtensionNotRunning;
                Message = "Desktop extension is not running because either process launch API failed or UAC prompt was not answered within 30 seconds";
            }

            LoggerUtil.LogInfo($"uacResponse = {uacResponse}, Result = {this.Result}, Message = [{this.Message}]");
        }
    }
}
