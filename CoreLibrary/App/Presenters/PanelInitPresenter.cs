/*
 * Presenter for the setup screen, where the user picks a server and enters a panel ID and portal
 * code. It reads and writes the server choice through PanelServerManager and validates the input.
 * Activation starts by queuing an ActivationTask on the sync service. Its result returns as an
 * ActivationFinished hub message, which ProcessMessage relays as the ActivationFinished event. The
 * label and custom-server helpers report defaults until a server URL has been selected once.
 */
using System;
using System.Collections.Generic;
using CoreLibrary.App.MessageSystem;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;
using CoreLibrary.Sychronization;
using CoreLibrary.Sychronization.Task;
using CoreLibrary.Utils;

namespace CoreLibrary.App.Presenters
{
    public class PanelInitPresenter : BasePresenter
    {
        AppPrefDataManager _appPrefDataManager;
        PanelServerManager _panelServerManager;

        public event EventHandler<PanelInitEventArgs> ActivationFinished;

        public PanelInitPresenter()
        {
            _appPrefDataManager = new AppPrefDataManager();
            _panelServerManager = PanelMobile.Instance.GetService<PanelServerManager>();
        }

        public override void InitializePresenter()
        {
        }

        public override void ProcessMessage(Message param)
        {
            // Only ActivationFinished is handled; other message types are ignored.
            if (param.MessageType == MessageType.ActivationFinished)
            {
                if (ActivationFinished != null)
                {
                    ActivationFinished(this, new PanelInitEventArgs()
                    {
                        IsActivated = (bool)param.Get(MessageParamKey.IsDeviceActivated)
                    });
                }
            }
        }

        public List<PanelServer> GetServerList()
        {
            return _panelServerManager.GetPanelServerList();
        }

        /// <summary>
        /// A custom server also has its URL recorded as the custom server URL before it becomes the
        /// selected portal URL.
        /// </summary>
        public void UpdatePanelPortalUrl(PanelServer server)
        {
            if (server.IsCustom)
            {
                _panelServerManager.UpdateCustomServerUrl(server.URL);
            }
            _panelServerManager.SetPanelPortalUrl(server.URL);
        }

        /// <summary>
        /// Sets fixed demo portal values with an empty portal code, then queues activation the same
        /// way ConnectToPanelPortal does.
        /// </summary>
        public void ConnectToDemo()
        {
			_panelServerManager.SetPanelPortal("https://rest.demo.example", "p0000000000", "");

            PanelMobile.Instance.GetService<ISyncTaskService>().AddSyncTask(new ActivationTask());
        }

        /// <summary>
        /// For a custom server, UpdateSecureUrlScheme may rewrite serverUrl by ref, and that
        /// rewritten URL is the one saved. The callback runs only after the portal has been saved,
        /// and only when a rewrite was reported; onSiteUrlUpdated must be non-null in that case.
        /// Activation is queued either way.
        /// </summary>
        public void ConnectToPanelPortal(string serverUrl, string panelId, string portalCode, Action onSiteUrlUpdated)
        {
            bool siteUrlUpdated = false;

            // Checks the currently selected server, not the serverUrl argument.
            if (IsCustomServer())
            {
                siteUrlUpdated = MobileUtils.UpdateSecureUrlScheme(ref serverUrl);
                _panelServerManager.UpdateCustomServerUrl(serverUrl);
            }

            _panelServerManager.SetPanelPortal(serverUrl, panelId, portalCode);

            if (siteUrlUpdated)
            {
                onSiteUrlUpdated();
            }

            PanelMobile.Instance.GetService<ISyncTaskService>().AddSyncTask(new ActivationTask());
        }

        public void ConnectToWeb(Action navigateTo)
        {
            // Records a first connection with the value True.
            // PanelPortalWebPresenter.ConnectToPanelPortal reads this pref and skips its automatic
            // activation once it is True.
            _appPrefDataManager.SetPref(new AppPref
            {
                Key = "appprefkeys_isconnectedonce",
                Value = bool.TrueString,
            });

            navigateTo();
        }

        public string GetPanelId()
        {
            return _panelServerManager.GetPanelId();
        }

        public string GetPortalCode()
        {
            return _panelServerManager.GetPortalCode();
        }

        public string GetPanelServerUrl()
        {
            return _panelServerManager.GetPanelServerUrl();
        }

        /// <summary>
        /// siteURL must be non-null, because Trim is called on it; a whitespace-only value is
        /// rejected. The panel ID must start with a lowercase p, so p123 passes and P123 fails. The
        /// portal code is not checked.
        /// </summary>
        public bool ValidatePanelPortal(string siteURL, string panelID, out string message)
        {
            message = "";

            if (string.IsNullOrEmpty(siteURL.Trim()))
            {
                message = "Site cannot be empty";
                return false;
            }

            if (string.IsNullOrEmpty(panelID) || panelID[0] != 'p')
            {
                message = "Invalid Panel ID";
                return false;
            }

            return true;
        }

        /// <summary>
        /// There are three outcomes: no selection yet, a selected URL found in the server list
        /// (shown by name), or a selected URL not in the list (shown as Custom).
        /// </summary>
        public string GetSiteLabel()
        {
            if (_panelServerManager.IsUrlSelectedOnce())
            {
                PanelServer server = _panelServerManager.GetServer(GetPanelServerUrl());

                if (server != null)
                {
                    return "Site - " + server.Name;
                }
                else
                {
                    return "Site - Custom";
                }

            }
            return "Site - Please select site";
        }

        /// <summary>
        /// Returns false when nothing has been selected yet, or when the selected URL is not found
        /// in the server list.
        /// </summary>
        public bool IsCustomServer()
        {
            if (_panelServerManager.IsUrlSelectedOnce())
            {
                PanelServer server = _panelServerManager.GetServer(GetPanelServerUrl());

                if (server != null)
                {
                    return server.IsCustom;
                }
            }

            return false;
        }

        public bool IsServerSelectedOnce()
        {
            return _panelServerManager.IsUrlSelectedOnce();
        }

        public string GetVersionString()
        {
            // Prefixes the device's app version with v; an AppVersion of 2.3.1 gives v2.3.1.
            return string.Format("v{0}", PanelMobile.Instance.GetService<IDeviceManager>().AppVersion);
        }

        /// <summary>
        /// Compares URLs with ordinal, case-sensitive Equals, and returns false before any server
        /// has been selected.
        /// </summary>
        public bool IsSelectedServer(PanelServer server)
        {
            return IsServerSelectedOnce() && server.URL.Equals(GetPanelServerUrl());
        }

        public class PanelInitEventArgs : EventArgs
        {
            public bool IsActivated { get; set; }
        }
    }
}
