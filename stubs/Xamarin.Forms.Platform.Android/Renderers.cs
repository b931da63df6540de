// Stand-in for the Android renderer base classes the app's renderers derive from; no native views are drawn here.
using System;

namespace Xamarin.Forms.Platform.Android
{
	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }

		public TElement NewElement { get; }
	}

	public class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup where TElement : VisualElement
	{
		public VisualElementRenderer() : base(Forms.Context) { }

		public TElement Element { get; private set; }

		public void SetElement(TElement element)
		{
			var old = Element;
			Element = element;
			OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
	}

	public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
		where TView : View where TNativeView : global::Android.Views.View
	{
		public TNativeView Control { get; private set; }

		protected void SetNativeControl(TNativeView control) => Control = control;
	}

	public class FormsEditText : global::Android.Widget.EditText
	{
		public FormsEditText(global::Android.Content.Context context) : base(context) { }
	}

	public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged(e);
			// The native control is a bare FormsEditText; no Entry property such as Text is copied
			// to it, unlike the real renderer.
			if (Control == null && e.NewElement != null) SetNativeControl(new FormsEditText(Forms.Context));
		}
	}

	public class CellRenderer : IRegisterable
	{
		public global::Android.Views.View GetCell(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, global::Android.Content.Context context) =>
			GetCellCore(item, convertView, parent, context);

		protected virtual global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, global::Android.Content.Context context) =>
			convertView ?? new global::Android.Views.View(context);
	}

	public class ViewCellRenderer : CellRenderer
	{
	}
}

namespace Xamarin.Forms.Platform.Android.FastRenderers
{
	public class LabelRenderer : global::Android.Views.View
	{
		public LabelRenderer(global::Android.Content.Context context) : base(context) { }
	}
}

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
	}
}
