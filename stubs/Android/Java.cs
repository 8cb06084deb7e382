// Stand-in for the Java bridge of Xamarin.Android (Java.Lang, Android.Runtime),
// on the stand-in Android host: plain .NET objects, no Java VM behind them.
using System;

namespace Java.Lang
{
    public interface ICharSequence { int Length(); string ToString(); }

    public class Object : IDisposable
    {
        internal readonly object Boxed;
        /// <summary>
        /// No Java peer is created here, so Handle stays IntPtr.Zero unless a handle is passed in.
        /// In Xamarin.Android, constructing an Object makes a Java instance with a live handle.
        /// </summary>
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { Handle = handle; }
        internal Object(object boxed) { Boxed = boxed; }
        public IntPtr Handle { get; }
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        /// <summary>
        /// Disposing releases nothing here, where Xamarin.Android frees the object's JNI reference.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
        public override string ToString() => Boxed switch { null => base.ToString(), bool b => b ? "true" : "false", _ => Boxed.ToString() };

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(long value) => new Object(value);
        public static implicit operator Object(double value) => new Object(value);
        public static implicit operator Object(float value) => new Object(value);
        public static implicit operator Object(bool value) => new Object(value);
        public static explicit operator string(Object value) => value?.ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        public String(string value) : base(value) { }
        public int Length() => ((string)Boxed).Length;
    }

    public sealed class Integer : Object
    {
        public Integer(int value) : base(value) { }
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.ReturnValue | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}
