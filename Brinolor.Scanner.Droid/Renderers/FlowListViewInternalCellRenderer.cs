/*
 * Renders FlowListView's internal cells normally. When a cell's parent is an Android ListView, it
 * also sets that list's selector and cache color hint to transparent. This runs on every cell
 * request, so the same settings are reapplied for each row.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics.Drawables;
using Xamarin.Forms.Platform.Android.FastRenderers;
using Xamarin.Forms.Internals;
using Renderers;

[assembly: ExportRenderer(typeof(DLToolkit.Forms.Controls.FlowListViewInternalCell), typeof(Renderers.FlowListViewInternalCellRenderer))]

namespace Renderers
{
    public class FlowListViewInternalCellRenderer : ViewCellRenderer
    {
        protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
        {
            Android.Views.View res = base.GetCellCore(item, convertView, parent, context);
            // For any other parent type, the cell is returned without touching the container.
            var listView = parent as Android.Widget.ListView;
            if (listView != null)
            {
                //removes focus highlighting
                listView.SetSelector(Android.Resource.Color.Transparent);
                // With a transparent cache color hint, the list draws no solid color behind rows
                // while it scrolls.
                listView.CacheColorHint = Android.Graphics.Color.Transparent;
            }
            return res;
        }

    }
}
