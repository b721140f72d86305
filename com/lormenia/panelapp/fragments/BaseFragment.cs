/*
 * Base for fragments whose host activity implements IFragmentHandler. It inflates the layout once,
 * caches the root view and builds a main-looper handler that subclasses use through PostUi. It
 * also owns a lazily created progress modal that a timeout message can close. OnDestroyView tears
 * down the handler and modal, so posts made after that do nothing.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using CoreLibrary.App.Logging;
using com.lormenia.panelapp.ui;
using Application = Android.App.Application;

namespace com.lormenia.panelapp.fragments
{
    public abstract class BaseFragment : Fragment
    {
        /// <summary>
        /// Runs on the main looper and closes the fragment's progress modal when a message with the
        /// timeout code arrives.
        /// </summary>
        private class CustomUiHandler : Handler
        {
            private BaseFragment _fragment;

            public CustomUiHandler(Looper looper) : base(looper)
            {
            }

            public void SetBaseFragment(BaseFragment fragment)
            {
                _fragment = fragment;
            }

            public override void HandleMessage(Message msg)
            {
                if (msg.What == HandlerMsgTimeoutModal)
                {
                    _fragment.HideProgressModal();
                }
            }
        }

        /// <summary>
        /// Prefix for the saved-state key, for example
        /// "Extra_CustomTag_ConsoleNavigationBarFragment".
        /// </summary>
        private const string ExtraCustomTag = "Extra_CustomTag_";
        /// <summary>
        /// Guards creating, showing and dismissing the progress modal.
        /// </summary>
        private readonly object _processModalLock = new object();
        private const int HandlerMsgTimeoutModal = 9000;

        private IFragmentHandler _fragmentHandler;
        private View _rootView;
        private ProcessingModal _progressDialog;
        private bool _isForceRedraw;
        private CustomUiHandler _uiHandler;

        public abstract string CustomTag { get; }
        public abstract int LayoutId { get; }
        
        protected IFragmentHandler FragmentHandler
        {
            get { return _fragmentHandler; }
        }

        protected View RootView
        {
            get { return _rootView; }
        }

        protected bool ForceRedraw
        {
            set { _isForceRedraw = value; }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutString(ExtraCustomTag + CustomTag, CustomTag);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A host that does not implement IFragmentHandler fails here; FragmentHandler stays
            // null until this point.
            if (Activity is IFragmentHandler == false)
            {
                throw new ApplicationException("Cannot use base fragment to non-fragment handler type activity");
            }

            _fragmentHandler = (IFragmentHandler)Activity;
        }

        public override void OnAttach(Activity activity)
        {
            ConsoleLogger.LifeCycle(this, "OnAttach");
            base.OnAttach(activity);
        }

        public override void OnDestroyView()
        {
            ConsoleLogger.LifeCycle(this, "OnDestroyView");
            if (_uiHandler != null)
            {
                // Pending messages are removed before the fragment link is cleared, so no queued
                // timeout message can reach a null fragment.
                _uiHandler.RemoveCallbacksAndMessages(null);
                _uiHandler.SetBaseFragment(null);
                _uiHandler.Dispose();
                // Set to null so the next OnCreateView builds a fresh handler.
                _uiHandler = null;

                ConsoleLogger.LifeCycle(this, "Handler disposed");
            }
            else
            {
                ConsoleLogger.LifeCycle(this, "Handler is null. Skip disposing");
            }

            // Closes any modal still showing so it does not outlive the view.
            HideProgressModal();
            base.OnDestroyView();
        }

        public override void OnDetach()
        {
            ConsoleLogger.LifeCycle(this, "OnDetach");
            base.OnDetach();
        }

        public override void OnPause()
        {
            base.OnPause();
            ConsoleLogger.LifeCycle(this, "OnPause");
        }

        public override void OnResume()
        {
            base.OnResume();
            ConsoleLogger.LifeCycle(this, "OnResume");
        }

        public override void OnStart()
        {
            base.OnStart();
            ConsoleLogger.LifeCycle(this, "OnStart");
        }

        public override void OnStop()
        {
            base.OnStop();
            ConsoleLogger.LifeCycle(this, "OnStop");
        }

        protected void ShowProgressModal(string message)
        {
            lock (_processModalLock)
            {
                // One modal is created and reused; it is shown only when it is not already
                // showing, so repeated calls do not stack dialogs.
                if (_progressDialog == null)
                {
                    _progressDialog = new ProcessingModal(Activity);
                }

                if (_progressDialog.IsShowing == false)
                {
                    _progressDialog.Show();
                }
            }
        }

        protected void HideProgressModal()
        {
            lock (_processModalLock)
            {
                if (_progressDialog != null && _progressDialog.IsShowing)
                {
                    _progressDialog.Dismiss();
                }

                // Also cancels any pending timeout message, since the modal is already closed.
                _uiHandler?.RemoveMessages(HandlerMsgTimeoutModal);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {   
            // The view is rebuilt on first creation, when no state was saved, or when ForceRedraw
            // was set. When a saved state comes back with a cached view, that view is returned and
            // neither InitContentView nor OnCreateContentView runs again.
            if (savedInstanceState == null || _isForceRedraw || _rootView == null)
            {
                if (_uiHandler == null)
                {
                    _uiHandler = new CustomUiHandler(Looper.MainLooper);
                    _uiHandler.SetBaseFragment(this);

                    ConsoleLogger.LifeCycle(this, "Handler created");
                }

                // The force flag is used up on one rebuild.
                _isForceRedraw = false;


                _rootView = inflater.Inflate(LayoutId, container, false);
                // Touches are discarded while another window covers this view.
                _rootView.FilterTouchesWhenObscured = true;
                InitContentView(_rootView, inflater, container, savedInstanceState);
                // Runs after InitContentView, so subclass hooks see the views that were found
                // there.
                OnCreateContentView();
            }

            return _rootView;
        }
        
        protected virtual void OnCreateContentView()
        {
            ConsoleLogger.LifeCycle(this, "OnCreateContentView");
        }

        public void PostUi(Action operation)
        {
            // Dropped silently when there is no handler, that is before the first OnCreateView or
            // after OnDestroyView.
            _uiHandler?.Post(operation);
        }

        protected abstract void InitContentView(View rootView, LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState);
    }
}
