// Stand-in of the Android host: the Java.Lang / Java.IO / Java.Util members the app calls.
using System;
using System.Linq;
using System.Reflection;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        readonly object instance;
        public Object() { }
        Object(object value) { instance = value; }
        public object Instance => instance;
        public Class Class => new Class(instance?.GetType() ?? GetType());
        internal static Object From(object value) => value as Object ?? (value == null ? null : new Object(value));
        public static implicit operator Object(string v) => v == null ? null : new Object(v);
        public static implicit operator Object(bool v) => new Object(v);
        public static implicit operator Object(int v) => new Object(v);
        public static implicit operator Object(long v) => new Object(v);
        public static implicit operator Object(float v) => new Object(v);
        public static implicit operator Object(double v) => new Object(v);
        public static explicit operator int(Object o) => Convert.ToInt32(o.instance);
        public static explicit operator string(Object o) => o?.ToString();
        public override string ToString() => instance != null ? Convert.ToString(instance, System.Globalization.CultureInfo.InvariantCulture) : base.ToString();
        public override bool Equals(object obj) => instance != null && obj is Object o ? Equals(instance, o.instance) : base.Equals(obj);
        public override int GetHashCode() => instance?.GetHashCode() ?? base.GetHashCode();
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }

    public interface ICharSequence
    {
        int Length();
        char CharAt(int index);
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;
        public String(string value) { this.value = value ?? ""; }
        public int Length() => value.Length;
        public char CharAt(int index) => value[index];
        public override string ToString() => value;
    }

    // Java reflection over the stand-in's own fields and methods (PopupMenu's mPopup/setForceShowIcon).
    public sealed class Class : Object
    {
        internal readonly Type Type;
        internal Class(Type type) { Type = type; }
        public Reflect.Field GetDeclaredField(string name) =>
            new Reflect.Field(Type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new NoSuchFieldException(name));
        public Reflect.Method GetDeclaredMethod(string name, params Class[] parameterTypes) =>
            new Reflect.Method(Type.GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null,
                (parameterTypes ?? new Class[0]).Select(c => c.Type).ToArray(), null) ?? throw new NoSuchMethodException(name));
    }

    public sealed class Boolean : Object
    {
        public static Class Type => new Class(typeof(bool));
    }

    public class SecurityException : System.Exception { public SecurityException(string m) : base(m) { } }
    public class NoSuchFieldException : System.Exception { public NoSuchFieldException(string m) : base(m) { } }
    public class NoSuchMethodException : System.Exception { public NoSuchMethodException(string m) : base(m) { } }

    public static class JavaSystem
    {
        public static void Exit(int status) => AndroidStandIn.Device.Exit(status);
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Field : Object
    {
        readonly FieldInfo field;
        internal Field(FieldInfo f) { field = f; }
        /// <summary>
        /// Setting this has no effect, because Get and Invoke reach private members either way,
        /// whereas Java throws IllegalAccessException until it is set true.
        /// </summary>
        public bool Accessible { get; set; }
        public Object Get(Object obj) => From(field.GetValue(obj));
    }

    public sealed class Method : Object
    {
        readonly MethodInfo method;
        internal Method(MethodInfo m) { method = m; }
        public Object Invoke(Object obj, params Object[] args) =>
            From(method.Invoke(obj, (args ?? new Object[0]).Select((a, i) => a?.Instance ?? a).ToArray()));
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string path;
        public File(string pathname) { path = pathname; }
        public File(File parent, string child) { path = System.IO.Path.Combine(parent.path, child); }
        public File(string parent, string child) { path = System.IO.Path.Combine(parent, child); }
        public string AbsolutePath => System.IO.Path.GetFullPath(path);
        public string Name => System.IO.Path.GetFileName(path);
        public bool Exists() => System.IO.File.Exists(path) || System.IO.Directory.Exists(path);
        public bool Mkdirs() { if (Exists()) return false; System.IO.Directory.CreateDirectory(path); return true; }
        public bool CreateNewFile() { if (Exists()) return false; System.IO.File.WriteAllBytes(path, new byte[0]); return true; }
        public override string ToString() => path;
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language) { Language = (language ?? "").ToLowerInvariant(); }
        public string Language { get; }
        /// <summary>
        /// Fixed to "pl" whatever the device's language, unlike Java, which returns the device's
        /// default locale.
        /// </summary>
        public static Locale Default { get; } = new Locale("pl");
        public override string ToString() => Language;
    }

    public sealed class UUID : Java.Lang.Object
    {
        readonly string value;
        UUID(string v) { value = v.ToLowerInvariant(); }
        /// <summary>
        /// No format check is made, unlike Java's fromString, which throws IllegalArgumentException
        /// for malformed text.
        /// </summary>
        public static UUID FromString(string name) => new UUID(name);
        public override string ToString() => value;
    }
}
