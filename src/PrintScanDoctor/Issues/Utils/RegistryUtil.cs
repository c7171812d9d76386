/*
 * Reads Windows registry values, subkey names and key existence as blocking calls over the
 * asynchronous WindowsRegistryHelper, and logs entry and exit. Each helper call runs inside
 * Task.Run and is waited on, so helper exceptions reach callers wrapped in an AggregateException.
 * ReadPrintQueueListFromRegistry instead opens the key under HKEY_LOCAL_MACHINE directly through
 * Microsoft.Win32, then logs and swallows any exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvevo.Bridge.Client.SDKs.WindowsRegistrySDK;
using Microsoft.Win32;
using Ixvevo.Bridge.Client.SDKs.WindowsRegistrySDK.Enums;
using Ixvevo.Bridge.Client.SDKs.WindowsRegistrySDK.JsonObjects;
using Newtonsoft.Json.Linq;

namespace Ixvevo.PrintScanDoctor.Issues.Utils
{
    public class RegistryUtil
    {
        public static string GetRegistryValue(string keyPath, string Key)
        {
            LoggerUtil.LogEntry("keyPath=" + keyPath + ", Key=" + Key);
            String retStr = "";

            var asyncTask = Task<RegistryValueResult>.Run(async () =>
            {
                return await WindowsRegistryHelper.ReadRegistryValueAsync(keyPath, Key, false);
            });
            asyncTask.Wait();
            // Convert.ChangeType returns null for a null DataValue, which replaces the
            // empty-string initial value. It also needs the value to be a string or IConvertible,
            // so REG_MULTI_SZ data, which arrives as a JArray, is read through
            // GetRegistryValueMultiString instead.
            retStr = (String)Convert.ChangeType(asyncTask.Result.DataValue, typeof(String));

            LoggerUtil.LogExit("ResultStr=" + retStr);
            return retStr;
        }

        public static List<string> GetRegistrySubKeys(string keyPath)
        {
            LoggerUtil.LogEntry("keyPath=" + keyPath);

            var asyncTask = Task<Dictionary<string, object>>.Run(async () =>
            {
                return await WindowsRegistryHelper.ReadRegistrySubKeysAsync(keyPath);
            });
            asyncTask.Wait();

            // Only the subkey names are kept and the dictionary values are dropped; the names come
            // in the dictionary's enumeration order.
            var subKeysListOut = new List<string>(asyncTask.Result.Keys);

            LoggerUtil.LogExit();
            return subKeysListOut;
        }

        public static List<string> GetRegistryValueMultiString(string keyPath, string Key)
        {
            LoggerUtil.LogEntry("keyPath=" + keyPath + ", Key=" + Key);
            List<string> multiString = null;

            var asyncTask = Task<RegistryValueResult>.Run(async () =>
            {
                return await WindowsRegistryHelper.ReadRegistryValueAsync(keyPath, Key, false);
            });
            asyncTask.Wait();
            var resultInfo = asyncTask.Result;

            // Any other data type, such as a plain string value, leaves the result null rather
            // than wrapping the value in a one-element list.
            if (RegistryValueDataTypes.REG_MULTI_SZ == resultInfo.DataType)
            {
                multiString = (resultInfo.DataValue as JArray).ToObject<List<string>>();
            }

            LoggerUtil.LogExit(string.Format("multiString = {0}", multiString));
            return multiString;
        }

        public static bool CheckRegistryKeyPathExists(string keyPath)
        {
            LoggerUtil.LogEntry("keyPath=" + keyPath);
            bool retValue = false;

            var asyncTask = Task<bool>.Run(async () =>
            {
                return await WindowsRegistryHelper.CheckKeyPathExistsAsync(keyPath);
            });
            asyncTask.Wait();
            retValue = asyncTask.Result;

            LoggerUtil.LogExit(string.Format("keyPathExists={0}", retValue));
            return retValue;
        }

        public static String[] ReadPrintQueueListFromRegistry(string keyPath)
        {
            LoggerUtil.LogEntry("keyPath=" + keyPath);
            String[] names = null;

            try
            {
                // The using declaration disposes the key when the try block ends. A missing key
                // makes OpenSubKey return null, and null is then returned, just as when opening
                // throws, for example on a security exception.
                using var regKey = Registry.LocalMachine.OpenSubKey(keyPath);
                if (regKey != null)
                {
                    names = regKey.GetSubKeyNames();
                }
            }
            catch (Exception e)
            {
                LoggerUtil.LogException(e);
            }

            LoggerUtil.LogExit();
            return names;
        }
    }
}
