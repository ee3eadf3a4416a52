// Stand-in for the macOS API: the attributes that expose managed classes and members to Objective-C.
using System;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute() { }

        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, bool isWrapper)
        {
            Name = name;
            IsWrapper = isWrapper;
        }

        public string Name { get; set; }

        public bool IsWrapper { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute() { }

        public ExportAttribute(string selector)
        {
            Selector = selector;
        }

        public string Selector { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ActionAttribute : ExportAttribute
    {
        public ActionAttribute() { }

        public ActionAttribute(string selector) : base(selector) { }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OutletAttribute : Attribute
    {
        public OutletAttribute() { }

        public OutletAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
