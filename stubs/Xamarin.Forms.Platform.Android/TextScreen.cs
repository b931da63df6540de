// Stand-in for the Android screen: prints the shown Forms screen as text and runs the screen commands listed in the README on the UI loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	public static class TextScreen
	{
		/// <summary>The open DisplayAlert / DisplayActionSheet requests (AlertArguments, ActionSheetArguments), oldest first.</summary>
		static readonly List<object> alerts = new List<object>();
		static readonly object subscriber = new object();
		static global::Android.OS.Looper looper;
		static string lastPrinted;

		internal static void Attach(global::Android.OS.Looper uiLooper)
		{
			if (looper == null)
			{
				MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (p, a) => OnUi(() => alerts.Add(a)));
				MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (p, a) => OnUi(() => alerts.Add(a)));
			}
			looper = uiLooper;
			alerts.Clear();
			lastPrinted = null;
			looper.Idle += PrintIfChanged;
		}

		static void OnUi(Action action)
		{
			if (looper.IsCurrentThread) action();
			else looper.Post(action);
		}

		/// <summary>The screen as text (UI thread).</summary>
		public static string Render()
		{
			try
			{
				return string.Join(Environment.NewLine, Take().Lines) + Environment.NewLine;
			}
			catch (Exception ex)
			{
				return "[screen error] " + ex.GetType().Name + ": " + ex.Message + Environment.NewLine;
			}
		}

		public static void Print() => Write(Render());

		/// <summary>Prints the screen when it differs from the last print.</summary>
		public static void PrintIfChanged()
		{
			var text = Render();
			if (text != lastPrinted) Write(text);
		}

		static void Write(string text)
		{
			lastPrinted = text;
			Console.Out.Write(text);
			Console.Out.WriteLine();
			Console.Out.Flush();
		}

		static void Say(string line)
		{
			Console.Out.WriteLine(line);
			Console.Out.Flush();
		}

		/// <summary>Runs one command line (UI thread): show, tap, row, refresh, type, pick, toggle, back, menu.</summary>
		public static void Execute(string line)
		{
			line = line.Trim();
			if (line.Length == 0) return;
			var space = line.IndexOf(' ');
			var command = space < 0 ? line : line.Substring(0, space);
			var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			switch (command)
			{
				case "show": Print(); break;
				case "tap": Tap(rest); break;
				case "row": Row(rest); break;
				case "refresh": Refresh(rest); break;
				case "type": TypeText(rest); break;
				case "pick": Pick(rest); break;
				case "toggle": Toggle(rest); break;
				case "back": Back(); break;
				case "menu": Menu(); break;
				default: Say("unknown command: " + command); break;
			}
		}

		static (string Name, string Arg) Split(string rest)
		{
			var space = rest.IndexOf(' ');
			return space < 0 ? (rest, "") : (rest.Substring(0, space), rest.Substring(space + 1));
		}

		static Snapshot Take()
		{
			var snapshot = new Snapshot();
			snapshot.Build();
			return snapshot;
		}

		static T FindNamed<T>(string name) where T : class
		{
			var found = Take().Targets.FirstOrDefault(t => t.Name == name && t.Element is T);
			if (found == null) Say("no such element: " + name);
			return found?.Element as T;
		}

		static void Tap(string text)
		{
			if (text.Length == 0) { Say("tap what?"); return; }
			if (alerts.Count > 0)
			{
				var top = alerts[alerts.Count - 1];
				if (top is AlertArguments alert && (text == alert.Accept || text == alert.Cancel))
				{
					alerts.Remove(alert);
					alert.SetResult(text == alert.Accept);
					return;
				}
				if (top is ActionSheetArguments sheet && SheetButtons(sheet).Contains(text))
				{
					alerts.Remove(sheet);
					sheet.SetResult(text);
					return;
				}
				Say("no such button: " + text);
				return;
			}
			var dialogs = global::Android.App.Dialog.Showing;
			if (dialogs.Count > 0)
			{
				if (!dialogs[dialogs.Count - 1].Click(text)) Say("no such button: " + text);
				return;
			}
			var targets = Take().Targets;
			var target = targets.FirstOrDefault(t => t.Name == text)
				?? targets.FirstOrDefault(t => t.Text == text)
				?? targets.FirstOrDefault(t => string.Equals(t.Text, text, StringComparison.OrdinalIgnoreCase));
			if (target == null) { Say("no such element: " + text); return; }
			if (target.Tap != null) target.Tap();
			else if (!TapElement(target.Element)) Say("not tappable: " + text);
		}

		/// <summary>A touch on the element: the nearest button, tap gesture or list row at or above it reacts.</summary>
		public static bool TapElement(Element element)
		{
			for (var current = element; current != null; current = current.Parent)
			{
				switch (current)
				{
					case Button button:
						button.SendClicked();
						return true;
					case ImageButton imageButton:
						imageButton.SendClicked();
						return true;
					case Cell cell when cell.Parent is ListView list:
						var index = list.TemplatedItems.IndexOf(cell);
						if (index < 0) return false;
						list.NotifyRowTapped(index, cell);
						return true;
					case View view:
						// Every TapGestureRecognizer on the view fires, whatever its
						// NumberOfTapsRequired, whereas on a device a single touch only satisfies
						// recognizers that need one tap.
						var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
						if (taps.Count == 0) break;
						foreach (var tap in taps) tap.SendTapped(view);
						return true;
				}
			}
			return false;
		}

		static void Row(string rest)
		{
			var (name, arg) = Split(rest);
			var list = FindNamed<ListView>(name);
			if (list == null) return;
			var items = list.TemplatedItems;
			if (!int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out var index) || index < 0 || index >= items.Count)
			{
				Say("no such row: " + name + " " + arg);
				return;
			}
			list.NotifyRowTapped(index, items[index]);
		}

		static void Refresh(string name)
		{
			var list = FindNamed<ListView>(name);
			if (list == null) return;
			if (!list.IsPullToRefreshEnabled || !list.RefreshAllowed) { Say("cannot refresh: " + name); return; }
			((IVisualElementController)list).SetValueFromRenderer(ListView.IsRefreshingProperty, true);
			((IListViewController)list).SendRefreshing();
		}

		static void TypeText(string rest)
		{
			var (name, text) = Split(rest);
			var input = FindNamed<InputView>(name);
			if (input == null) return;
			var controller = (IVisualElementController)input;
			// The whole text arrives in one assignment and Completed or the search action always
			// follows, whereas a device keyboard changes Text per keystroke and completes only
			// when its action key is pressed.
			controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
			input.Text = text;
			if (input is Entry entry) entry.SendCompleted();
			else if (input is SearchBar searchBar) ((ISearchBarController)searchBar).OnSearchButtonPressed();
			controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
		}

		static void Pick(string rest)
		{
			var (name, arg) = Split(rest);
			var picker = FindNamed<Picker>(name);
			if (picker == null) return;
			var count = picker.ItemsSource != null ? picker.ItemsSource.Count : picker.Items.Count;
			if (!int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out var index) || index < 0 || index >= count)
			{
				Say("no such item: " + name + " " + arg);
				return;
			}
			// The selection is set directly with no picker dialog shown, unlike a tap on an
			// Android picker, which opens one.
			picker.SelectedIndex = index;
		}

		/// <summary>toggle name [n]: the n-th element of that name (0 = first; list rows repeat their names).</summary>
		static void Toggle(string rest)
		{
			var (name, arg) = Split(rest);
			int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out var nth);
			var element = Take().Targets.Where(t => t.Name == name).Select(t => t.Element).ElementAtOrDefault(nth);
			if (element == null) Say("no such element: " + rest);
			switch (element)
			{
				case null: return;
				case Switch sw: sw.IsToggled = !sw.IsToggled; break;
				case CheckBox box: box.IsChecked = !box.IsChecked; break;
				default:
					if (!TapElement(element)) Say("not toggleable: " + name);
					break;
			}
		}

		static void Back()
		{
			if (alerts.Count > 0)
			{
				var top = alerts[alerts.Count - 1];
				alerts.Remove(top);
				if (top is AlertArguments alert) alert.SetResult(false);
				else if (top is ActionSheetArguments sheet) sheet.SetResult(sheet.Cancel);
				return;
			}
			var dialogs = global::Android.App.Dialog.Showing;
			if (dialogs.Count > 0)
			{
				dialogs[dialogs.Count - 1].Dismiss();
				return;
			}
			if (Forms.Context is global::Android.App.Activity activity) activity.OnBackPressed();
		}

		static void Menu()
		{
			var page = ScreenPlatform.Current?.TopPage;
			while (page != null && !(page is MasterDetailPage))
				page = (page as NavigationPage)?.CurrentPage ?? (page as TabbedPage)?.CurrentPage;
			if (page is MasterDetailPage mdp) mdp.IsPresented = !mdp.IsPresented;
			else Say("no menu on this screen");
		}

		static IEnumerable<string> SheetButtons(ActionSheetArguments sheet)
		{
			if (sheet.Destruction != null) yield return sheet.Destruction;
			if (sheet.Buttons != null) foreach (var b in sheet.Buttons) yield return b;
			if (sheet.Cancel != null) yield return sheet.Cancel;
		}

		internal sealed class Target
		{
			public string Name;
			public string Text;
			public Element Element;
			public Action Tap;
		}

		/// <summary>One walk of the visible screen: its lines and what commands can reach.</summary>
		sealed class Snapshot
		{
			public readonly List<string> Lines = new List<string>();
			public readonly List<Target> Targets = new List<Target>();
			readonly Dictionary<object, string> names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
			readonly HashSet<object> scopes = new HashSet<object>(ReferenceEqualityComparer.Instance);
			static readonly FieldInfo namesField = typeof(NameScope).GetField("_names", BindingFlags.Instance | BindingFlags.NonPublic);

			public void Build()
			{
				if (alerts.Count > 0)
				{
					DescribeAlert(alerts[alerts.Count - 1]);
					return;
				}
				var dialogs = global::Android.App.Dialog.Showing;
				if (dialogs.Count > 0)
				{
					Lines.AddRange(dialogs[dialogs.Count - 1].Describe());
					return;
				}
				var platform = ScreenPlatform.Current;
				var top = platform?.TopPage;
				if (top == null)
				{
					Lines.Add("(no screen)");
					return;
				}
				ScreenPlatform.EnablePages(platform.Root);
				foreach (var modal in platform.ModalStack) ScreenPlatform.EnablePages(modal);
				DescribePage(top);
			}

			void DescribeAlert(object request)
			{
				if (request is AlertArguments alert)
				{
					Lines.Add("[alert] " + alert.Title);
					if (!string.IsNullOrEmpty(alert.Message)) Lines.Add("  " + alert.Message);
					Lines.Add("  buttons: " + string.Join(" | ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)));
				}
				else if (request is ActionSheetArguments sheet)
				{
					Lines.Add("[action sheet] " + sheet.Title);
					Lines.Add("  buttons: " + string.Join(" | ", SheetButtons(sheet)));
				}
			}

			void DescribePage(Page page)
			{
				var chain = new List<Page>();
				string tabs = null;
				while (page != null)
				{
					chain.Add(page);
					Register(page);
					if (page is MasterDetailPage mdp) page = mdp.IsPresented ? mdp.Master : mdp.Detail;
					else if (page is NavigationPage np) page = np.CurrentPage;
					else if (page is TabbedPage tp)
					{
						var parts = new List<string>();
						foreach (var child in tp.Children)
						{
							var tab = child;
							parts.Add("[" + tab.Title + "]" + (tab == tp.CurrentPage ? "*" : ""));
							Targets.Add(new Target { Text = tab.Title, Element = tab, Tap = () => SelectTab(tp, tab) });
						}
						tabs = "tabs: " + string.Join(" ", parts);
						page = tp.CurrentPage;
					}
					else break;
				}
				var titled = chain.LastOrDefault(p => !string.IsNullOrEmpty(p.Title));
				Lines.Add("== " + (titled?.Title ?? chain[chain.Count - 1].GetType().Name) + " ==");
				if (tabs != null) Lines.Add(tabs);
				var toolbar = new List<string>();
				foreach (var p in chain)
				{
					foreach (var item in p.ToolbarItems)
					{
						if (!item.IsEnabled) continue;
						var text = !string.IsNullOrEmpty(item.Text) ? item.Text : ImageName(item.IconImageSource);
						toolbar.Add("[" + text + "]");
						var tool = item;
						Targets.Add(new Target { Name = NameOf(item), Text = text, Element = item, Tap = () => ((IMenuItemController)tool).Activate() });
					}
				}
				if (toolbar.Count > 0) Lines.Add("toolbar: " + string.Join(" ", toolbar));
				Children(chain[chain.Count - 1], Lines);
			}

			static void SelectTab(TabbedPage tabbed, Page tab)
			{
				if (tabbed.CurrentPage == tab) return;
				tabbed.CurrentPage?.SendDisappearing();
				tabbed.CurrentPage = tab;
				tab.SendAppearing();
			}

			/// <summary>Learns the x:Names under the element: its NameScope, else the fields XAML generated for them.</summary>
			void Register(Element element)
			{
				if (NameScope.GetNameScope(element) is NameScope scope && scopes.Add(scope) && namesField?.GetValue(scope) is Dictionary<string, object> map)
					foreach (var pair in map)
						if (!names.ContainsKey(pair.Value)) names[pair.Value] = pair.Key;
				for (var type = element.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
					foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (typeof(Element).IsAssignableFrom(field.FieldType) && !field.Name.Contains('<')
							&& field.GetValue(element) is Element named && !names.ContainsKey(named))
							names[named] = field.Name;
			}

			readonly Dictionary<string, int> counters = new Dictionary<string, int>();

			/// <summary>An element without x:Name is called by its kind and number on the screen (picker1, list2...).</summary>
			string AutoName(string kind)
			{
				counters.TryGetValue(kind, out var count);
				counters[kind] = ++count;
				return kind + count;
			}

			string NameOf(object element) => element != null && names.TryGetValue(element, out var name) ? name : null;

			void Children(Element element, List<string> sink)
			{
				foreach (var child in ((IElementController)element).LogicalChildren.ToList())
					Walk(child, sink);
			}

			void Walk(Element element, List<string> sink)
			{
				if (element is VisualElement visual && !visual.IsVisible) return;
				if (element is Page) return;
				Register(element);
				var name = NameOf(element);
				var target = new Target { Name = name, Element = element };
				var recurse = true;
				switch (element)
				{
					case ListView list:
						target.Name = name = name ?? AutoName("list");
						DescribeList(list, name, sink);
						recurse = false;
						break;
					case Button button:
						target.Text = !string.IsNullOrEmpty(button.Text) ? button.Text : ImageName(ImageOf(button));
						sink.Add("[" + target.Text + "]");
						recurse = false;
						break;
					case ImageButton imageButton:
						target.Text = ImageName(imageButton.Source);
						sink.Add("[" + target.Text + "]");
						recurse = false;
						break;
					case Label label:
						target.Text = label.FormattedText != null ? label.FormattedText.ToString() : label.Text;
						if (!string.IsNullOrEmpty(target.Text)) sink.Add(target.Text);
						recurse = false;
						break;
					case InputView input:
						target.Text = (input as Entry)?.Placeholder ?? (input as SearchBar)?.Placeholder ?? (input as Editor)?.Placeholder;
						target.Name = name = name ?? AutoName(input is SearchBar ? "searchbar" : input is Editor ? "editor" : "entry");
						sink.Add(name + ": " + input.Text);
						break;
					case Switch sw:
						target.Name = name = name ?? AutoName("switch");
						sink.Add(name + ": " + (sw.IsToggled ? "on" : "off"));
						break;
					case CheckBox box:
						target.Name = name = name ?? AutoName("checkbox");
						sink.Add(name + ": " + (box.IsChecked ? "on" : "off"));
						break;
					case Picker picker:
						var index = picker.SelectedIndex;
						var selected = index >= 0 && index < picker.Items.Count ? picker.Items[index] : picker.SelectedItem?.ToString();
						target.Name = name = name ?? AutoName("picker");
						sink.Add(name + ": " + (selected ?? "(none)"));
						break;
					case ActivityIndicator spinner:
						if (spinner.IsRunning) sink.Add("(spinner)");
						break;
					case Image image:
						if (HasTap(image)) sink.Add("[img " + (name != null ? name + ": " : "") + ImageName(image.Source) + "]");
						target.Text = ImageName(image.Source);
						break;
					default:
						// Custom-drawn views: a bar's Progress (0..1, shown once started) and a shape's fill Color.
						if (element.GetType().GetProperty("Progress")?.GetValue(element) is double progress && progress > 0)
							sink.Add("progress " + (progress * 100).ToString("0", CultureInfo.InvariantCulture) + " %");
						else if (element.GetType().Name == "ShapeView" && element.GetType().GetProperty("Color")?.GetValue(element) is Color color)
							sink.Add("marker " + color.ToHex());
						DescribePlot(element, name, sink);
						break;
				}
				Targets.Add(target);
				if (recurse) Children(element, sink);
			}

			static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ListView, List<Cell>> rowCells = new System.Runtime.CompilerServices.ConditionalWeakTable<ListView, List<Cell>>();

			/// <summary>A recycling list keeps one cell per row and rebinds it to the row's item, as the Android renderer does (TemplatedItems makes a new cell on each read).</summary>
			static Cell RowCell(ListView list, TemplatedItemsList<ItemsView<Cell>, Cell> items, int index)
			{
				if ((list.CachingStrategy & ListViewCachingStrategy.RecycleElement) == 0 || list.IsGroupingEnabled || list.ItemsSource == null) return items[index];
				var cells = rowCells.GetOrCreateValue(list);
				var item = list.ItemsSource.Cast<object>().ElementAtOrDefault(index);
				if (index >= cells.Count)
				{
					cells.Add(items[index]);
					return cells[index];
				}
				if (!ReferenceEquals(cells[index].BindingContext, item)) cells[index].BindingContext = item;
				return cells[index];
			}

			void DescribeList(ListView list, string name, List<string> sink)
			{
				var items = list.TemplatedItems;
				sink.Add("list " + name + " (" + items.Count + " rows" + (list.IsRefreshing ? ", refreshing" : "") + "):");
				// All rows are described, while an Android list view only builds views for the
				// rows that fit on screen.
				for (var i = 0; i < items.Count; i++)
				{
					var cell = RowCell(list, items, i);
					var parts = new List<string>();
					switch (cell)
					{
						case ViewCell viewCell when viewCell.View != null:
							Walk(viewCell.View, parts);
							parts.Add(Colours(viewCell.View));
							break;
						case TextCell textCell:
							parts.Add(textCell.Text);
							if (!string.IsNullOrEmpty(textCell.Detail)) parts.Add(textCell.Detail);
							Targets.Add(new Target { Text = textCell.Text, Element = textCell });
							break;
					}
					sink.Add("  " + i + ": " + string.Join(" | ", parts.Where(p => !string.IsNullOrEmpty(p))));
				}
			}

			/// <summary>A row's label colours other than the theme's text colour, e.g. "(#FFFF4D32)" for a marked row; else null.</summary>
			static string Colours(Element row)
			{
				object theme = null;
				Application.Current?.Resources.TryGetValue("TextColor", out theme);
				var colours = Below(row).OfType<Label>().Where(l => l.IsVisible && l.TextColor != Color.Default && !l.TextColor.Equals(theme))
					.Select(l => l.TextColor.ToHex()).Distinct().ToList();
				return colours.Count > 0 ? "(" + string.Join(" ", colours) + ")" : null;
			}

			static IEnumerable<Element> Below(Element element) =>
				((IElementController)element).LogicalChildren.SelectMany(c => new[] { c }.Concat(Below(c)));

			static void DescribePlot(Element element, string name, List<string> sink)
			{
				var property = element.GetType().GetProperty("Model", BindingFlags.Instance | BindingFlags.Public);
				if (property == null || property.PropertyType != typeof(OxyPlot.PlotModel)) return;
				var model = (OxyPlot.PlotModel)property.GetValue(element);
				sink.Add("plot" + (name != null ? " " + name : "") + ": " + (model == null ? "(no model)" : model.Title));
				if (model == null) return;
				foreach (var series in model.Series)
					sink.Add("  series \"" + series.Title + "\": " + PointCount(series) + " points");
				foreach (var annotation in model.Annotations)
				{
					var text = (annotation as OxyPlot.Annotations.TextualAnnotation)?.Text;
					var values = new List<string>();
					foreach (var axis in new[] { "Y", "X", "MinimumY", "MaximumY", "MinimumX", "MaximumX" })
					{
						var value = annotation.GetType().GetProperty(axis)?.GetValue(annotation);
						if (value is double d && !double.IsNaN(d) && !double.IsInfinity(d) && Math.Abs(d) < double.MaxValue)
							values.Add(axis + "=" + d.ToString("0.##", CultureInfo.InvariantCulture));
					}
					sink.Add("  annotation " + annotation.GetType().Name + " \"" + text + "\" " + string.Join(" ", values));
				}
				foreach (var axis in model.Axes.Where(q => double.IsFinite(q.ActualMinimum) && double.IsFinite(q.ActualMaximum)))
					sink.Add("  axis " + axis.Position + ": " + AxisText(axis, axis.ActualMinimum) + " .. " + AxisText(axis, axis.ActualMaximum));
			}

			static string AxisText(OxyPlot.Axes.Axis axis, double value) => axis is OxyPlot.Axes.DateTimeAxis
				? OxyPlot.Axes.DateTimeAxis.ToDateTime(value).ToString("HH:mm", CultureInfo.InvariantCulture) : value.ToString("0.##", CultureInfo.InvariantCulture);

			static int PointCount(OxyPlot.Series.Series series)
			{
				if (series is OxyPlot.Series.ItemsSeries items && items.ItemsSource != null)
					return items.ItemsSource.Cast<object>().Count();
				foreach (var property in new[] { "Points", "Items" })
					if (series.GetType().GetProperty(property)?.GetValue(series) is ICollection collection) return collection.Count;
				return 0;
			}

			static bool HasTap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

			static ImageSource ImageOf(Button button) =>
				button.ImageSource ?? button.GetType().GetProperty("Source", BindingFlags.Instance | BindingFlags.Public)?.GetValue(button) as ImageSource;

			static string ImageName(ImageSource source)
			{
				switch (source)
				{
					case null: return "";
					case FileImageSource file: return file.File;
					case UriImageSource uri: return uri.Uri?.ToString();
					default: return source.GetType().Name;
				}
			}
		}
	}
}
