using System.Collections.Generic;
namespace Ixvevo.PrintScanDoctor.Enums
{
    /// <summary>
    /// Vocabulary includes property information from devicequery.lib and additional
    /// information.
    /// </summary>
    public static class DeviceInfoVocabulary
    {
        /// <summary>
        /// These lists are declared but never assigned in this class.
        /// </summary>
        private static IReadOnlyList<string> _requestedContainerPnpProperties;
        private static IReadOnlyList<string> _requestedUsbDeviceInterfaceAdditionalProperties;
        private static IReadOnlyList<string> _requestedPrintQueueAdditionalProperties;

        #region Device Info Property Vocabulary
        /// <summary>
        /// System.DeviceInterface.WinUsb.UsbVendorId
        /// </summary>
        public const string DEVICE_INTERFACE_WINUSB_VID_PROP = "System.DeviceInterface.WinUsb.UsbVendorId";

        /// <summary>
        /// System.DeviceInterface.WinUsb.UsbProductId
        /// </summary>
        public const string DEVICE_INTERFACE_WINUSB_PID_PROP = "System.DeviceInterface.WinUsb.UsbProductId";

        /// <summary>
        /// System.DeviceInterface.WinUsb.UsbClass
        /// </summary>
        public const string DEVICE_INTERFACE_WINUSB_CLASS_PROP = "System.DeviceInterface.WinUsb.UsbClass";

        /// <summary>
        /// System.DeviceInterface.WinUsb.UsbSubClass
        /// </summary>
        public const string DEVICE_INTERFACE_WINUSB_SUBCLASS_PROP = "System.DeviceInterface.WinUsb.UsbSubClass";

        /// <summary>
        /// System.DeviceInterface.WinUsb.UsbProtocol
        /// </summary>
        public const string DEVICE_INTERFACE_WINUSB_PROTOCOL_PROP = "System.DeviceInterface.WinUsb.UsbProtocol";

        /// <summary>
        /// System.DeviceInterface.PrinterName
        /// </summary>
        public const string DEVICE_INTERFACE_PRINTER_NAME_PROP = "System.DeviceInterface.PrinterName";

        /// <summary>
        /// System.DeviceInterface.PrinterPortName 
        /// </summary>
        public const string DEVICE_INTERFACE_PRINTER_PORT_NAME_PROP = "System.DeviceInterface.PrinterPortName";

        /// <summary>
        /// System.DeviceInterface.PrinterDriverName
        /// </summary>
        public const string DEVICE_INTERFACE_PRINTER_DRIVER_NAME_PROP = "System.DeviceInterface.PrinterDriverName";

        /// <summary>
        /// System.DeviceInterface.PrinterDriverDirectory
        /// </summary>
        public const string DEVICE_INTERFACE_PRINTER_DRIVER_DIR_PROP = "System.DeviceInterface.PrinterDriverDirectory";

        /// <summary>
        /// System.Devices.Aep.DeviceAddress 
        /// </summary>
        public const string AEP_DEVICE_ADDRESS_PROP = "System.Devices.Aep.DeviceAddress";

        /// <summary>
        /// System.Devices.Aep.IsConnected
        /// </summary>
        public const string AEP_IS_CONNECTED_PROP = "System.Devices.Aep.IsConnected";

        /// <summary>
        /// System.Devices.Aep.ModelName
        /// </summary>
        public const string AEP_MODEL_NAME_PROP = "System.Devices.Aep.ModelName";

        /// <summary>
        /// System.Devices.Aep.ContainerId
        /// </summary>
        public const string AEP_CONTAINER_ID_PROP = "System.Devices.Aep.ContainerId";

        /// <summary>
        /// System.Devices.Aep.Manufacturer
        /// </summary>
        public const string AEP_MANUFACTURER_PROP = "System.Devices.Aep.Manufacturer";

        /// <summary>
        /// System.Devices.AepContainer.ModelName
        /// </summary>
        public const string AEP_CONTAINER_MODEL_NAME_PROP = "System.Devices.AepContainer.ModelName";

        /// <summary>
        /// System.Devices.AepContainer.ContainerId
        /// </summary>
        public const string AEP_CONTAINER_CONTAINER_ID_PROP = "System.Devices.AepContainer.ContainerId";

        /// <summary>
        /// System.Devices.AepService.FriendlyName
        /// </summary>
        public const string AEP_SERVICE_FRIENDLY_NAME_PROP = "System.Devices.AepService.FriendlyName";

        /// <summary>
        /// System.Devices.AepService.ContainerId
        /// </summary>
        public const string AEP_SERVICE_CONTAINER_ID_PROP = "System.Devices.AepService.ContainerId";

        /// <summary>
        /// System.ItemNameDisplay
        /// </summary>
        public const string ITEM_NAME_DISPLAY_PROP = "System.ItemNameDisplay";

        /// <summary>
        /// System.Devices.DeviceInstanceId
        /// </summary>
        public const string DEVICE_INSTANCE_ID_PROP = "System.Devices.DeviceInstanceId";

        /// <summary>
        /// System.Devices.ContainerId
        /// </summary>
        public const string CONTAINER_ID_PROP = "System.Devices.ContainerId";

        /// <summary>
        /// System.Devices.AppPackageFamilyName
        /// </summary>
        public const string APP_PACKAGE_FAMILY_NAME_PROP = "System.Devices.AppPackageFamilyName";

        /// <summary>
        /// System.Devices.FriendlyName
        /// </summary>
        public const string MODEL_FRIENDLY_NAME_PROP = "System.Devices.FriendlyName";
        /// <summary>
        /// System.Devices.ModelName
        /// </summary>
        public const string MODEL_NAME_PROP = "System.Devices.ModelName";
        /// <summary>
        /// System.Devices.ModelNumber
        /// </summary>
        public const string MODEL_NUMBER_PROP = "System.Devices.ModelNumber";
        /// <summary>
        /// System.Devices.ModelId
        /// </summary>
        public const string MODEL_ID_PROP = "System.Devices.ModelId";
        /// <summary>
        /// System.Devices.MetadataPath
        /// </summary>
        public const string METADATA_PATH_PROP = "System.Devices.MetadataPath";

        /// <summary>
        /// System.Devices.Connected
        /// </summary>
        public const string CONNECTED_PROP = "System.Devices.Connected";
        /// <summary>
        /// System.Devices.IsNetworkConnected
        /// </summary>
        public const string IS_NETWORK_CONNECTED_PROP = "System.Devices.IsNetworkConnected";

        /// <summary>
        /// System.Devices.IpAddress
        /// </summary>
        public const string IP_ADDRESS_PROP = "System.Devices.IpAddress";

        /// <summary>
        /// System.Devices.IsDefault
        /// </summary>
        public const string IS_DEFAULT_PROP = "System.Devices.IsDefault";
        /// <summary>
        /// System.Devices.IsShared
        /// </summary>
        public const string IS_SHARED_PROP = "System.Devices.IsShared";
        /// <summary>
        /// System.Devices.Parent
        /// </summary>
        public const string PARENT_INSTANCE_ID_PROP = "System.Devices.Parent";

        /// <summary>
        /// {656A3BB3-ECC0-43FD-8477-4AE0404A96CD},12290 //NetPnP_SerialNumber
        /// </summary>
        public const string SERIAL_NUMBER_PROP = "{656A3BB3-ECC0-43FD-8477-4AE0404A96CD},12290";

        /// <summary>
        /// {EEC7B761-6F94-41B1-949F-C729720DD13C},12 //DEVPKEY_Printer_ASP_PortProperties_PortName
        /// </summary>
        public const string PORTNAME_PROP = "{EEC7B761-6F94-41B1-949F-C729720DD13C},12";
        /// <summary>
        /// {0ecef634-6ef0-472a-8085-5ad023ecbccd}
        /// </summary>
        public const string PRINTER_INTERFACE_CLASS = "{0ecef634-6ef0-472a-8085-5ad023ecbccd}";

        /// <summary>
        /// {A45C254E-DF1C-4EFD-8020-67D146A850E0},13 //DEVPKEY_Device_Manufacturer
        /// </summary>
        public const string MANUFACTURER_PROP = "{A45C254E-DF1C-4EFD-8020-67D146A850E0},13";

        /// <summary>
        /// {A45C254E-DF1C-4EFD-8020-67D146A850E0},14 //DEVPKEY_NAME
        /// </summary>
        public const string DEVICE_FRIENDLY_NAME = "{A45C254E-DF1C-4EFD-8020-67D146A850E0},14";
        /// <summary>
        /// {A45C254E-DF1C-4EFD-8020-67D146A850E0},24 // DEVPKEY_Device_DriverDesc
        /// </summary>
        public const string ENUMERATOR_PROP = "{A45C254E-DF1C-4EFD-8020-67D146A850E0},24";
        /// <summary>
        /// {A8B865DD-2E3D-4094-AD97-E593A70C75D6},3 // DEVPKEY_Device_DriverVersion
        /// </summary>
        public const string DRIVER_VERSION_PROP = "{A8B865DD-2E3D-4094-AD97-E593A70C75D6},3";
        /// <summary>
        /// {A8B865DD-2E3D-4094-AD97-E593A70C75D6},11 // DEVPKEY_Device_DriverCoInstallers
        /// </summary>
        public const string DRIVER_COINSTALLER_PROP = "{A8B865DD-2E3D-4094-AD97-E593A70C75D6},11";
        /// <summary>
        /// {A45C254E-DF1C-4EFD-8020-67D146A850E0},10  // DEVPKEY_Device_Class
        /// </summary>
        public const string CLASS_GUID_PROP = "{A45C254E-DF1C-4EFD-8020-67D146A850E0},10";
        /// <summary>
        /// 72631e54-78a4-11d0-bcf7-00aa00b7b32a
        /// </summary>
        public const string BATTERY_CLASS = "72631e54-78a4-11d0-bcf7-00aa00b7b32a";
        /// <summary>
        /// {00000000-0000-0000-FFFF-FFFFFFFFFFFF}
        /// </summary>
        public const string ROOT_CONTAINER = "{00000000-0000-0000-FFFF-FFFFFFFFFFFF}";
        /// <summary>
        /// System.Devices.ContainerId:="{00000000-0000-0000-FFFF-FFFFFFFFFFFF}"
        /// </summary>
        public const string ROOT_CONTAINTER_SELECTOR = "System.Devices.ContainerId:=\"{00000000-0000-0000-FFFF-FFFFFFFFFFFF}\"";

        /// <summary>
        /// {656A3BB3-ECC0-43FD-8477-4AE0404A96CD},4096  // PNPX_GLOBAL_IDENTITY
        /// </summary>
        public const string PNPX_GLOBALIDENTITY_PROP = "{656A3BB3-ECC0-43FD-8477-4AE0404A96CD},4096";
        /// <summary>
        /// {AFB4B8B5-6712-4AF4-9C8E-127A201138D7} // WINUSB_SIRIUS_DEVICEINTERFACE
        /// </summary>
        public const string WINUSB_SIRIUS_DEVICEINTERFACE = "{AFB4B8B5-6712-4AF4-9C8E-127A201138D7}";
        /// <summary>
        /// {03ED8E60-777A-48C8-903E-73A76923F00A} // WINUSB_PHOENIX_DEVICEINTERFACE
        /// </summary>
        public const string WINUSB_PHOENIX_DEVICEINTERFACE = "{03ED8E60-777A-48C8-903E-73A76923F00A}";
        /// <summary>
        /// {4E5B5531-AC60-4623-8672-BD70F28DE4CC} // WINUSB_JEDI_DEVICEINTERFACE
        /// </summary>
        public const string WINUSB_JEDI_DEVICEINTERFACE = "{4E5B5531-AC60-4623-8672-BD70F28DE4CC}";
        /// <summary>
        /// {CF73BB51-3ABF-44A2-85E0-9A3DC7A12132},2 // DEVPKEY_DrvPkg_Model
        /// </summary>
        public const string PKEY_DRV_PKG_MODEL_PROP = "{CF73BB51-3ABF-44A2-85E0-9A3DC7A12132},2";

        /// <summary>
        /// System.Devices.InterfaceClassGuid:="{0ecef634-6ef0-472a-8085-5ad023ecbccd}"
        /// </summary>
        public const string PRINTER_INTERFACE_SELECTOR = "System.Devices.InterfaceClassGuid:=\"{0ecef634-6ef0-472a-8085-5ad023ecbccd}\"";

        /// <summary>
        /// SWD\DAFWSDProvider\urn:uuid:
        /// </summary>
        public const string INSTANCE_ID_SELECTOR = "SWD\\DAFWSDProvider\\urn:uuid:";

        /// <summary>
        /// System.Device.PrinterURL
        /// </summary>
        public const string PRINTER_URL_PROP = "System.Device.PrinterURL";
        /// <summary>
        /// {0B48F35A-BE6E-4F17-B108-3C4073D1669A},15
        /// </summary>
        public const string PRINTER_URL_PROP2 = "{0B48F35A-BE6E-4F17-B108-3C4073D1669A},15";

        #endregion

    }

    /// <summary>
    /// Device Manager problem codes. The values must match the codes Windows reports, not a local
    /// numbering.
    /// </summary>
    internal static class DeviceProblemCode
    {
        // The device is not configured properly.
        public const int CM_PROB_NOT_CONFIGURED = 0x00000001;

        // Windows cannot load the driver for this device.
        public const int CM_PROB_OUT_OF_MEMORY = 0x00000003;

        // Driver failed to start for this device.
        public const int CM_PROB_FAILED_START = 0x0000000A;

        // A driver has requested that the device be waited a while so it can be
        // reconfigured, or if the device is a resource requirements arbitrator,
        // its arbitration data is being updated.
        public const int CM_PROB_NEED_RESTART = 0x0000000E;

        // The device is not working properly. One of its drivers may be bad.
        public const int CM_PROB_REINSTALL = 0x00000012;

        // This problem is caused by bad registry, and Windows recreates the
        // registry the next time the machine restarts or when the plug and play
        // hardware detection occurs.
        public const int CM_PROB_REGISTRY = 0x00000013;

        // Windows is removing this device.
        public const int CM_PROB_WILL_BE_REMOVED = 0x00000015;

        // The problem is manually disabled by the user via the Device Manager.
        public const int CM_PROB_DISABLED = 0x00000016;

        // This device is not present, not working properly, or does not have all
        // of its drivers installed.
        public const int CM_PROB_DEVICE_NOT_THERE = 0x00000018;

        // The drivers for this device are not installed.
        // CONFIGFUNC_INSTALLDEVICE request
        public const int CM_PROB_FAILED_INSTALL = 0x0000001C;

        // Windows cannot identify all of the resources that the device uses.
        // CONFIGFUNC_ADDDEVICE request
        public const int CM_PROB_FAILED_ADD = 0x0000001F;

        // Your computer's system firmware does not include enough information to
        // properly configure and use this device.
        // To use this device, contact your computer manufacturer to obtain a
        // firmware or BIOS update.
        public const int CM_PROB_DISABLED_SERVICE = 0x00000020;

        // cannot load/unload a kernel-mode driver that was previously loaded
        // without using the Plug and Play driver loader.
        // STATUS_DRIVER_FAILED_PRIOR_UNLOAD
        public const int CM_PROB_DRIVER_FAILED_PRIOR_UNLOAD = 0x00000026;

        // cannot load a kernel-mode driver that Windows Server 2003 or Windows XP
        // identified as a problem driver STATUS_DRIVER_FAILED_LOAD
        public const int CM_PROB_DRIVER_FAILED_LOAD = 0x00000027;

        // A device setup operation failed because the service configured for the
        // device was marked as invalid.
        public const int CM_PROB_DRIVER_SERVICE_KEY_INVALID = 0x00000028;

        // The device driver was not installed because the driver for this device
        // failed to load.
        public const int CM_PROB_DUPLICATE_DEVICE = 0x0000002A;

        // The device driver for this device was stopped to force a device
        // enumeration.
        public const int CM_PROB_HALTED = 0x0000002C;

        // The device is not connected.
        public const int CM_PROB_HELD_FOR_EJECT = 0x0000002F;
    }

    /// <summary>
    /// The internal classification that problem codes are mapped to. NoProblem must stay 0.
    /// </summary>
    internal enum DeviceStatus
    {
        NoProblem = 0,
        Unknownfailure,
        Disabled,
        DriverProblem,
        UninstallNeeded,
        RestartNeeded,
        ServiceDisabled,
    }
}
