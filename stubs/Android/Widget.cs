// Stand-in for the Android platform: Android.Widget (text views and fields keeping their text and firing
// text-changed events, buttons, images, layouts, list views filled from their adapters).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Widget
{
    public class TextView : View
    {
        private string _text = "";
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Text
        {
            get => _text;
            set
            {
                _text = value ?? "";
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
            }
        }

        public TextUtils.TruncateAt Ellipsize { get; set; }
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public void SetSingleLine(bool singleLine) { }
        public void SetMaxWidth(int maxPixels) { }

        internal override void Apply(IAttributeSet a)
        {
            base.Apply(a);
            _text = a.GetAttributeValue(Phone.AndroidNs, "text") ?? "";
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Drawable Drawable { get; private set; }

        internal override void Apply(IAttributeSet a)
        {
            base.Apply(a);
            // Any src value yields a plain BitmapDrawable, whatever the resource is, whereas
            // Android loads the drawable that the resource names.
            if (a.GetAttributeValue(Phone.AndroidNs, "src") != null) Drawable = new BitmapDrawable();
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height, float weight) : base(width, height) { }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public interface IListAdapter
    {
        int Count { get; }
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
    }

    // A list adapter over a list of items. The app's adapters make their rows themselves (they override GetView).
    public abstract class ArrayAdapter<T> : BaseAdapter
    {
        private readonly IList<T> _items;

        public ArrayAdapter(Context context, int resource, IList<T> objects) { Context = context; _items = objects; }

        public Context Context { get; }
        public override int Count => _items.Count;
        public T GetItem(int position) => _items[position];
        public override long GetItemId(int position) => position;
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class ItemClickEventArgs : EventArgs
        {
            /// <summary>
            /// The view is dropped; Android's item-click arguments also carry the clicked row's
            /// view.
            /// </summary>
            public ItemClickEventArgs(View view, int position) { Position = position; }
            public int Position { get; }
        }
    }

    // Its rows are the adapter's views, made when the adapter is set.
    public class ListView : AdapterView
    {
        private IListAdapter _adapter;
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                Fill();
            }
        }

        internal void Fill()
        {
            RemoveAllViews();
            // Every row is built at once with a null convertView, unlike Android's ListView, which
            // builds only the rows on screen and passes recycled views back for reuse.
            for (int i = 0; _adapter != null && i < _adapter.Count; i++) AddView(_adapter.GetView(i, null, this));
        }

        internal bool ClickItem(int position)
        {
            if (!Enabled || position < 0 || position >= Children.Count || ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(Children[position], position));
            return true;
        }
    }
}
