// Stands in for the Java runtime types Mono.Android binds (Java.Lang, Java.IO, Java.Net) and Android.Runtime.
using System;

namespace Java.Lang
{
	// The root of every bound Java type.
	public class Object : IDisposable
	{
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}

	public sealed class String : Object
	{
		readonly string _value;

		public String(string value)
		{
			_value = value;
		}

		public override string ToString() => _value;
	}

	public class RuntimeException : System.Exception
	{
		public RuntimeException(string message) : base(message)
		{
		}
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path)
		{
			Path = path;
		}

		public string Path { get; }

		// The stand-in's files belong to the app already.
		public bool SetReadable(bool readable) => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
	}
}

namespace Java.Net
{
	public class URL : Java.Lang.Object
	{
		public URL(string spec)
		{
			Spec = spec;
		}

		public string Spec { get; }
	}
}

namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		// The stand-in's resource ids are fixed when compiled, so there is nothing to update.
		public static void UpdateIdValues()
		{
		}
	}
}
