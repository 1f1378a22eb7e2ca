// Stand-in for the game's Java wrapper of the MTM install tracker, com.ralrevo.android.fortuneslots.mtm.RalrevoUnityMTM: no
// tracking service; once the game sets its user, the tracking info goes by message (MTMTrackInfoReady) to the object named
// in initMTM. The getters answer what this machine has (OS version, maker and model, MAC address) and empty for the rest.
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.Json;
using UnityEngine;

public class RalrevoUnityMTM
{
    public const string ClassName = "com.ralrevo.android.fortuneslots.mtm.RalrevoUnityMTM";

    static readonly RalrevoUnityMTM instance = new RalrevoUnityMTM();
    string receiver;

    public static RalrevoUnityMTM getInstance()
    {
        return instance;
    }

    public void initMTM(string groupId, string snSig, string receiverObjectName)
    {
        receiver = receiverObjectName;
    }

    public void setUserId(string userId, string socialId)
    {
        Debug.Log("MTM: user " + userId + ", social id " + socialId);
        UnityPlayer.UnitySendMessage(receiver, "MTMTrackInfoReady", JsonSerializer.Serialize(new {
            partner = getPartner(), publisher = getPublisher(), affiliate = getAffiliate(), trackId = getTrackId() }));
    }

    public void trackPayment(float money)
    {
        Debug.Log("MTM: payment " + money);
    }

    public void trackEvent(string eventName)
    {
        Debug.Log("MTM: event " + eventName);
    }

    // No install attribution, phone, Android id or advertising id here.
    public string getPartner() { return ""; }
    public string getPublisher() { return ""; }
    public string getAffiliate() { return ""; }
    public string getTrackId() { return ""; }
    public string getIDTelefonia() { return ""; }
    public string getUDID() { return ""; }
    public string getIDFA() { return ""; }
    public bool getIDFAStatus() { return false; }
    // No installed package, so no version name.
    public string getBundleVersion() { return ""; }

    public string getOSVersion()
    {
        return Environment.OSVersion.Version.ToString();
    }

    public string getDeviceVendor()
    {
        return Machine("sys_vendor");
    }

    public string getDeviceModel()
    {
        return Machine("product_name");
    }

    public string getMacAddress()
    {
        NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
            .FirstOrDefault(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length == 6);
        return nic == null ? "" : string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
    }

    // The machine's maker or model as its firmware gives them (Linux), or empty.
    static string Machine(string field)
    {
        string path = "/sys/devices/virtual/dmi/id/" + field;
        return File.Exists(path) ? File.ReadAllText(path).Trim() : "";
    }
}
