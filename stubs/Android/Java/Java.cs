// Stand-in for Mono.Android's Java.* types that the app uses: the peer base class, files, locales, [Export].
using System;
using Android.Runtime;

namespace Java.Lang
{
	/// <summary>Base of every Java peer; here only a disposable .NET object.</summary>
	public class Object : IDisposable
	{
		public Object() { }
		public Object(IntPtr handle, JniHandleOwnership transfer) { }
		public IntPtr Handle => IntPtr.Zero;
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing) { }
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		readonly string path;
		public File(string path) { this.path = path; }
		public File(string parent, string child) { path = child == "" ? parent : System.IO.Path.Combine(parent, child); }
		public File(File parent, string child) : this(parent.AbsolutePath, child) { }
		public string AbsolutePath => System.IO.Path.GetFullPath(path).TrimEnd('/');
		public string Path => path;
		public bool Exists() => System.IO.File.Exists(path) || System.IO.Directory.Exists(path);
		public bool Mkdirs()
		{
			if (Exists()) return false;
			System.IO.Directory.CreateDirectory(path);
			return true;
		}
		public override string ToString() => path;
	}

	public class IOException : System.IO.IOException
	{
		public IOException(string message = null) : base(message) { }
	}
}

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		public Locale(string language) { Language = (language ?? "").ToLowerInvariant(); }
		public string Language { get; }
		public static Locale Default { get; set; } = new Locale("en");
		public override string ToString() => Language;
	}
}

namespace Java.Interop
{
	/// <summary>Exports a method to Java (the page's script calls it through AddJavascriptInterface).</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute() { }
		public ExportAttribute(string name) { Name = name; }
		public string Name { get; }
	}
}
