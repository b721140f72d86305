// Stand-in for the Android platform: Android.Views (View, ViewGroup, LayoutInflater building views from the app's
// layout XML by element name), Android.Views.InputMethods, Android.Text, Android.Graphics(.Drawables) and
// the framework resource ids of Android.Resource (Android's own values).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using StandIn;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum OverScrollMode { OverScrollNever = 2 }
    public enum ScrollbarStyles { InsideOverlay = 0 }
    public enum WindowFeatures { NoTitle = 1 }

    public sealed class MotionEvent : Java.Lang.Object { }

    public class View : Java.Lang.Object
    {
        private sealed class WindowBinder : Java.Lang.Object, IBinder { }
        private static readonly IBinder Token = new WindowBinder();
        internal string BackgroundName;

        public View(Context context, IAttributeSet attrs) { Context = context; Apply(attrs); }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public View Parent { get; internal set; }
        public bool FilterTouchesWhenObscured { get; set; }
        public Drawable Background { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public OverScrollMode OverScrollMode { get; set; }
        public bool ScrollbarFadingEnabled { get; set; }
        public ScrollbarStyles ScrollBarStyle { get; set; }
        /// <summary>
        /// Always 0 here, because nothing is laid out; on Android this is the view's measured width
        /// after layout.
        /// </summary>
        public int Width => 0;
        public int ScrollX { get; private set; }
        public int ScrollY { get; private set; }
        /// <summary>
        /// The same fixed token comes back for every view, attached or not; on Android a view that
        /// is not attached to a window gives null.
        /// </summary>
        public IBinder WindowToken => Token;
        public event EventHandler Click;

        /// <summary>
        /// The listener is dropped and never called, unlike Android, which registers it for touch
        /// events.
        /// </summary>
        public void SetOnTouchListener(IOnTouchListener listener) { }
        public void SetBackgroundResource(int resid) => BackgroundName = Phone.ResName("Drawable", resid);
        public bool PerformClick() { if (Click == null) return false; Click(this, EventArgs.Empty); return true; }
        public View FindViewById(int id) => Find(id);
        public T FindViewById<T>(int id) where T : View => Find(id) as T;
        public void ScrollBy(int x, int y) => ScrollTo(ScrollX + x, ScrollY + y);

        public void ScrollTo(int x, int y)
        {
            int oldX = ScrollX, oldY = ScrollY;
            // Negative positions are clamped to 0 here, unlike Android's View.scrollTo, which
            // stores any value.
            ScrollX = Math.Max(0, x); ScrollY = Math.Max(0, y);
            if (oldX != ScrollX || oldY != ScrollY) OnScrollChanged(ScrollX, ScrollY, oldX, oldY);
        }

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) { }

        internal virtual View Find(int id) => Id == id ? this : null;

        internal virtual void Apply(IAttributeSet a)
        {
            var id = a.GetAttributeValue(Phone.AndroidNs, "id");
            if (id != null) Id = Phone.ResId("Id", id.Substring(id.IndexOf('/') + 1));
            // Only "gone" is read; "invisible" leaves the view Visible here, whereas Android would
            // make it Invisible.
            if (a.GetAttributeValue(Phone.AndroidNs, "visibility") == "gone") Visibility = ViewStates.Gone;
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// A child that already has a parent is moved out of its old group first, unlike Android,
        /// which throws IllegalStateException for such a child.
        /// </summary>
        public void AddView(View child)
        {
            (child.Parent as ViewGroup)?.RemoveView(child);
            Children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View child) { if (Children.Remove(child)) child.Parent = null; }
        public void RemoveAllViews() { foreach (var c in Children.ToList()) RemoveView(c); }

        internal override View Find(int id) => base.Find(id) ?? Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, WrapContent = -2;
            /// <summary>
            /// Width and height are discarded here, while Android keeps them in the Width and
            /// Height fields.
            /// </summary>
            public LayoutParams(int width, int height) { }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int BottomMargin { get; set; }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context _context;
        internal LayoutInflater(Context context) { _context = context; }

        // The app inflates with attachToRoot false only: the view is returned unattached.
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Build(Phone.LayoutXml(resource).Root);

        private View Build(XElement e)
        {
            var view = (View)Activator.CreateInstance(Phone.ViewType(e.Name.LocalName), _context, new XmlAttributes(e));
            if (view is ViewGroup group) foreach (var child in e.Elements()) group.AddView(Build(child));
            return view;
        }

        private sealed class XmlAttributes : Java.Lang.Object, IAttributeSet
        {
            private readonly XAttribute[] _attrs;
            public XmlAttributes(XElement e) { _attrs = e.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray(); }
            public string GetAttributeValue(string namespaceUri, string name) =>
                _attrs.FirstOrDefault(a => a.Name.LocalName == name && a.Name.NamespaceName == namespaceUri)?.Value;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0 }

    // The on-screen keyboard: the host types into fields directly, so there is none to hide.
    public sealed class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager() { }
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}

namespace Android.Text
{
    public static class TextUtils
    {
        public sealed class TruncateAt : Java.Lang.Object
        {
            private TruncateAt() { }
            public static readonly TruncateAt End = new TruncateAt();
        }
    }

    public class AfterTextChangedEventArgs : EventArgs { }
}

namespace Android.Graphics
{
    // Nothing draws on the stand-in's screen: a color is parsed (and rejected as Android does) but not kept.
    public struct Color
    {
        public Color(int argb) { }

        // #RRGGBB or #AARRGGBB, as Android parses it.
        public static Color ParseColor(string colorString)
        {
            // Only hex forms are accepted; Android also parses color names such as "red", and bad
            // hex digits throw FormatException here rather than Android's
            // IllegalArgumentException.
            if (colorString == null || colorString.Length < 7 || colorString[0] != '#') throw new ArgumentException("Unknown color");
            var v = Convert.ToUInt32(colorString.Substring(1), 16);
            if (colorString.Length == 7) v |= 0xFF000000;
            else if (colorString.Length != 9) throw new ArgumentException("Unknown color");
            return new Color(unchecked((int)v));
        }
    }

    public static class PorterDuff
    {
        public sealed class Mode : Java.Lang.Object
        {
            private Mode() { }
            public static readonly Mode SrcAtop = new Mode();
        }
    }
}

namespace Android.Graphics.Drawables
{
    // Nothing draws on the stand-in's screen: drawables keep no state.
    public abstract class Drawable : Java.Lang.Object
    {
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
    }

    public class BitmapDrawable : Drawable { }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { }
    }

    public class StateListDrawable : Drawable
    {
        public void AddState(int[] stateSet, Drawable drawable) { }
    }
}

namespace Android
{
    // Android's framework resource ids.
    public static class Resource
    {
        public static class Attribute
        {
            public const int StateFocused = 0x0101009c;
            public const int StatePressed = 0x010100a7;
        }

        public static class Drawable
        {
            public const int IcDialogInfo = 0x0108009b;
        }
    }
}
