// Stand-in for Mono.Android's Java peer layer (Java.Lang.Object, Java.Interop JNI calls), not available here.
// There is no Java VM: a "handle" is a number in a managed table that maps back to the managed peer or to a
// string made by JNIEnv.NewString. Static JNI calls are answered by managed code (see Android.Gms.Ads.AdLoader).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Java.Lang
{
    /// <summary>Base of every Java peer. Handle is a table entry that resolves back to this object.</summary>
    public class Object : IDisposable
    {
        IntPtr _handle;

        public Object() { }
        public Object(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) { }

        public IntPtr Handle => _handle != IntPtr.Zero ? _handle : (_handle = Handles.Add(new WeakReference(this)));

        public virtual void Dispose() { }
    }

    /// <summary>The handle table (local references and peers).</summary>
    internal static class Handles
    {
        static readonly Dictionary<IntPtr, object> table = new Dictionary<IntPtr, object>();
        static long next;

        public static IntPtr Add(object value)
        {
            var h = new IntPtr(Interlocked.Increment(ref next));
            lock (table) table[h] = value;
            return h;
        }

        /// <summary>The peer or string a handle stands for, or null.</summary>
        public static object Get(IntPtr h)
        {
            object v;
            lock (table) if (!table.TryGetValue(h, out v)) return null;
            return v is WeakReference w ? w.Target : v;
        }

        public static void Remove(IntPtr h) { lock (table) table.Remove(h); }
    }
}

namespace Java.Interop
{
    /// <summary>One JNI argument (an object handle or an int).</summary>
    public struct JniArgumentValue
    {
        public readonly IntPtr l;
        public readonly int i;
        public JniArgumentValue(IntPtr value) { l = value; i = 0; }
        public JniArgumentValue(int value) { l = IntPtr.Zero; i = value; }
    }

    /// <summary>A Java class's members, looked up by JNI name.</summary>
    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            StaticMethods = new JniStaticMethods(this);
        }

        public string JniPeerTypeName { get; }
        public JniStaticMethods StaticMethods { get; }
    }

    public sealed class JniStaticMethods
    {
        readonly JniPeerMembers members;
        internal JniStaticMethods(JniPeerMembers members) { this.members = members; }

        /// <summary>
        /// Calls a static void Java method given as "name.(signature)V". Only the Google Mobile Ads
        /// <c>load</c> methods exist here; anything else throws as a missing Java method would.
        /// </summary>
        public unsafe void InvokeVoidMethod(string encodedMember, JniArgumentValue* parameters)
        {
            int dot = encodedMember.IndexOf('.');
            string name = encodedMember.Substring(0, dot), signature = encodedMember.Substring(dot + 1);
            var types = ParseParameters(signature);
            var args = new JniArgumentValue[types.Count];
            for (int n = 0; n < args.Length; n++) args[n] = parameters[n];
            if (!global::Android.Gms.Ads.AdLoader.TryInvokeStatic(members.JniPeerTypeName, name, types, args))
                throw new MissingMethodException(members.JniPeerTypeName, encodedMember);
        }

        /// <summary>JNI parameter types of "(...)R": "I", "Lpkg/Class;", ...</summary>
        static List<string> ParseParameters(string signature)
        {
            var list = new List<string>();
            int p = 1;
            while (signature[p] != ')')
            {
                int start = p;
                while (signature[p] == '[') p++;
                p = signature[p] == 'L' ? signature.IndexOf(';', p) + 1 : p + 1;
                list.Add(signature.Substring(start, p - start));
            }
            return list;
        }
    }
}
