using System.Linq;
using CoreLibrary.App;
using CoreLibrary.App.Presenters;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;
using Xunit;

namespace PanelApp.Tests.Core
{
    public class SiteChoiceTests
    {
        [Fact]
        public void CustomSiteIsForcedToHttpsAndLabelled()
        {
            CorePlatform.Start();
            var presenter = new PanelInitPresenter();
            Assert.Equal("Site - Please select site", presenter.GetSiteLabel());
            var names = presenter.GetServerList().Select(s => s.Name).ToList();
            Assert.Contains("Custom", names);
            Assert.Contains("Demo", names);

            presenter.UpdatePanelPortalUrl(new PanelServer { Name = "Custom", URL = "" });
            Assert.True(presenter.IsCustomServer());
            var updated = false;
            presenter.ConnectToPanelPortal("panel.example/x", "p1", "", () => updated = true);
            Assert.True(updated);
            Assert.Equal("https://panel.example/x", presenter.GetPanelServerUrl());
            Assert.Equal("Site - Custom", presenter.GetSiteLabel());

            // Picking a listed server clears the custom state and relabels the site.
            presenter.UpdatePanelPortalUrl(presenter.GetServerList().First(s => s.Name == "US"));
            Assert.Equal("Site - US", presenter.GetSiteLabel());
            Assert.False(presenter.IsCustomServer());
        }

        [Fact]
        public void ValidationMessages()
        {
            CorePlatform.Start();
            var presenter = new PanelInitPresenter();
            Assert.False(presenter.ValidatePanelPortal("  ", "p1", out var message));
            Assert.Equal("Site cannot be empty", message);
            Assert.False(presenter.ValidatePanelPortal("https://a", "x1", out message));
            Assert.Equal("Invalid Panel ID", message);
            // An empty panel id also fails. Its message is not checked.
            Assert.False(presenter.ValidatePanelPortal("https://a", "", out message));
            Assert.True(presenter.ValidatePanelPortal("https://a", "p1", out message));
        }

        [Fact]
        public void PortalUrlCarriesPanelIdAndOptionalPortalCode()
        {
            CorePlatform.Start();
            // The portal URL is built from this deployment URL, not from the site passed to
            // SetPanelPortal.
            new AppPrefDataManager().SetPref(AppPrefKeys.DeploymentUrl, "https://deploy.example");
            var servers = PanelMobile.Instance.GetService<PanelServerManager>();
            var presenter = new PanelPortalWebPresenter();
            servers.SetPanelPortal("https://site.example", "p42", "");
            Assert.Equal("https://deploy.example/communities/default.aspx?p=p42", presenter.GetPanelPortalUrl());
            // A non-empty portal code adds &pc=; an empty one leaves the parameter out.
            servers.SetPanelPortal("https://site.example", "p42", "abc");
            Assert.Equal("https://deploy.example/communities/default.aspx?p=p42&pc=abc", presenter.GetPanelPortalUrl());
        }
    }
}
