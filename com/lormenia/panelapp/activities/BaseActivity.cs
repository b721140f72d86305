/*
 * Base activity that swaps fragments into a container and holds a web value callback with its
 * captured media URI for later retrieval. Every AddFragment overload ends in the four-argument
 * one. Overloads without a container use GetBodyResourceId, and those without a root flag pass
 * false. Views that use it as touch listener hide the keyboard on touch.
 */
using Android.App;
using Android.Views;
using Android.Webkit;
using com.lormenia.panelapp.fragments;
using com.lormenia.panelapp.utils;

namespace com.lormenia.panelapp.activities
{
    public abstract class BaseActivity : Activity, IFragmentHandler, View.IOnTouchListener
    {
        private IValueCallback _valueCallback;
        private Android.Net.Uri _capturedMediaFileUri;

        /// <summary>
        /// Container id for fragments added without an explicit one.
        /// </summary>
        public abstract int GetBodyResourceId();

        public void AddFragment(BaseFragment fragment, bool animate, bool root)
        {
            AddFragment(fragment, animate, GetBodyResourceId(), root);
        }

        public void AddFragment(BaseFragment fragment, bool animate)
        {
            AddFragment(fragment, animate, false);
        }

        public void AddFragment(BaseFragment fragment, bool animate, int id)
        {
            AddFragment(fragment, animate, id, false);
        }

        /// <summary>
        /// A settings fragment goes into the body container without animation and onto the back
        /// stack.
        /// </summary>
        public void AddFragment(SettingsFragment fragment)
        {
            AddFragment(fragment, false, false);
        }

        /// <summary>
        /// Shows the fragment in the container; unless it is a root fragment, the one it replaces
        /// comes back with the back stack.
        /// </summary>
        public void AddFragment(BaseFragment fragment, bool animate, int containerId, bool root)
        {
            var transaction = FragmentManager.BeginTransaction();
            // Replace removes whatever the container holds; the tag lets PopBackStackTillTag find
            // this entry later.
            transaction.Replace(containerId, fragment, fragment.CustomTag);
            if (!root)
            {
                transaction.AddToBackStack(fragment.CustomTag);
            }
            // Commit is asynchronous: the change runs on a later main-thread pass, not before this
            // returns.
            transaction.Commit();
        }

        public void RemoveFragment(BaseFragment fragment)
        {
            FragmentManager.BeginTransaction().Remove(fragment).Commit();
        }

        public void PopBackStack()
        {
            FragmentManager.PopBackStack();
        }

        public void PopBackStackTillTag(string tag)
        {
            // Flag 0 pops the entries above the named one and keeps the named one itself; an
            // unknown tag pops nothing.
            FragmentManager.PopBackStack(tag, 0);
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            AndroidUtils.HideKeyboard(v);
            // Returning false leaves the touch unconsumed, so the view still handles it.
            return false;
        }

        public IValueCallback GetValueCallBack()
        {
            return _valueCallback;
        }

        public void SetValueCallBack(IValueCallback valueCallback, Android.Net.Uri capturedMediaFileUri)
        {
            _valueCallback = valueCallback;
            // Each call replaces both values together.
            _capturedMediaFileUri = capturedMediaFileUri;
        }

        public Android.Net.Uri GetCapturedMediaFileUri()
        {
            return _capturedMediaFileUri;
        }
    }
}
