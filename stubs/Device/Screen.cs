// What the host shows of the phone's screen: the window on top as text (`screen`) or as a picture (`snap`),
// and the views a command names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Gms.Maps;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Device
{
	static class Screen
	{
		static Window Top => Phone.TopWindow ?? throw new InvalidOperationException("nothing on screen");

		static bool Shown(View v) => v.Visibility == ViewStates.Visible;

		/// <summary>The views of the window on top that a user can see, in drawing order.</summary>
		public static IEnumerable<View> Views() => Visible(Top.Decor);

		static IEnumerable<View> Visible(View v)
		{
			if (!Shown(v)) yield break;
			yield return v;
			if (v is ViewGroup g)
			{
				foreach (var c in g.Children)
				{
					foreach (var d in Visible(c)) yield return d;
				}
			}
		}

		public static string Describe()
		{
			var top = Top;
			top.Layout();
			var s = new StringBuilder();
			var activity = top.Activity ?? top.Dialog.Context as Activity;
			s.AppendLine((top.Dialog != null ? "dialog over " : "activity ") + activity?.GetType().FullName + (activity?.landscape == true ? " (landscape)" : ""));
			var bar = activity?.ActionBar;
			if (top.Dialog == null && bar != null && bar.TabCount > 0)
			{
				s.AppendLine("tabs: " + string.Join(" ", bar.tabs.Select(t => t == bar.SelectedTab ? "[" + Name(t) + "]" : Name(t))));
			}
			foreach (var c in top.Decor.Children) Tree(c, 1, s);
			lock (Phone.Events)
			{
				foreach (var e in Phone.Events.Where(e => e.StartsWith("toast:") || e.StartsWith("sound:") || e.StartsWith("video:"))) s.AppendLine(e);
				Phone.Events.Clear();
			}
			return s.ToString().TrimEnd();
		}

		static string Name(ActionBar.Tab t) => t.Text ?? ResourceTable.AnyName(t.Icon) ?? "tab";

		static void Tree(View v, int depth, StringBuilder s)
		{
			if (!Shown(v)) return;
			var indent = new string(' ', depth * 2);
			var line = indent + v.GetType().Name;
			var id = v.Id == 0 ? null : ResourceTable.Name("id", v.Id);
			if (id != null) line += " " + id;
			var bg = v.backgroundResource == 0 ? null : ResourceTable.AnyName(v.backgroundResource);
			var state = v.Describe();
			if (state != null) line += " " + state.Replace("\n", "\n" + indent + " ");
			if (bg != null) line += " bg " + bg;
			if (!v.Enabled) line += " disabled";
			// the app's own views: their string properties (a location's number, its colour)
			if (v.GetType().Assembly != typeof(View).Assembly)
			{
				foreach (var p in v.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(p => p.PropertyType == typeof(string)))
				{
					line += " " + p.Name + "=" + p.GetValue(v);
				}
			}
			s.AppendLine(line);
			if (v is ViewGroup g)
			{
				foreach (var c in g.Children) Tree(c, depth + 1, s);
			}
		}

		/// <summary>Draws the top activity and the dialogs over it into a PNG.</summary>
		public static void Snap(string file)
		{
			var activity = Top.Activity ?? Top.Dialog.Context as Activity;
			Window[] windows;
			lock (Phone.Windows) windows = Phone.Windows.SkipWhile(w => w != activity?.Window).ToArray();
			var landscape = activity?.landscape == true;
			var bmp = Bitmap.CreateBitmap(landscape ? 1280 : 720, landscape ? 720 : 1280, Bitmap.Config.Argb8888);
			using (var canvas = new Canvas(bmp))
			{
				canvas.DrawColor(Color.White);
				foreach (var w in windows)
				{
					if (w.Dialog != null) canvas.DrawColor(Color.Argb(96, 0, 0, 0));
					w.DrawOn(canvas);
				}
			}
			using (var f = File.Create(file)) bmp.Compress(Bitmap.CompressFormat.Png, 100, f);
		}

		/// <summary>A view by id name, `text:…`, a text or a type name, then `/N` for its N-th child and `#N` for the N-th match (from 1).</summary>
		public static View Find(string target)
		{
			var nth = 1;
			var hash = target.LastIndexOf('#');
			if (hash > 0 && int.TryParse(target.Substring(hash + 1), out nth)) target = target.Substring(0, hash);
			else nth = 1;
			var path = target.Split('/');
			var name = path[0];
			var views = Views().ToList();
			List<View> matches;
			if (name.StartsWith("text:")) matches = views.OfType<TextView>().Where(t => t.Shown == name.Substring(5)).Cast<View>().ToList();
			else
			{
				matches = views.Where(v => v.Id != 0 && ResourceTable.Name("id", v.Id) == name).ToList();
				if (matches.Count == 0) matches = views.OfType<TextView>().Where(t => string.Equals(t.Shown, name, StringComparison.OrdinalIgnoreCase)).Cast<View>().ToList();
				// a text in two languages: one of its lines will do
				if (matches.Count == 0) matches = views.OfType<TextView>().Where(t => t.Shown.Split('\n').Contains(name)).Cast<View>().ToList();
				if (matches.Count == 0) matches = views.Where(v => v.GetType().Name == name).ToList();
			}
			if (matches.Count < nth) throw new InvalidOperationException("no view " + target + (nth > 1 ? " #" + nth : ""));
			var view = matches[nth - 1];
			foreach (var step in path.Skip(1))
			{
				view = ((ViewGroup)view).Children.Where(Shown).ElementAt(int.Parse(step));
			}
			return view;
		}

		/// <summary>Where a view is on the screen.</summary>
		public static (float x, float y) Position(View v)
		{
			float x = 0, y = 0;
			for (var p = v; p != null; p = p.Parent)
			{
				x += p.X;
				y += p.Y;
			}
			var f = (v.Window ?? Top).Frame;
			return (x + f.x, y + f.y);
		}

		public static GoogleMap Map() => Views().OfType<MapView>().LastOrDefault()?.Map ?? throw new InvalidOperationException("no map on screen");
	}
}
