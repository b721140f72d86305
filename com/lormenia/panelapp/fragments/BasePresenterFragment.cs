/*
 * Gives each fragment its own presenter of type T. The presenter joins the message system whenever
 * the content view is built and leaves it when the view is destroyed.
 */
using Android.OS;
using CoreLibrary.App.Logging;
using CoreLibrary.App.Presenters;

namespace com.lormenia.panelapp.fragments
{
    public abstract class BasePresenterFragment<T> : BaseFragment where T : BasePresenter
    {
        private T _presenter;
        private bool _receiveMessageOnMemory;
        /// <summary>
        /// By default a fragment does not receive stored messages when it registers, and it clears
        /// them when it unregisters.
        /// </summary>
        private bool _clearMessageOnMemory = true;

        protected T Presenter
        {
            get { return _presenter; }
        }

        protected bool ReceiveMessageOnMemmory
        {
            get { return _receiveMessageOnMemory; }
            set { _receiveMessageOnMemory = value; }
        }

        protected bool ClearMessageOnMemory
        {
            get { return _clearMessageOnMemory; }
            set { _clearMessageOnMemory = value; }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Created by reflection, so T needs a public parameterless constructor or this throws.
            _presenter = (T)System.Activator.CreateInstance(typeof(T));
        }

        protected override void OnCreateContentView()
        {
            base.OnCreateContentView();
            // Registers only when BaseFragment actually rebuilt the view.
            _presenter.RegisterMessageSystem(_receiveMessageOnMemory);            
        }

        public override void OnDestroyView()
        {
            // Unregisters before the base tears down the handler and modal.
            _presenter.UnregisterMessageSystem(_clearMessageOnMemory);
            base.OnDestroyView();
        }

    }
}
