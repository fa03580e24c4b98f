// Stand-in for Mono.Android.Export's Java.Interop.ExportAttribute: the name under which a method is
// exported to Java, where a UI test's back door finds it.
using System;

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
