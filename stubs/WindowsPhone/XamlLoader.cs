// Stand-in of the XAML loader behind Application.LoadComponent: reads a XAML embedded in its assembly and
// builds it onto the component. Elements are made from their types (the default xmlns: the stand-in's
// presentation namespaces; clr-namespace: that namespace), x:Names are registered for FindName, content,
// children and property elements are filled, attribute text is converted to the property's type, attached
// properties go through the owner's static SetX, and event attributes are hooked to the component's method
// of that name. What only drawing would use (sizes, fonts, brushes, positions) is passed over.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Markup;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        private static readonly string[] PresentationNamespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Media.Animation" };
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string ClrNamespace = "clr-namespace:";

        // The XAML at a path of the assembly, e.g. "/GarraTro/AboutBox.xaml"; null when there is none.
        internal static XElement Read(Assembly assembly, string path)
        {
            string name = assembly.GetName().Name + "." + path.TrimStart('/').Replace('/', '.');
            using (Stream stream = assembly.GetManifestResourceStream(name))
            {
                return null == stream ? null : XElement.Load(stream);
            }
        }

        // A new instance of the x:Class of the XAML at that path; null when there is no such XAML.
        internal static object CreateComponent(Assembly assembly, string path)
        {
            XElement root = Read(assembly, path);
            return null == root ? null : Activator.CreateInstance(assembly.GetType((string)root.Attribute(Xaml + "Class"), true));
        }

        // resourceLocator: "/Assembly;component/path.xaml"
        internal static void Load(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.Split(new[] { ";component" }, StringSplitOptions.None);
            Assembly assembly = Assembly.Load(new AssemblyName(parts[0].TrimStart('/')));
            XElement root = Read(assembly, parts[1]);
            if (null == root)
            {
                throw new IOException("No XAML at " + resourceLocator);
            }

            FrameworkElement scope = component as FrameworkElement;
            Dictionary<string, object> names = new Dictionary<string, object>();
            if (null != scope)
            {
                scope.m_names = names;
            }
            Fill(component, root, component, scope, names);
        }

        /// <summary>
        /// Markup extensions such as StaticResource or Binding are not resolved: their text is
        /// converted like any other, where Silverlight resolves them.
        /// </summary>
        internal static object Convert(object value, Type type)
        {
            string text = value as string;
            if (null == text || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            MethodInfo fromTimeSpan = type.GetMethod("op_Implicit", new[] { typeof(TimeSpan) });
            if (null != fromTimeSpan)
            {
                return fromTimeSpan.Invoke(null, new object[] { TimeSpan.Parse(text, CultureInfo.InvariantCulture) });
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static Type ResolveType(XNamespace ns, string name, Assembly componentAssembly)
        {
            if (ns.NamespaceName.StartsWith(ClrNamespace, StringComparison.Ordinal))
            {
                string[] parts = ns.NamespaceName.Substring(ClrNamespace.Length).Split(';');
                Assembly assembly = 1 < parts.Length ? Assembly.Load(new AssemblyName(parts[1].Substring(parts[1].IndexOf('=') + 1))) : componentAssembly;
                return assembly.GetType(parts[0] + "." + name);
            }
            foreach (string clrNamespace in PresentationNamespaces)
            {
                Type type = typeof(XamlLoader).Assembly.GetType(clrNamespace + "." + name);
                if (null != type)
                {
                    return type;
                }
            }
            return null;
        }

        private static object Create(XElement element, object component, FrameworkElement scope, Dictionary<string, object> names)
        {
            Type type = ResolveType(element.Name.Namespace, element.Name.LocalName, component.GetType().Assembly);
            if (null == type)
            {
                throw new InvalidOperationException("Unknown XAML element " + element.Name);
            }
            object created = Activator.CreateInstance(type);
            Fill(created, element, component, scope, names);
            return created;
        }

        private static void Fill(object target, XElement element, object component, FrameworkElement scope, Dictionary<string, object> names)
        {
            Type type = target.GetType();
            DependencyObject dependencyObject = target as DependencyObject;
            if (null != dependencyObject)
            {
                dependencyObject.m_nameScope = scope;
            }

            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration || Xaml + "Class" == attribute.Name || Xaml + "Key" == attribute.Name)
                {
                    continue;
                }
                string member = attribute.Name.LocalName;
                if (Xaml + "Name" == attribute.Name)
                {
                    names.Add(attribute.Value, target);
                    member = "Name";
                }

                // An attribute that names no attached setter, event or writable property is
                // dropped silently, where Silverlight's parser throws.
                int dot = member.IndexOf('.');
                EventInfo eventInfo = type.GetEvent(member);
                PropertyInfo property = type.GetProperty(member);
                if (0 < dot)
                {
                    Type owner = ResolveType(attribute.Name.Namespace, member.Substring(0, dot), component.GetType().Assembly);
                    MethodInfo setter = null == owner ? null : owner.GetMethod("Set" + member.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static);
                    if (null != setter)
                    {
                        setter.Invoke(null, new[] { target, Convert(attribute.Value, setter.GetParameters()[1].ParameterType) });
                    }
                }
                else if (null != eventInfo)
                {
                    eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, component, attribute.Value));
                }
                else if (null != property && property.CanWrite)
                {
                    property.SetValue(target, Convert(attribute.Value, property.PropertyType));
                }
            }

            foreach (XElement child in element.Elements())
            {
                string local = child.Name.LocalName;
                int dot = local.IndexOf('.');
                if (0 < dot)
                {
                    PropertyInfo property = type.GetProperty(local.Substring(dot + 1));
                    foreach (XElement item in child.Elements())
                    {
                        Add(target, property, item, Create(item, component, scope, names));
                    }
                }
                else
                {
                    ContentPropertyAttribute content = (ContentPropertyAttribute)Attribute.GetCustomAttribute(type, typeof(ContentPropertyAttribute));
                    Add(target, type.GetProperty(content.Name), child, Create(child, component, scope, names));
                }
            }
        }

        private static void Add(object target, PropertyInfo property, XElement element, object child)
        {
            object value = property.GetValue(target);
            IDictionary dictionary = value as IDictionary;
            IList list = value as IList;
            if (null != dictionary)
            {
                dictionary.Add((string)element.Attribute(Xaml + "Key") ?? (string)element.Attribute(Xaml + "Name"), child);
            }
            else if (null != list)
            {
                list.Add(child);
            }
            else
            {
                property.SetValue(target, child);
            }
        }
    }
}
