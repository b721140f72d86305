/*
 * Reads and writes the logged-in panelist's id, username, token, authentication ticket and web
 * login status as app preferences, through one AppPrefDataManager kept for the instance's life.
 * Status reads and updates go through a private lock, so on one instance they do not interleave.
 * UpdateLoginStatus runs after a web login or logout. On login it stores the ticket, then triggers
 * ad-tracking permission and device registration through services from PanelMobile. On logout it
 * clears the ticket.
 */
using System;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;
using CoreLibrary.Sychronization;
using CoreLibrary.Sychronization.Task;

namespace CoreLibrary.App
{
    public class PanelistManager
    {
        private AppPrefDataManager _appPrefDataManager;
        /// <summary>
        /// The text stored for a logged-in panelist. Any other stored value reads as logged out.
        /// </summary>
        private static class WebLoginStatusString
        {
            public const String LoggedIn = "loggedin";
            public const String LoggedOut = "loggedout";
        }

        private object _lock = new Object();

        public PanelistManager()
        {
            _appPrefDataManager = new AppPrefDataManager();
        }

        /// <summary>
        /// A missing or non-numeric stored value makes TryParse fail, which leaves 0.
        /// </summary>
        public Int32 GetPanelistId()
        {
            int panelistId;
            Int32.TryParse(_appPrefDataManager.GetPref("appprefkeys_currentpanelistid", 0).Value, out panelistId);
            return panelistId;
        }

        public String GetUsername()
        {
            return _appPrefDataManager.GetPref("appprefkeys_currentusername", "").Value;
        }

        public String GetEncrpytedToken()
        {
            return _appPrefDataManager.GetPref("appprefkeys_encrpytedpanelisttoken", "").Value;
        }

        public void SetEncrpytedToken(String encryptedToken)
        {
            _appPrefDataManager.SetPref("appprefkeys_encrpytedpanelisttoken", encryptedToken);
        }


        public String GetAuthenticationTicket()
        {
            return _appPrefDataManager.GetPref("appprefkeys_authenticationticket", "").Value;
        }

        public void SetAuthenticationTicket(string authTicket)
        {
            _appPrefDataManager.SetPref("appprefkeys_authenticationticket", authTicket);
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so an empty or unknown stored value yields
        /// LoggedOut.
        /// </summary>
        public LoginStatus GetLoginStatus()
        {
            lock (_lock)
            {
				if (_appPrefDataManager.GetPref("appprefkeys_currentwebloginsetatus", "").Value.Equals(WebLoginStatusString.LoggedIn))
                {
                    return LoginStatus.LoggedIn;
                }
            }

            return LoginStatus.LoggedOut;
        }

        /// <summary>
        /// Sync needs both the logged-in status and a non-empty ticket. Logging out clears the
        /// ticket, so either check alone can fail.
        /// </summary>
        public Boolean CheckSyncAvailable()
        {
            return (LoginStatus.LoggedIn == GetLoginStatus()) && !string.IsNullOrEmpty(GetAuthenticationTicket());
        }

        /// <summary>
        /// Panelist id and username are saved on every call, logouts included, before the status
        /// branch. Any status other than "loggedin" takes the logout path, but the raw string is
        /// still stored at the end.
        /// </summary>
        public void UpdateLoginStatus(String newStatusString, Int32 panelistId, String username, String token)
        {
            lock (_lock)
            {
                _appPrefDataManager.SetPref(new[] { new AppPref { Key = "appprefkeys_currentpanelistid", Value = panelistId.ToString() },
                                                                    new AppPref { Key = "appprefkeys_currentusername", Value = username },
                                                               });
	            var onlinePref = _appPrefDataManager.GetPref("appprefkeys_currentwebloginsetatus", "");
                var oldStatusString = onlinePref.Value;
                // On login, the ticket write, the ad-tracking request and the device-registration
                // task all run before the unchanged-status check. They repeat on every login call;
                // only the final status write is skipped.
                if (newStatusString.Equals(WebLoginStatusString.LoggedIn))
                {
                    var panelId = PanelMobile.Instance.GetService<PanelServerManager>().GetPanelId();
                    Logging.EventLogger.AppInfo("Panelist is logged in.");

                    // Update the authentication token(is stored in encrpted token in server side)
                    SetAuthenticationTicket(token);

                    // request ad tracking identifier permission
                    PanelMobile.Instance.GetService<IDeviceManager>().RequestAndSaveAdTrackingPermission(panelId);

                    // register user device
                    PanelMobile.Instance.GetService<ISyncTaskService>().AddSyncTask(new RegisterDeviceTask() { PanelId = panelId });

                    // No changed login status?
                    if (oldStatusString.Equals(newStatusString) && !string.IsNullOrEmpty(token))
                    {
                        Logging.ConsoleLogger.Info("Login status is not changed. Skip the process.");
						return;
                    }
                }
                else
                {
                    Logging.EventLogger.AppInfo("Panelist is logged out.");
                    SetAuthenticationTicket("");
                }

                _appPrefDataManager.SetPref("appprefkeys_currentwebloginsetatus", newStatusString);
            }
        }
    }
}
