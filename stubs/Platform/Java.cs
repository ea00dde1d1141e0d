// Stand-in for the Java runtime types of Mono.Android that the app uses (Java.Lang, Java.IO, Java.Util).
using System;
using System.Globalization;

namespace Java.Lang
{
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

    public interface ICharSequence
    {
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string _value;

        public String(string s)
        {
            _value = s;
        }

        public override string ToString() => _value;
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

        public File(string parent, string child) : this(System.IO.Path.Combine(parent, child))
        {
        }

        public string Path { get; }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        readonly string _name;

        Locale(string name)
        {
            _name = name;
        }

        /// <summary>The host's current culture.</summary>
        public static Locale Default => new Locale(CultureInfo.CurrentCulture.Name);

        /// <summary>
        /// Gives the .NET culture name, such as en-US, where Java's Locale.toString gives the
        /// underscore form en_US.
        /// </summary>
        public override string ToString() => _name;
    }
}
