// Stand-in for the macOS API: storyboards read from the app's Main.storyboard (Interface Builder XML).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
    public class NSStoryboard : NSObject
    {
        static readonly ConcurrentDictionary<string, NSStoryboard> loaded = new ConcurrentDictionary<string, NSStoryboard>();
        readonly XDocument document;

        NSStoryboard(string name, string path)
        {
            Name = name;
            Path = path;
            document = XDocument.Load(path);
        }

        internal string Name { get; }

        internal string Path { get; }

        /// <summary>Looks for name.storyboard in the bundle's resources, then beside the program.</summary>
        public static NSStoryboard FromName(string name, NSBundle storyboardBundleOrNil)
        {
            var path = Find(name, storyboardBundleOrNil ?? NSBundle.MainBundle);
            if (path == null)
                throw new InvalidOperationException($"NSInvalidArgumentException: Could not find a storyboard named '{name}' in bundle {(storyboardBundleOrNil ?? NSBundle.MainBundle).BundlePath}");
            return loaded.GetOrAdd(path, p => new NSStoryboard(name, p));
        }

        internal static string Find(string name, NSBundle bundle)
        {
            var file = name + ".storyboard";
            foreach (var dir in new[] { bundle.ResourcePath, bundle.BundlePath, NSBundle.ProgramDirectory, System.IO.Path.Combine(NSBundle.ProgramDirectory, "Resources") })
            {
                var p = System.IO.Path.Combine(dir, file);
                if (File.Exists(p))
                    return p;
            }
            return null;
        }

        /// <summary>
        /// Creates the scene's controller: the class registered under the scene's customClass, made
        /// through its handle constructor. Its view (and outlets) load when first read.
        /// </summary>
        public NSObject InstantiateControllerWithIdentifier(string identifier)
        {
            var element = document.Descendants().FirstOrDefault(e => (string)e.Attribute("storyboardIdentifier") == identifier);
            if (element == null)
                throw new InvalidOperationException($"NSInvalidArgumentException: Storyboard ({Name}) doesn't contain a controller with identifier '{identifier}'");
            var scene = new StoryboardScene(this, element);
            var defaultType = element.Name.LocalName == "windowController" ? typeof(NSWindowController) : typeof(NSViewController);
            var type = RegisteredTypes.Find((string)element.Attribute("customClass")) ?? defaultType;
            var obj = RegisteredTypes.CreateFromNative(type);
            if (obj is NSViewController vc)
                vc.Scene = scene;
            obj.AwakeFromNib();
            return obj;
        }

        /// <summary>The customClass of the application scene's delegate, if the storyboard names one.</summary>
        internal string ApplicationDelegateClass()
        {
            var app = document.Descendants().FirstOrDefault(e => e.Name.LocalName == "application");
            var dest = app?.Descendants().FirstOrDefault(e => e.Name.LocalName == "outlet" && (string)e.Attribute("property") == "delegate");
            if (dest == null)
                return null;
            var target = document.Descendants().FirstOrDefault(e => (string)e.Attribute("id") == (string)dest.Attribute("destination"));
            return (string)target?.Attribute("customClass");
        }
    }

    /// <summary>Managed classes by the Objective-C name they are registered under.</summary>
    internal static class RegisteredTypes
    {
        internal static Type Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            var assemblies = new[] { Assembly.GetEntryAssembly() }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Where(a => a != null).Distinct();
            foreach (var asm in assemblies)
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                {
                    if (!typeof(NSObject).IsAssignableFrom(t))
                        continue;
                    var reg = t.GetCustomAttribute<RegisterAttribute>(false);
                    if (reg != null && (reg.Name ?? t.Name) == name)
                        return t;
                }
            }
            return null;
        }

        /// <summary>Creates an object as the native side does: through the handle constructor.</summary>
        internal static NSObject CreateFromNative(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var ctor = type.GetConstructor(flags, null, new[] { typeof(IntPtr) }, null);
            object[] args;
            if (ctor != null)
                args = new object[] { Runtime.NewHandle() };
            else
            {
                ctor = type.GetConstructor(flags, null, new[] { typeof(NSCoder) }, null) ?? type.GetConstructor(flags, null, Type.EmptyTypes, null);
                if (ctor == null)
                    throw new InvalidOperationException($"Could not create an instance of '{type.FullName}': it has no handle constructor (IntPtr)");
                args = ctor.GetParameters().Length == 0 ? new object[0] : new object[] { new NSCoder() };
            }
            try
            {
                return (NSObject)ctor.Invoke(args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }
    }

    /// <summary>One controller scene: builds its view tree and connects outlets and actions.</summary>
    internal sealed class StoryboardScene
    {
        static readonly Dictionary<string, Type> viewTypes = new Dictionary<string, Type>
        {
            { "view", typeof(NSView) }, { "customView", typeof(NSView) }, { "clipView", typeof(NSView) },
            { "stackView", typeof(NSView) }, { "visualEffectView", typeof(NSView) }, { "splitView", typeof(NSView) },
            { "tabView", typeof(NSView) }, { "textView", typeof(NSView) }, { "collectionView", typeof(NSView) },
            { "textField", typeof(NSTextField) }, { "secureTextField", typeof(NSSecureTextField) }, { "searchField", typeof(NSTextField) },
            { "button", typeof(NSButton) }, { "popUpButton", typeof(NSButton) }, { "imageView", typeof(NSImageView) },
            { "box", typeof(NSBox) }, { "scrollView", typeof(NSScrollView) }, { "tableView", typeof(NSTableView) },
            { "outlineView", typeof(NSTableView) }, { "progressIndicator", typeof(NSProgressIndicator) },
            { "segmentedControl", typeof(NSControl) }, { "slider", typeof(NSControl) }, { "datePicker", typeof(NSControl) },
        };

        readonly XElement element;

        internal StoryboardScene(NSStoryboard storyboard, XElement element)
        {
            Storyboard = storyboard;
            this.element = element;
        }

        internal NSStoryboard Storyboard { get; }

        string ControllerId => (string)element.Attribute("id");

        /// <summary>[Outlet] properties of the class and its bases, by name.</summary>
        static Dictionary<string, PropertyInfo> Outlets(Type type)
        {
            var result = new Dictionary<string, PropertyInfo>();
            for (var t = type; t != null && t != typeof(NSObject); t = t.BaseType)
                foreach (var p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (p.GetCustomAttribute<OutletAttribute>() != null && !result.ContainsKey(p.Name))
                        result[p.Name] = p;
            return result;
        }

        /// <summary>A plain view with a stand-in view for every [Outlet] (a controller made in code).</summary>
        internal static NSView BuildDefaultView(NSViewController controller)
        {
            var root = new NSView();
            ConnectOutlets(controller, root, new Dictionary<string, NSView>(), new Dictionary<string, string>());
            return root;
        }

        internal NSView BuildView(NSViewController controller)
        {
            var outletTargets = element.Elements().Where(e => e.Name.LocalName == "connections").Elements()
                .Where(e => e.Name.LocalName == "outlet")
                .GroupBy(e => (string)e.Attribute("property")).ToDictionary(g => g.Key, g => (string)g.First().Attribute("destination"));
            var outlets = Outlets(controller.GetType());
            var declared = new Dictionary<string, Type>();
            foreach (var o in outletTargets)
                if (o.Value != null && outlets.TryGetValue(o.Key, out var p))
                    declared[o.Value] = p.PropertyType;

            var byId = new Dictionary<string, NSView>();
            var viewElement = element.Elements().FirstOrDefault(e => (string)e.Attribute("key") == "view");
            var root = viewElement != null ? Build(viewElement, controller, declared, byId) : new NSView();
            ConnectOutlets(controller, root, byId, outletTargets);
            return root;
        }

        static void ConnectOutlets(NSViewController controller, NSView root, Dictionary<string, NSView> byId, Dictionary<string, string> outletTargets)
        {
            foreach (var outlet in Outlets(controller.GetType()).Values)
            {
                if (!typeof(NSView).IsAssignableFrom(outlet.PropertyType) || outlet.SetMethod == null)
                    continue;
                NSView view = null;
                if (outletTargets.TryGetValue(outlet.Name, out var id) && id != null)
                    byId.TryGetValue(id, out view);
                if (view == null || !outlet.PropertyType.IsInstanceOfType(view))
                {
                    view = (NSView)Activator.CreateInstance(outlet.PropertyType, true);
                    root.AddSubview(view);
                }
                view.OutletName = outlet.Name;
                outlet.SetValue(controller, view);
            }
        }

        NSView Build(XElement e, NSObject owner, Dictionary<string, Type> declared, Dictionary<string, NSView> byId)
        {
            var id = (string)e.Attribute("id");
            var type = viewTypes.TryGetValue(e.Name.LocalName, out var t) ? t : typeof(NSView);
            var custom = RegisteredTypes.Find((string)e.Attribute("customClass"));
            if (custom != null && type.IsAssignableFrom(custom))
                type = custom;
            if (id != null && declared.TryGetValue(id, out var d) && type.IsAssignableFrom(d))
                type = d;
            var view = (NSView)Activator.CreateInstance(type, true);
            if (id != null)
                byId[id] = view;
            Apply(e, view, owner);

            if (!(view is NSTableView))
                foreach (var child in ChildViewElements(e))
                    view.AddSubview(Build(child, owner, declared, byId));
            return view;
        }

        static IEnumerable<XElement> ChildViewElements(XElement e)
        {
            foreach (var c in e.Elements())
            {
                if (c.Name.LocalName == "subviews")
                {
                    foreach (var s in c.Elements())
                        if (viewTypes.ContainsKey(s.Name.LocalName))
                            yield return s;
                }
                else if (viewTypes.ContainsKey(c.Name.LocalName) && c.Attribute("key") != null)
                    yield return c;
            }
        }

        void Apply(XElement e, NSView view, NSObject owner)
        {
            var cell = e.Elements().FirstOrDefault(c => (string)c.Attribute("key") == "cell");
            string Attr(string name) => (string)e.Attribute(name) ?? (string)cell?.Attribute(name);

            view.Hidden = (string)e.Attribute("hidden") == "YES";
            if (view is NSControl control)
            {
                control.Enabled = Attr("enabled") != "NO";
                var action = e.Elements().Where(c => c.Name.LocalName == "connections").Elements().FirstOrDefault(c => c.Name.LocalName == "action");
                if (action != null)
                {
                    control.Action = new Selector((string)action.Attribute("selector"));
                    var target = (string)action.Attribute("target");
                    control.Target = target != null && target == ControllerId ? owner : null;
                }
            }
            switch (view)
            {
                case NSTextField tf:
                    tf.StringValue = Attr("title") ?? "";
                    tf.PlaceholderString = Attr("placeholderString");
                    tf.Editable = Attr("editable") == "YES";
                    tf.Selectable = Attr("selectable") == "YES";
                    break;
                case NSButton b:
                    b.Title = Attr("title") ?? "";
                    var image = Attr("image");
                    if (image != null)
                        b.Image = NSImage.ImageNamed(image) ?? new NSImage(image, null);
                    break;
                case NSImageView iv:
                    var name = Attr("image");
                    if (name != null)
                        iv.Image = NSImage.ImageNamed(name) ?? new NSImage(name, null);
                    break;
                case NSBox box:
                    box.Title = (string)e.Attribute("title") ?? "";
                    break;
                case NSTableView table:
                    var column = e.Descendants().FirstOrDefault(c => c.Name.LocalName == "tableColumn");
                    if (column != null)
                        table.Column = new NSTableColumn((string)column.Attribute("identifier") ?? (string)column.Attribute("id"));
                    break;
            }
        }
    }
}
