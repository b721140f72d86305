/*
 * Keeps a map of named panel servers plus one custom entry, and stores the chosen server, panel
 * id, portal code and deployment URL as app preferences. Only the custom entry's URL comes from
 * preferences, loaded when the instance is built. UpdateCustomServerUrl keeps that URL in step
 * with the stored preference. Every other getter and setter makes a fresh AppPrefDataManager on
 * each call, so nothing besides the map is cached here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;

namespace CoreLibrary.App
{

    public class PanelServerManager
    {
        const string QueryPanelId = "p";
        const string QueryPortalCode = "pc";
        const string PortalContext = "/communities/default.aspx";

        private Dictionary<string, PanelServer> _serverMap;
        public PanelServerManager()
        {
            _serverMap = new Dictionary<string, PanelServer>();

            _serverMap["UK"] = new PanelServer { Name = "UK", URL = "https://uk.panelserver.example" };
            _serverMap["US"] = new PanelServer { Name = "US", URL = "https://us.panelserver.example" };
            _serverMap["Australia"] = new PanelServer { Name = "Australia", URL = "https://au.panelserver.example" };
            _serverMap["Canada"] = new PanelServer { Name = "Canada", URL = "https://ca.panelserver.example" };
            _serverMap["Germany"] = new PanelServer { Name = "Germany", URL = "https://de.panelserver.example" };
            _serverMap["Demo"] = new PanelServer { Name = "Demo", URL = "https://demo.panelserver.example" };


            // NOTE: Init custom server information with servere url on refreshing every application relaunch
            _serverMap["Custom"] = new PanelServer { Name = "Custom", URL = new AppPrefDataManager().GetPref("appprefkeys_customserverurl", "").Value };
        }

        /// <summary>
        /// Builds a new list on each call, but the entries are the same objects as in the map. A
        /// later custom-URL update therefore shows in lists already handed out.
        /// </summary>
        public List<PanelServer> GetPanelServerList()
        {
            return _serverMap.Values.ToList();
        }

        /// <summary>
        /// Returns the first server whose URL equals the text exactly and case-sensitively, or null
        /// when none matches.
        /// </summary>
        public PanelServer GetServer(String url)
        {
            if (_serverMap.Values.Any(s => s.URL.Equals(url)))
            {
                return _serverMap.Values.First(s => s.URL.Equals(url));
            }
            return null;
        }

        public PanelServer GetCustomServer()
        {
            return _serverMap["Custom"];
        }

        /// <summary>
        /// Writes the preference first and then the entry in the map, so both agree after the call
        /// and a new manager instance picks up the same URL.
        /// </summary>
        public void UpdateCustomServerUrl(String newUrl)
        {
            //Update preference and the server url
            new AppPrefDataManager().SetPref(new AppPref { Key = "appprefkeys_customserverurl", Value = newUrl });
            _serverMap["Custom"].URL = newUrl;
        }

        /// <summary>
        /// With a stored deployment URL D and panel id 12, this gives
        /// D/communities/default.aspx?p=12. The panel id is inserted as is, without URL encoding.
        /// </summary>
        public String GetPanelPortalUrl(String panelId)
        {
            var deploymentUrl = new AppPrefDataManager().GetPref("appprefkeys_deploymenturl", "").Value;
            return string.Format("{0}{1}?{2}={3}", deploymentUrl, PortalContext, QueryPanelId, panelId);
        }

        /// <summary>
        /// Appends the portal code to the one-argument form: panel 12 with code ab gives
        /// ...?p=12&amp;pc=ab.
        /// </summary>
        public String GetPanelPortalUrl(String panelId, String portalCode)
        {
            return string.Format("{0}&{1}={2}", GetPanelPortalUrl(panelId), QueryPortalCode, portalCode);
        }

        public void SetPanelPortal(String siteURL, String panelID, String portalCode)
        {
            new AppPrefDataManager().SetPref(new[] { new AppPref { Key = "appprefkeys_serverurl", Value = siteURL },
                                                        new AppPref { Key = "appprefkeys_panelid", Value = panelID },
                                                        new AppPref { Key = "appprefkeys_portalcode", Value = portalCode }});
        }

        /// <summary>
        /// Besides the server URL, it stores bool.TrueString, which IsUrlSelectedOnce then reads as
        /// true.
        /// </summary>
        public void SetPanelPortalUrl(String siteURL)
        {
            new AppPrefDataManager().SetPref(new[] { new AppPref { Key = "appprefkeys_serverurl", Value = siteURL },
                                                    new AppPref { Key = "appprefkeys_isurlselectedonce", Value = bool.TrueString }});
        }

        public String GetPanelId()
        {
            return new AppPrefDataManager().GetPref("appprefkeys_panelid", "").Value;
        }

        public String GetPortalCode()
        {
            return new AppPrefDataManager().GetPref("appprefkeys_portalcode", "").Value;
        }

        public String GetPanelServerUrl()
        {
            return new AppPrefDataManager().GetPref("appprefkeys_serverurl", "").Value;
        }

        public String GetDeploymentUrl()
        {
            return new AppPrefDataManager().GetPref("appprefkeys_deploymenturl", "").Value;
        }

        /// <summary>
        /// Boolean.Parse accepts only true or false text, in any case, and throws on anything else,
        /// such as empty text.
        /// </summary>
        public Boolean IsUrlSelectedOnce()
        {
            return Boolean.Parse(new AppPrefDataManager().GetPref("appprefkeys_isurlselectedonce", false).Value);
        }
    }
}
