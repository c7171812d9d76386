/*
 * Turns members of the PsdrServices enum into application error codes and pairs each with a
 * readable message. Each public static int field is set once, when the class is first used, by
 * passing the member's int value through ErrorParser.ServiceApplicationErrorCode. ErrorMessages is
 * then built with those fields as keys, so it depends on the order and uniqueness of the fields
 * above it. Every field except HpHsaSuccess is added as a key. Other code, such as
 * TriggerDriverUpdateRequest, hands ErrorMessages to a UtilHelper.
 */
using Ixvevo.Bridge.Client.Error;
using Ixvevo.Bridge.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;

namespace Ixvevo.Bridge.Client.SDKs.PsdrSDK.Enums
{
    /// <summary>
    /// Psdr Errors
    /// </summary>
    public sealed class PsdrServiceErrors
    {
        /// <summary>
        /// Every member is static, so an instance made with this empty constructor holds no state
        /// of its own; callers use the type name, as in PsdrServiceErrors.ErrorMessages.
        /// </summary>
        public PsdrServiceErrors()
        { }

        /// <summary>
        /// Success
        /// </summary>
        public static int HpHsaSuccess = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.PsdrSuccess);
        /// <summary>
        /// function not found error is returned when the client invokes a function that is not supported in HSA.
        /// </summary>
        public static int FunctionNotFoundError = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.FunctionNotFoundError);
        /// <summary>
        /// Internal Error, an unexpected error occured in service
        /// </summary>
        public static int InternalError = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.InternalError);
        /// <summary>
        /// Invalid print queue name was passed to the OpenPrinter API call
        /// </summary>
        public static int InvalidPrinterName = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.InvalidPrinterName);
        /// <summary>
        /// OpenPrinter API call failed
        /// </summary>
        public static int OpenPrinterError = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.OpenPrinterError);
        /// <summary>
        /// GetPrinter API call failed
        /// </summary>
        public static int GetPrinterError = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.GetPrinterError);
        /// <summary>
        /// SetPrinter API call failed
        /// </summary>
        public static int SetPrinterError = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.SetPrinterError);
        /// <summary>
        /// OpenPrinter API call returned NULL printer Handle
        /// </summary>
        public static int InvalidHandleError = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.InvalidHandleError);
        /// <summary>
        /// Memory allocation failed
        /// </summary>
        public static int MemoryAllocError = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.MemoryAllocError);
        /// <summary>
        /// Invalid Printer Name
        /// </summary>
        public static int PrinterNameNullError = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.PrinterNameNullError);
        /// <summary>
        /// Port Name is Null
        /// </summary>
        public static int PortNameNullError = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.PortNameNullError);
        /// <summary>
        /// IP Address is Null
        /// </summary>
        public static int IpAddressNullError = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.IpAddressNullError);
        /// <summary>
        /// XcvData API call Failed
        /// </summary>
        public static int XcvDatFailed = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.XcvDatFailed);
        /// <summary>
        /// EnumPorts API call Failed
        /// </summary>
        public static int EnumPortsFailed = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.EnumPortsFailed);
        /// <summary>
        /// Parse Request call Failed
        /// </summary>
        public static int FailedToParseJsonRequest = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.FailedToParseJsonRequest);
        /// <summary>
        /// Installation timeout error
        /// </summary>
        public static int InstallTimeoutError = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.InstallTimeoutError);
        /// <summary>
        /// Invalid parameter found
        /// </summary>
        public static int InvalidParameterError = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.InvalidParameterError);
        /// <summary>
        /// Invalid wifi network category
        /// </summary>
        public static int InvalidWifiNetworkCategory = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.InvalidWifiNetworkCategory);
        /// <summary>
        /// Wlan open handle failure
        /// </summary>
        public static int WlanOpenHandleFailed = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.WlanOpenHandleFailed);
        /// <summary>
        /// Wlan close handle failure
        /// </summary>
        public static int WlanCloseHandleFailed = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.WlanCloseHandleFailed);
        /// <summary>
        /// Like every field here, its value is ErrorParser.ServiceApplicationErrorCode applied to
        /// the PsdrServices member's int, so compare service results with this field rather than
        /// with the raw enum value, unless that method returns its input unchanged.
        /// </summary>
        public static int WlanEnumerateInterfacesFailed = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.WlanEnumerateInterfacesFailed);
        /// <summary>
        /// No wireless interfaces found
        /// </summary>
        public static int WlanNoInterfaceFound = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.WlanNoInterfaceFound);
        /// <summary>
        /// ErrorMessages uses these fields as keys, and C# runs static initializers from top to
        /// bottom, so this field must stay above ErrorMessages; declared below it, it would still
        /// be 0 when the dictionary read it.
        /// </summary>
        public static int WlanGetNetworkListFailed = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.WlanGetNetworkListFailed);
        /// <summary>
        /// Keys must be distinct: if this and another field mapped to the same code, Dictionary.Add
        /// in the collection initializer would throw ArgumentException and the type initializer
        /// would fail on first use of the class.
        /// </summary>
        public static int GetAvailableNetworksFailed = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.GetAvailableNetworksFailed);
        /// <summary>
        /// ErrorMessages pairs it with "Com Initialize Failed"; any code added here also needs an
        /// entry there, because the dictionary's indexer throws KeyNotFoundException for a code
        /// that has none.
        /// </summary>
        public static int ComInitializeFailed = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.ComInitializeFailed);
        /// <summary>
        /// Its ErrorMessages text is "Get Network Connections Failed"; like the other fields, it is
        /// computed once, when the class is first touched, and reused by every later lookup.
        /// </summary>
        public static int GetNetworkConnectionsFailed = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.GetNetworkConnectionsFailed);
        /// <summary>
        /// Paired in ErrorMessages with "Failed to Get Adapter Id".
        /// </summary>
        public static int FailedToGetAdapterId = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.FailedToGetAdapterId);
        /// <summary>
        /// A separate code from InvalidWifiNetworkCategory: ErrorMessages gives this one "Set
        /// Network Category Failed" and that one "Invalid Wifi Network Category", so the two texts
        /// stay distinct.
        /// </summary>
        public static int SetNetworkCategoryFailed = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.SetNetworkCategoryFailed);
        /// <summary>
        /// Paired with "Wlan Get Network Profile Failed"; FailedToLoadProfileXml and
        /// WirelessProfileNoEncryption carry their own codes and texts for other profile outcomes.
        /// </summary>
        public static int WlanGetNetworkProfileFailed = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.WlanGetNetworkProfileFailed);
        /// <summary>
        /// ImpersonateLoggedOnUser is the Win32 call that lets a thread act under a logged-on
        /// user's token; ErrorMessages names that API in this code's text.
        /// </summary>
        public static int ImpersonateLoggedOnUserFailed = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.ImpersonateLoggedOnUserFailed);
        /// <summary>
        /// DuplicateTokenEx is the Win32 call that makes a new access token from an existing one;
        /// its text in ErrorMessages names that API.
        /// </summary>
        public static int DuplicateTokenExFailed = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.DuplicateTokenExFailed);
        /// <summary>
        /// Paired in ErrorMessages with "DecryptNetworkKey API Failed".
        /// </summary>
        public static int DecryptNetworkKeyFailed = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.DecryptNetworkKeyFailed);
        /// <summary>
        /// The field name speaks of encryption, while its ErrorMessages text says the wireless
        /// profile has no password.
        /// </summary>
        public static int WirelessProfileNoEncryption = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.WirelessProfileNoEncryption);
        /// <summary>
        /// Distinct from InvalidParameterError: this one reads "Invalid Arguments" in ErrorMessages
        /// and the other reads "Invalid Parameter Error", and the two must map to different codes
        /// to both be keys.
        /// </summary>
        public static int InvalidArgsError = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.InvalidArgsError);
        /// <summary>
        /// CoCreateInstance is the COM call that creates an object from a class id; ErrorMessages
        /// labels this code "ComCoCreateInstance API Failed".
        /// </summary>
        public static int ComCoCreateInstanceFailed = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.ComCoCreateInstanceFailed);
        /// <summary>
        /// ErrorMessages explains it as the system not being connected to any wireless profile.
        /// </summary>
        public static int WlanNotConnected = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.WlanNotConnected);
        /// <summary>
        /// Paired with the plain text "Access Denied", which names no specific call.
        /// </summary>
        public static int AccessDenied = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.AccessDenied);
        /// <summary>
        /// The spelling in the name is the same in its ErrorMessages text, "SetDebugPreviliges API
        /// Failed", and in the PsdrServices member it comes from.
        /// </summary>
        public static int SetDebugPreviligesFailed = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.SetDebugPreviligesFailed);
        /// <summary>
        /// Its ErrorMessages text, "Multiple Wlan networks connected", sets this apart from
        /// WlanNotConnected, the case of no connection at all.
        /// </summary>
        public static int MultipleWlanNetworksConnected = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.MultipleWlanNetworksConnected);
        /// <summary>
        /// Paired in ErrorMessages with "Failed to load profile xml".
        /// </summary>
        public static int FailedToLoadProfileXml = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.FailedToLoadProfileXml);
        /// <summary>
        /// ErrorMessages gives it "Hardware ID is null", the case that TriggerDriverUpdateRequest's
        /// constructor rejects on the client side before any request is built.
        /// </summary>
        public static int HardwareIDNullError = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.HardwareIDNullError);
        /// <summary>
        /// Its text, "No windows updates available", is the one message in ErrorMessages about
        /// updates rather than about printing or networking.
        /// </summary>
        public static int NoUpdatesAvailable = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.NoUpdatesAvailable);
        /// <summary>
        /// The last key added to ErrorMessages; its text says too many handles have been issued by
        /// the server, wording that differs from the field name.
        /// </summary>
        public static int WlanRemoteSessionLimitExceeded = ErrorParser.ServiceApplicationErrorCode((int)PsdrServices.WlanRemoteSessionLimitExceeded);

        /// <summary>
        /// PsdrServiceError Dictionary
        /// </summary>
        public static Dictionary<int, string> ErrorMessages = new Dictionary<int, string>()
                                                            {
                                                                { FunctionNotFoundError, "Requested function not supported in HSA service" },
                                                                { InternalError, "Internal service error" },
                                                                { InvalidPrinterName, "OpenPrinter API call failed due to wrong print queue name" },
                                                                { OpenPrinterError, "OpenPrinter API call failed" },
                                                                { GetPrinterError, "GetPrinter API failed" },
                                                                { SetPrinterError, "SetPrinter API failed" },
                                                                { InvalidHandleError, "OpenPrinter API call returned NULL printer Handle" },
                                                                { MemoryAllocError, "Memory allocation failed" },
                                                                { PrinterNameNullError, "Printer Name Null Error" },
                                                                { PortNameNullError, "Printer Port Name Null Error" },
                                                                { IpAddressNullError, "Printer Ip Address Null Error" },
                                                                { XcvDatFailed, "XcvData API Failed" },
                                                                { EnumPortsFailed, "EnumPorts Api Failed" },
                                                                { FailedToParseJsonRequest, "Failed to Parse Json request" },
                                                                { InstallTimeoutError, "Installation Failed due to Timeout" },
                                                                { InvalidParameterError, "Invalid Parameter Error" },
                                                                { InvalidWifiNetworkCategory, "Invalid Wifi Network Category" },
                                                                { WlanOpenHandleFailed, "WlanOpenHandle API Failed" },
                                                                { WlanCloseHandleFailed, "WlanCloseHandle API Failed" },
                                                                { WlanEnumerateInterfacesFailed, "WlanEnumerateInterfaces API Failed" },
                                                                { WlanNoInterfaceFound, "No Wireless Interfaces Found" },
                                                                { WlanGetNetworkListFailed, "Wlan Get Network List Failed" },
                                                                { GetAvailableNetworksFailed, "Get Available Networks Failed" },
                                                                { ComInitializeFailed, "Com Initialize Failed" },
                                                                { GetNetworkConnectionsFailed, "Get Network Connections Failed" },
                                                                { FailedToGetAdapterId, "Failed to Get Adapter Id" },
                                                                { SetNetworkCategoryFailed, "Set Network Category Failed" },
                                                                { WlanGetNetworkProfileFailed, "Wlan Get Network Profile Failed" },
                                                                { ImpersonateLoggedOnUserFailed, "ImpersonateLoggedOnUser API Failed" },
                                                                { DuplicateTokenExFailed, "DuplicateTokenEx API Failed" },
                                                                { DecryptNetworkKeyFailed, "DecryptNetworkKey API Failed" },
                                                                { WirelessProfileNoEncryption, "Wireless Profile has no password " },
                                                                { InvalidArgsError, "Invalid Arguments" },
                                                                { ComCoCreateInstanceFailed, "ComCoCreateInstance API Failed" },
                                                                { WlanNotConnected, "System is not connected to any wireless profile" },
                                                                { AccessDenied, "Access Denied" },
                                                                { SetDebugPreviligesFailed, "SetDebugPreviliges API Failed" },
                                                                { MultipleWlanNetworksConnected, "Multiple Wlan networks connected" },
                                                                { FailedToLoadProfileXml, "Failed to load profile xml" },
                                                                { HardwareIDNullError, "Hardware ID is null" },
                                                                { NoUpdatesAvailable, "No windows updates available"},
                                                                { WlanRemoteSessionLimitExceeded, "Too many handles have been issued by the server."}
                                                            };
    }
}
