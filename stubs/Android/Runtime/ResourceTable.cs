// Stand-in for Android's resource table (aapt's R and the APK's res/ folder): the app's Resource class,
// found by reflection, names each id; the files are the app's Resources/ folder copied beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Runtime
{
	public static class ResourceTable
	{
		static Type app;
		static readonly Dictionary<string, Dictionary<string, int>> ids = new Dictionary<string, Dictionary<string, int>>();
		static readonly Dictionary<string, Dictionary<string, string>> strings = new Dictionary<string, Dictionary<string, string>>();

		public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string AssetFolder => Path.Combine(AppContext.BaseDirectory, "Assets");

		/// <summary>The app's Resource class (the generated R of the app's assembly).</summary>
		public static Type App
		{
			get
			{
				return app ??= AppDomain.CurrentDomain.GetAssemblies()
					.Where(a => a != typeof(ResourceTable).Assembly && !a.IsDynamic)
					.SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
					.FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null && t.GetNestedType("Id") != null);
			}
			set { app = value; ids.Clear(); }
		}

		static Dictionary<string, int> Table(string kind)
		{
			lock (ids)
			{
				if (!ids.TryGetValue(kind, out var table))
				{
					table = new Dictionary<string, int>();
					var nested = App?.GetNestedType(char.ToUpper(kind[0]) + kind.Substring(1));
					if (nested != null)
					{
						foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
						{
							table[f.Name] = (int)f.GetValue(null);
						}
					}
					if (kind == "id" || kind == "style")
					{
						foreach (var f in (kind == "id" ? typeof(Android.Resource.Id) : typeof(Android.Resource.Style)).GetFields())
						{
							table.TryAdd(f.Name, (int)f.GetValue(null));
						}
					}
					ids[kind] = table;
				}
				return table;
			}
		}

		/// <summary>The id of a resource by kind ("id", "layout", "drawable", "string", "raw", "mipmap") and name; 0 when there is none.</summary>
		public static int Id(string kind, string name) => Table(kind).TryGetValue(name, out var id) ? id : 0;

		/// <summary>The name of a resource id of that kind, or null.</summary>
		public static string Name(string kind, int id) => Table(kind).FirstOrDefault(p => p.Value == id).Key;

		/// <summary>The name of an id of any kind, for what the host prints.</summary>
		public static string AnyName(int id)
		{
			foreach (var kind in new[] { "id", "drawable", "mipmap", "raw", "layout", "string" })
			{
				var name = Name(kind, id);
				if (name != null) return name;
			}
			return null;
		}

		/// <summary>The file of a drawable, mipmap, raw or layout resource, or null.</summary>
		public static string File(int id)
		{
			foreach (var kind in new[] { "drawable", "mipmap", "raw", "layout" })
			{
				var name = Name(kind, id);
				var dir = Path.Combine(Folder, kind);
				if (name != null && Directory.Exists(dir))
				{
					var file = Directory.GetFiles(dir, name + ".*").FirstOrDefault();
					if (file != null) return file;
				}
			}
			return null;
		}

		/// <summary>A string resource in a language (values-xx), else the default (values).</summary>
		public static string String(int id, string language)
		{
			var name = Name("string", id) ?? throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
			foreach (var folder in string.IsNullOrEmpty(language) ? new[] { "values" } : new[] { "values-" + language, "values" })
			{
				if (Strings(folder).TryGetValue(name, out var text)) return text;
			}
			throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
		}

		static Dictionary<string, string> Strings(string folder)
		{
			lock (strings)
			{
				if (!strings.TryGetValue(folder, out var table))
				{
					table = new Dictionary<string, string>();
					var file = Path.Combine(Folder, folder, "strings.xml");
					if (System.IO.File.Exists(file))
					{
						foreach (var e in XDocument.Load(file).Root.Elements("string"))
						{
							table[(string)e.Attribute("name")] = Unescape(e.Value);
						}
					}
					strings[folder] = table;
				}
				return table;
			}
		}

		static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
	}

	/// <summary>Xamarin's hook that lets library projects' Resource classes take the app's values.</summary>
	public static class ResourceIdManager
	{
		static bool done;
		public static void UpdateIdValues()
		{
			if (done) return;
			done = true;
			ResourceTable.App?.GetMethod("UpdateIdValues")?.Invoke(null, null);
		}
	}
}
