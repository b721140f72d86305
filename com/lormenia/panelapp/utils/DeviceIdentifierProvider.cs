/*
 * Builds a device identifier string. On Android O and later it Base64-encodes the UTF-8 bytes of
 * the secure settings Android ID, or of a random GUID when that setting is null. On older versions
 * it takes the Wi-Fi MAC from the connection info. If that MAC equals the MarshmallowMacAddress
 * constant, it tries the wlan0 network interface and then the wlan0 address file. The result gets
 * a WIFI- prefix before encoding, and when no route succeeds it falls back to an INVALID- prefixed
 * random GUID. Random fallbacks produce a different value on every call.
 */
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using CoreLibrary.App.Logging;
using System;
using System.Text;
using Android.Provider;
using Java.Net;
using Java.Util;
using Android.OS;
using Android.Telephony;

namespace com.lormenia.panelapp.utils 
{
	/// <summary>
	/// All members are static and no state is kept between calls, so each GetDeviceId call
	/// recomputes the identifier.
	/// </summary>
	public static class DeviceIdentifierProvider
	{
	    public static string GetDeviceId(Context context)
	    {
	        if (AndroidUtils.CheckSupports(BuildVersionCodes.O))
	        {
	            var ssaid = GetAndroidId(context);
	            // Example: a 16-character Android ID is 16 UTF-8 bytes and encodes to 24 Base64
	            // characters, while the 36-character GUID fallback encodes to 48.
	            return Convert.ToBase64String(Encoding.UTF8.GetBytes(ssaid));
	        }

	        var macId = GetMacAddress(context);
	        // Example: WIFI- plus a 17-character MAC is 22 bytes, which encodes to 32 Base64
	        // characters.
	        return macId.Length > 0 ? Convert.ToBase64String(Encoding.UTF8.GetBytes(macId)) : "";
	    }

	    private static string GetAndroidId(Context context)
	    {
	        var androidId = Settings.Secure.GetString(context.ContentResolver, Settings.Secure.AndroidId);
            // A null setting is replaced by a new GUID, so in that case the identifier is not
            // stable across calls.
            return androidId ?? Guid.NewGuid().ToString();
	    }

	    [Obsolete("Due to permission required, skipping getting phone chip ID. Instead always use MAC Address")]
	    private static string GetPhoneChipId(Context context)
	    {
	        var telephonyManager = (TelephonyManager)context.GetSystemService(Context.TelephonyService);
	        if (telephonyManager != null && telephonyManager.DeviceId != null)
	        {
	            string deviceId = telephonyManager.DeviceId;
	            if (deviceId.Equals("000000000000000", StringComparison.OrdinalIgnoreCase))
	            {
	                return "EMULATOR-" + Guid.NewGuid().ToString();
	            }
	            return "PHONE-" + deviceId;
	        }
	        return "";
	    }

	    private static string GetMacAddress(Context context)
	    {
	        var wifiManager = (WifiManager) context.GetSystemService(Context.WifiService);
	        var wifiInfo = wifiManager.ConnectionInfo;

	        // When the reported MAC equals MarshmallowMacAddress, it is not used; the interface
	        // route and then the file route are tried. An exception from either is logged and
	        // leads to the INVALID fallback.
	        if (MarshmallowMacAddress.Equals(wifiInfo.MacAddress))
	        {
	            var macAdress = "";
	            try
	            {
	                // Attempt to retrieve MAC Address by Network Interface
	                macAdress = GetMacAddressByInterface();
	                // Empty means the interface route found nothing or caught an error, so the
	                // file route is tried next.
	                if (macAdress.Length > 0)
	                {
	                    return "WIFI-" + macAdress;
	                }
	                // Attempt to retrieve MAC Address by wifi file
	                macAdress = GetMacAddressByFile(wifiManager);
	                if (macAdress.Length > 0)
	                {
	                    return "WIFI-" + macAdress;
	                }
	            }
	            catch (Exception e)
	            {
	                // Any exception thrown by the file route is logged here, and control falls
	                // through to the INVALID fallback.
	                ConsoleLogger.Error("Failed to get mac address", e);
	            }
	        }
	        else if (wifiInfo.MacAddress != null)
	        {
	            // A non-null reported MAC other than that constant is used directly.
	            return "WIFI-" + wifiInfo.MacAddress;
	        }
	        // Reached when the reported MAC is null, when both routes return empty, or when one of
	        // them throws.
	        return "INVALID-" + Guid.NewGuid().ToString();
	    }

	    /// <summary>
	    /// Get MAC Address from Network Interface
	    /// Must add android permission: ACCESS_NETWORK_STATE
	    /// </summary>
	    /// <returns>MAC Address</returns>
	    private static string GetMacAddressByInterface()
	    {
	        try
	        {
	            // Scans the interfaces and stops at the first one named wlan0, ignoring case; if
	            // none matches, the method returns empty.
	            foreach (NetworkInterface networkInterface in Collections.List(NetworkInterface.NetworkInterfaces))
	            {
	                // mac address only from wlan0
	                if (networkInterface.Name.Equals("wlan0", StringComparison.OrdinalIgnoreCase))
	                {
	                    var macBytes = networkInterface.GetHardwareAddress();
	                    // An interface with no hardware address yields empty rather than a partial
	                    // string.
	                    if (macBytes == null)
	                    {
	                        return "";
	                    }
	                    var sb = new StringBuilder();
	                    // Each byte becomes two lowercase hex digits and a colon; for example,
	                    // bytes 0x0A and 0x1B give 0a:1b: before the last colon is dropped, and
	                    // six bytes end as 17 characters.
	                    foreach (byte b in macBytes)
	                        sb.Append(string.Format("{0:x2}:", b));

	                    // The length check keeps an empty byte array from calling Remove at index
	                    // -1.
	                    if (sb.Length > 0)
	                        sb.Remove(sb.Length - 1, 1);

	                    return sb.ToString();
	                }
	            }
	        }
	        catch (Exception e)
	        {
	            // Errors become an empty result, which sends the caller on to the file route.
	            ConsoleLogger.Error("Failed to get mac address by interface", e);
	        }
	        return "";
	    }

	    /// <summary>
	    /// Get MAC Address from "/sys/class/net/wlan0/address" file
	    /// Must add android permission: ACCESS_WIFI_STATE, CHANGE_WIFI_STATE
	    /// </summary>
	    /// <returns></returns>
	    private static string GetMacAddressByFile(WifiManager wifiManager)
	    {
	        // Saves the current Wi-Fi state, so it can be set back after the read or when the file
	        // is missing.
	        var wifiState = wifiManager.WifiState;

	        // Enabling wifi to retrive mac address.
	        wifiManager.SetWifiEnabled(true);

	        // A missing file restores Wi-Fi and returns empty, which leads the caller to the
	        // INVALID fallback.
	        if (!System.IO.File.Exists(FileAddressMac))
	        {
	            // Wi-Fi is turned on only if the saved state was Enabled; any other saved state,
	            // including Enabling, turns it off.
	            wifiManager.SetWifiEnabled(WifiState.Enabled == wifiState);
	            return "";
	        }
	        StringBuilder fileData = new StringBuilder();
	        using (System.IO.FileStream fs = System.IO.File.OpenRead(FileAddressMac))
	        {
	            // Reads once per byte of the stream length and skips values of 0 or less,
	            // including -1 at end of stream; every other byte is taken as one character.
	            for (int i = 0; i < fs.Length; i++)
	            {
	                int readByte = fs.ReadByte();
	                if (readByte <= 0) continue;
	                fileData.Append((char)readByte);
	            }
	        }
	        // Trim removes surrounding whitespace, such as a line break after the address.
	        var macAddress = fileData.ToString().Trim();

	        // Turn wifi back to previous state
	        wifiManager.SetWifiEnabled(WifiState.Enabled == wifiState);

	        return macAddress;
	    }

	    /// <summary>
	    /// Text file holding the wlan0 address, read only when the reported MAC equals
	    /// MarshmallowMacAddress and the interface route returns empty.
	    /// </summary>
	    private const string FileAddressMac = "/sys/class/net/wlan0/address";
	    /// <summary>
	    /// Compared with the MAC from the Wi-Fi connection info to decide whether the interface and
	    /// file routes are tried.
	    /// </summary>
	    private const string MarshmallowMacAddress = "02:00:00:00:00:00";
	}
}
