// Stand-in for the XAML parser: loads a class's .xaml text at run time into stand-in elements (called by the generated InitializeComponent).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;

namespace Windows.UI.Xaml.Markup
{
    public static class XamlReader
    {
        const string X = "http://schemas.microsoft.com/winfx/2006/xaml", P = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        static readonly string[] Spaces = { "Controls", "", "Media", "Media.Animation", "Media.Imaging", "Controls.Primitives" };
        static readonly object Skip = new object();

        /// <summary>
        /// Unlike the platform's XamlReader.Load, which takes only the XAML text and returns the
        /// root object it creates, this stub fills the given component from the root element and
        /// returns the objects named by x:Name.
        /// </summary>
        public static IDictionary<string, object> Load(object component, string xaml) => new Loader { Root = component }.Run(XElement.Parse(xaml));

        sealed class Loader
        {
            public object Root;
            readonly Dictionary<string, object> names = new Dictionary<string, object>();
            readonly List<object> scope = new List<object>();

            public IDictionary<string, object> Run(XElement e) { Fill(Root, e); return names; }

            Type Resolve(XName n)
            {
                if (n.NamespaceName == P)
                    return Spaces.Select(s => typeof(UIElement).Assembly.GetType("Windows.UI.Xaml." + s + (s == "" ? "" : ".") + n.LocalName)).FirstOrDefault(t => t != null);
                if (!n.NamespaceName.StartsWith("using:")) return null;
                var full = n.NamespaceName.Substring(6) + "." + n.LocalName;
                var asm = Root.GetType().Assembly;
                return new[] { asm }.Concat(asm.GetReferencedAssemblies().Select(a => { try { return Assembly.Load(a); } catch { return null; } }))
                    .Concat(AppDomain.CurrentDomain.GetAssemblies()).Select(a => a?.GetType(full)).FirstOrDefault(t => t != null);
            }

            object Create(XElement e)
            {
                if (e.Name.NamespaceName == X)
                    return e.Name.LocalName switch { "Double" => (object)double.Parse(e.Value, CultureInfo.InvariantCulture), "Int32" => int.Parse(e.Value), "Boolean" => bool.Parse(e.Value), _ => e.Value };
                if (e.Name.NamespaceName != P && !e.Name.NamespaceName.StartsWith("using:")) return Skip;
                var t = Resolve(e.Name);
                // An element whose type is not found, or has no parameterless constructor, becomes
                // a Panel here; the platform parser throws a XamlParseException for an unknown
                // type.
                var o = t?.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : new Panel();
                Fill(o, e);
                return o;
            }

            void Fill(object o, XElement e)
            {
                scope.Add(o);
                foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration))
                {
                    var ns = a.Name.NamespaceName;
                    if (ns == X) { if (a.Name.LocalName == "Name") Name(o, a.Value); }
                    else if (a.Name.LocalName.Contains('.'))
                    {
                        var i = a.Name.LocalName.IndexOf('.');
                        Attach(XName.Get(a.Name.LocalName.Substring(0, i), ns == "" ? e.GetDefaultNamespace().NamespaceName : ns), a.Name.LocalName.Substring(i + 1), o, Value(a.Value));
                    }
                    else if (ns == "") Set(o, a.Name.LocalName, a.Value);
                }
                // Children of any element whose name ends in Template are dropped here, where the
                // platform keeps them as a template to build later.
                if (!e.Name.LocalName.EndsWith("Template"))
                {
                    foreach (var c in e.Elements())
                    {
                        var i = c.Name.LocalName.IndexOf('.');
                        if (i < 0) { Add(o, Create(c)); continue; }
                        var prop = c.Name.LocalName.Substring(i + 1);
                        if (prop == "Resources" && (o is FrameworkElement || o is Application)) { Resources(o is Application ap ? ap.Resources : ((FrameworkElement)o).Resources, c.Elements()); continue; }
                        var p = Property(o.GetType(), prop);
                        foreach (var v in c.Elements().Select(Create).Where(v => v != Skip).ToList())
                        {
                            if (p?.GetValue(o) is IList l && !(p.PropertyType.IsInstanceOfType(v))) { try { l.Add(v); } catch { } }
                            else if (p != null) Assign(o, p, v);
                            else Attach(XName.Get(c.Name.LocalName.Substring(0, i), c.Name.NamespaceName), prop, o, v);
                        }
                    }
                    if (!e.HasElements && e.Value.Trim() != "") Set(o, o is ContentControl ? "Content" : "Text", e.Value.Trim());
                }
                scope.RemoveAt(scope.Count - 1);
            }

            void Resources(ResourceDictionary d, IEnumerable<XElement> items)
            {
                foreach (var r in items.Where(r => !r.Name.LocalName.Contains('.')))
                {
                    if (r.Name == XName.Get("ResourceDictionary", P)) { Resources(d, r.Elements()); continue; }
                    var key = (string)r.Attribute(XName.Get("Key", X)) ?? (string)r.Attribute(XName.Get("Name", X));
                    var v = Create(r);
                    if (key != null && v != Skip) d[key] = v;
                }
            }

            void Name(object o, string n)
            {
                names[n] = o;
                if (o is FrameworkElement f) f.Name = n;
            }

            static void Add(object o, object v)
            {
                switch (o)
                {
                    case Panel p when v is UIElement u: p.Children.Add(u); break;
                    case ItemsControl i when v != Skip: i.Items.Add(v); break;
                    case Border b when v is UIElement u: b.Child = u; break;
                    case UserControl c when v is UIElement u: c.Content = u; break;
                    case ContentControl c when v != Skip: c.Content = v; break;
                    case Flyout f when v is UIElement u: f.Content = u; break;
                    case Storyboard s when v is Timeline t: s.Children.Add(t); break;
                }
            }

            void Set(object o, string name, string text)
            {
                if (name == "Name") { Name(o, text); return; }
                var ev = o.GetType().GetEvent(name);
                if (ev != null)
                {
                    var m = Root.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (m != null) ev.AddEventHandler(o, Delegate.CreateDelegate(ev.EventHandlerType, Root, m));
                    return;
                }
                var v = Value(text);
                var p = Property(o.GetType(), name);
                if (p != null) Assign(o, p, v);
                else SetDp(o.GetType(), name, o, v);
            }

            void Attach(XName owner, string name, object o, object v)
            {
                var t = Resolve(owner);
                if (t == null) return;
                var m = t.GetMethod("Set" + name, BindingFlags.Static | BindingFlags.Public);
                if (m != null && m.GetParameters().Length == 2 && m.GetParameters()[0].ParameterType.IsInstanceOfType(o))
                {
                    var c = Convert(v, m.GetParameters()[1].ParameterType);
                    if (c != Skip) m.Invoke(null, new[] { o, c });
                }
                else SetDp(t, name, o, v);
            }

            static PropertyInfo Property(Type t, string name) => t.GetProperties().FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);

            static void SetDp(Type t, string name, object o, object v)
            {
                const BindingFlags s = BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy;
                if ((t.GetField(name + "Property", s)?.GetValue(null) ?? t.GetProperty(name + "Property", s)?.GetValue(null)) is DependencyProperty dp
                    && o is DependencyObject d && Convert(v, dp.Type) is var c && c != Skip) d.SetValue(dp, c);
            }

            static void Assign(object o, PropertyInfo p, object v)
            {
                var c = Convert(v, p.PropertyType);
                if (c != Skip && p.CanWrite) p.SetValue(o, c);
            }

            object Value(string text)
            {
                if (!text.StartsWith("{") || text.StartsWith("{}")) return text.StartsWith("{}") ? text.Substring(2) : text;
                var parts = text.Trim('{', '}').Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts[0] == "x:Null") return null;
                // Markup extensions other than StaticResource, ThemeResource and x:Null, such as
                // Binding, give no value here and the member stays unset; the platform evaluates
                // them.
                if (parts.Length < 2 || parts[0] != "StaticResource" && parts[0] != "ThemeResource") return Skip;
                var key = parts[1].Trim();
                for (var i = scope.Count - 1; i >= 0; i--)
                {
                    var d = scope[i] is Application a ? a.Resources : (scope[i] as FrameworkElement)?.resources;
                    if (d != null && d.TryGetValue(key, out var v)) return v;
                }
                return Application.Current != null && Application.Current.Resources.TryGetValue(key, out var g) ? g : Skip;
            }

            static object Convert(object v, Type t)
            {
                if (v == Skip || v == null || t.IsInstanceOfType(v)) return v;
                if (!(v is string s)) return Skip;
                t = Nullable.GetUnderlyingType(t) ?? t;
                try
                {
                    if (t.IsEnum) return Enum.Parse(t, s, true);
                    if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
                    if (t == typeof(ImageSource)) return new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
                    if (t == typeof(Brush)) return Color(s) is Color c ? new SolidColorBrush(c) : Skip;
                    if (t == typeof(Color)) return Color(s) ?? Skip;
                    if (t == typeof(Duration)) return (Duration)TimeSpan.Parse(s, CultureInfo.InvariantCulture);
                    if (t == typeof(CornerRadius)) return new CornerRadius(double.Parse(s, CultureInfo.InvariantCulture));
                    if (t.IsPrimitive) return global::System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
                }
                catch (Exception) { }
                return Skip;
            }

            static Color? Color(string s)
            {
                if (!s.StartsWith("#")) return typeof(Colors).GetProperty(s)?.GetValue(null) as Color?;
                var n = uint.Parse(s.Substring(1), NumberStyles.HexNumber) | (s.Length == 7 ? 0xFF000000 : 0);
                return new Color { A = (byte)(n >> 24), R = (byte)(n >> 16), G = (byte)(n >> 8), B = (byte)n };
            }
        }
    }
}
