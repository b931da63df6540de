using Android.App;
using Android.Graphics;
using Android.Views;

namespace Brinolor.Common.Droid
{
	/// <summary>
	/// Keeps the activity's content view as high as the visible window frame, so the soft keyboard
	/// shrinks the page instead of covering it (Android bug 5497).
	/// </summary>
	public static class AndroidBug5497WorkaroundForXamarinAndroid
	{
		public static void assistActivity(Activity activity, int contentViewId)
		{
			var content = (ViewGroup)activity.FindViewById(contentViewId);
			var child = content.GetChildAt(0);
			var usableHeightPrevious = 0;
			child.ViewTreeObserver.GlobalLayout += (sender, e) =>
			{
				var frame = new Rect();
				child.GetWindowVisibleDisplayFrame(frame);
				var usableHeightNow = frame.Bottom - frame.Top;
				if (usableHeightNow != usableHeightPrevious)
				{
					child.LayoutParameters.Height = usableHeightNow;
					child.RequestLayout();
					usableHeightPrevious = usableHeightNow;
				}
			};
		}
	}
}
