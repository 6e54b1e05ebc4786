/*
 * Builds a usage record for a named tool and posts it as JSON to a statistics endpoint.
 * SendStatistic creates a StatisticData, which fills its fields from the player and user managers
 * when it is constructed. It then wraps the record with Serialize and sends it from a coroutine on
 * the player manager; failures are only logged.
 */
using System.Net.NetworkInformation;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine;
using System;
using System.Linq;
using System.Text;

public class StatisticSender
{
    private string _token = "Bearer <API_TOKEN>";

    public void SendStatistic(string myStat)
    {
        string jsonStats = new StatisticData(myStat).Serialize();
        My3DplayerManager.Instance.StartCoroutine(SendRequest(EditorConfigConst.STATSURL, jsonStats));
    }

    private IEnumerator SendRequest(string uri, string postData)
    {
        using (UnityWebRequest www = UnityWebRequest.Post(uri, postData))
        {
            www.SetRequestHeader("authorization", _token);
            www.SetRequestHeader("Content-Type", "application/json");
            // Serialize never returns "{}", so on the SendStatistic path the form-encoded body
            // built by Post is always replaced by the raw UTF-8 JSON.
            if (postData != "{}")
            {
                www.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData));
            }

            yield return www.SendWebRequest();

            // Connection and protocol errors are logged as warnings with no retry; other results
            // are not inspected.
            if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.LogWarning("Error with the post request " + uri + " " + www.error);
            }

            www.Dispose();
        }
    }
}

[Serializable]
public class StatisticData
{
    public string date;
    public string var_name;
    public string product_name;
    public string product_version;
    public string tool_name;
    public string serial;
    public string company;
    public string sw_version;
    public string macaddress;
    public string licencetype;

    public StatisticData(string myStat)
    {
        date = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:sszzzz");
        var_name = "sysaza";
        product_name = My3DplayerManager.Instance.IsExternalViewerVersion ? "3DViewer" : "my3dplayer";
        product_version = My3DplayerManager.Instance.GetCurrentVersionControl();
        tool_name = myStat;
        serial = string.IsNullOrEmpty(GlobalModelManager.Instance.UserId) ? "-1" : GlobalModelManager.Instance.UserId;
        company = (GlobalModelManager.Instance.CurrentUser != null) ? GlobalModelManager.Instance.CurrentUser.organisation.label : "Unknown";
        // Example: a label "A____B_C" loses everything through the first "____", giving "B_C",
        // then everything from the last "_", giving "B".
        if (company != "Unknown") // Handling special company label formats.
        {
            if (company.Contains("____")) { company = company.Remove(0, company.IndexOf("____", 0) + 4); }
            if (company.Contains("_")) { company = company.Remove(company.LastIndexOf("_"), company.Length - company.LastIndexOf("_")); }
        }
        sw_version = "PCVR";
        // Network interfaces are read only when a company label was found; otherwise a fixed
        // string of twelve zeros is sent.
        macaddress = (company == "Unknown") ? "000000000000" : GetMacAddress();
        // NbPlayerMax above 1, or exactly -1, counts as a subscription; a value of 1, or having no
        // current user, gives free.
        licencetype = (GlobalModelManager.Instance.CurrentUser != null) ? ((GlobalModelManager.Instance.NbPlayerMax > 1 || GlobalModelManager.Instance.NbPlayerMax == -1) ? "subscription" : "free") : "free";
    }

    public string Serialize()
    {
        // JsonUtility writes only the public fields, and the record is wrapped as the single
        // element of a data array.
        return "{\"data\":[" + JsonUtility.ToJson(this) + "]}";
    }
    private string GetMacAddress()
    {
        // Returns the first interface that is up and has a non-empty physical address, as
        // uppercase hex digits without separators, or an empty string if none qualifies.
        var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
        foreach (var networkInterface in networkInterfaces)
        {
            if (networkInterface.OperationalStatus == OperationalStatus.Up)
            {
                PhysicalAddress temp_mac = networkInterface.GetPhysicalAddress();
                if (temp_mac.ToString() != "") { return temp_mac.ToString(); }
            }
        }
        return "";
    }
}
