/*
 * Fetches location data for an IP address from a web geolocation service and prepares the
 * directory for IP connection logs. RetrieveGeoInfo turns the JSON reply into an IPLocation, or
 * returns null on any failure. CreateIPLogFolder reports where logs go and creates the directory
 * if needed. If the directory cannot be created, it sets ZenteZoPlugin.accessToIpLogDirectory to
 * false.
 */
using System;
using System.IO;
using System.Net;
using System.Web.Script.Serialization;
using Eco.Gameplay.Players;
using Eco.Gameplay.Properties;
using Eco.Shared.Localization;
using Eco.Shared.Services;
using ZenteZo.Depository;
using ZenteZo.Entities;
using ZenteZo.Helpers.Shortcuts;

namespace ZenteZo.Helpers;

internal class GeoLoc
{
    /// <summary>
    /// Any failure, whether in the request, the network or JSON parsing, is caught and logged as
    /// info. The caller then gets null and only basic information is available.
    /// </summary>
    public static IPLocation RetrieveGeoInfo(string ipAddress)
    {
        const string apiKey = "YOUR_IPINFODB_API_KEY";
        string url = $"http://api.ipinfodb.com/v3/ip-city/?key={apiKey}&ip={ipAddress}&format=json";

        try
        {
            using WebClient client = new();
            string json = client.DownloadString(url);
            return new JavaScriptSerializer().Deserialize<IPLocation>(json);
        }
        catch (Exception ex)
        {
            Text.WriteLine("There was a problem getting detailed IP address information. Only basic info will be available.", true, Log.LogType.Info);
            return null;
        }
    }

    public static void CreateIPLogFolder(bool noEnablementCheck)
    {
        // The condition reduces to: IP logging is enabled, or noEnablementCheck is true.
        if (ZenteZoPlugin.ipLoggingEnabled || (!ZenteZoPlugin.ipLoggingEnabled && noEnablementCheck))
        {
            Text.WriteLine(ConsoleColor.Yellow, "IP Logger module is enabled.", false, Log.LogType.Info);
            Text.Write(ConsoleColor.Yellow, "IP Logger module will store logs in ", false);
            Text.WriteLine(false, ConsoleColor.White, Defaults.ipLogsLocation, false);
            
            Log.LogMe("Ip Logger Module is enabled. It will store connection logs in ", Defaults.ipLogsLocation);
            
            if (Directory.Exists(Defaults.ipLogsLocation))
            {
                Text.WriteLine("IP Logger directory exists.", true, Log.LogType.Info);
            }
            else
            {
                try
                {
                    Directory.CreateDirectory(Defaults.ipLogsLocation);
                    Text.WriteLine("IP Logger directory created.", true, Log.LogType.Info);
                }
                catch (Exception e)
                {
                    Text.WriteLine("There was a problem creating directory for IP Logger. Make sure Eco has write access there. Turning off IP Logging.", true, Log.LogType.Info);
                    // Only the access flag is switched off; ZenteZoPlugin.ipLoggingEnabled keeps
                    // its value.
                    ZenteZoPlugin.accessToIpLogDirectory = false;
                }
            }
        }
    }
}
