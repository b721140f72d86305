/*
 * Lists the servers from PanelInitPresenter and marks the selected one. A tap hands that server to
 * the presenter and pops back to the previous screen. The list is read once when the view is
 * built, and the same list backs the adapter, so a clicked position indexes _servers directly.
 */
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using CoreLibrary.App.Presenters;
using CoreLibrary.Data.Model;

namespace com.lormenia.panelapp.fragments
{
    public class InitSiteSelectionFragment : BasePresenterFragment<PanelInitPresenter>
    {
        private List<PanelServer> _servers;

        public override string CustomTag => "InitSiteSelectionFragment";

        public override int LayoutId => Resource.Layout.init_site_selection;

        protected override void InitContentView(View rootView, LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Fetched once here, so a later change to the presenter's list is not seen until the
            // view is rebuilt.
            _servers = Presenter.GetServerList();

            var lvSiteList = rootView.FindViewById<ListView>(Resource.Id.lv_site_list);
            lvSiteList.Adapter = new SiteListAdapter(Activity, _servers, Presenter);
            lvSiteList.ItemClick += OnSiteClicked;
        }

        private void OnSiteClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            Presenter.UpdatePanelPortalUrl(_servers[e.Position]);
            // Returns to the screen that pushed this one once the new URL has been handed over.
            FragmentHandler.PopBackStack();
        }

        private class SiteListAdapter : ArrayAdapter<PanelServer>
        {
            private readonly PanelInitPresenter _presenter;

            public SiteListAdapter(Context context, IList<PanelServer> servers, PanelInitPresenter presenter)
                : base(context, Resource.Layout.lv_site_item, servers)
            {
                _presenter = presenter;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var inflater = (LayoutInflater)Context.GetSystemService(Android.Content.Context.LayoutInflaterService);
                // Reuses a recycled row when one is offered and inflates a new one only otherwise.
                var view = convertView ?? inflater.Inflate(Resource.Layout.lv_site_item, parent, false);
                var server = GetItem(position);

                view.FindViewById<TextView>(Resource.Id.txt_site_name).Text = server.Name;
                // Invisible, unlike Gone, keeps the marker's space, so selected and unselected
                // rows share one layout.
                view.FindViewById<TextView>(Resource.Id.txt_site_selected).Visibility =
                    _presenter.IsSelectedServer(server) ? ViewStates.Visible : ViewStates.Invisible;

                return view;
            }
        }
    }
}
