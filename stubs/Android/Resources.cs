// Host machinery of the Android stand-in (no Android type here): the app's resources. Ids come from
// the app's Resource class by field name; values from <resources>/values/*.xml; layouts from
// <resources>/layout/<Name>.xml and menus from <resources>/menu/<Name>.xml, <Name> being the
// Resource.Layout or Resource.Menu field that holds the id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace AndroidStandIn
{
    internal sealed class ResourceTable
    {
        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        internal static readonly XNamespace AppNs = "http://schemas.android.com/apk/res-auto";

        private readonly Dictionary<string, Dictionary<string, int>> byName = new Dictionary<string, Dictionary<string, int>>();
        private readonly Dictionary<string, Dictionary<int, string>> byId = new Dictionary<string, Dictionary<int, string>>();
        private readonly Dictionary<string, Dictionary<string, int>> framework = new Dictionary<string, Dictionary<string, int>>();
        private readonly Dictionary<string, XElement> values = new Dictionary<string, XElement>();
        private readonly string folder;

        internal ResourceTable(Type resourceType, string folder)
        {
            this.folder = folder;
            Load(resourceType, byName, byId, false);
            Load(typeof(Android.Resource), framework, null, true);
            string valuesFolder = Path.Combine(folder, "values");
            if (Directory.Exists(valuesFolder))
            {
                foreach (string file in Directory.GetFiles(valuesFolder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                {
                    foreach (XElement element in XDocument.Load(file).Root.Elements())
                    {
                        string name = (string)element.Attribute("name");
                        if (name != null)
                        {
                            values[Kind(element) + "/" + name] = element;
                        }
                    }
                }
            }
        }

        // Class name -> field name -> value, for every int field of the nested classes.
        private static void Load(Type type, Dictionary<string, Dictionary<string, int>> names, Dictionary<string, Dictionary<int, string>> ids, bool normalize)
        {
            foreach (Type nested in type.GetNestedTypes())
            {
                Dictionary<string, int> fields = new Dictionary<string, int>();
                Dictionary<int, string> reverse = new Dictionary<int, string>();
                foreach (FieldInfo field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    int value = (int)field.GetValue(null);
                    fields[normalize ? Normalize(field.Name) : field.Name] = value;
                    if (!reverse.ContainsKey(value))
                    {
                        reverse[value] = field.Name;
                    }
                }
                names[nested.Name] = fields;
                if (ids != null)
                {
                    ids[nested.Name] = reverse;
                }
            }
        }

        private static string Normalize(string name)
        {
            return name.Replace("_", "").ToLowerInvariant();
        }

        private static string Kind(XElement element)
        {
            string kind = element.Name.LocalName;
            if (kind == "item" && element.Attribute("type") != null)
            {
                return (string)element.Attribute("type");
            }
            return kind == "array" ? "string-array" : kind;
        }

        // Resource.<cls>.<name>'s value.
        internal bool TryGetId(string cls, string name, out int id)
        {
            Dictionary<string, int> fields;
            id = 0;
            return byName.TryGetValue(cls, out fields) && fields.TryGetValue(name, out id);
        }

        internal string NameOf(string cls, int id)
        {
            Dictionary<int, string> fields;
            string name;
            return byId.TryGetValue(cls, out fields) && fields.TryGetValue(id, out name) ? name : null;
        }

        internal IReadOnlyDictionary<string, int> Fields(string cls)
        {
            Dictionary<string, int> fields;
            return byName.TryGetValue(cls, out fields) ? fields : new Dictionary<string, int>();
        }

        // "Id.name" for an id of the app, "Android.Resource.Id.Text1" for the framework's, else hex.
        internal string Describe(int id)
        {
            if (byId.TryGetValue("Id", out Dictionary<int, string> ids) && ids.TryGetValue(id, out string idName))
            {
                return "Id." + idName;
            }
            foreach (KeyValuePair<string, Dictionary<int, string>> cls in byId.OrderBy(c => c.Key, StringComparer.Ordinal))
            {
                if (cls.Value.TryGetValue(id, out string name))
                {
                    return cls.Key + "." + name;
                }
            }
            foreach (Type nested in typeof(Android.Resource).GetNestedTypes())
            {
                FieldInfo field = nested.GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id);
                if (field != null)
                {
                    return "Android.Resource." + nested.Name + "." + field.Name;
                }
            }
            return "0x" + id.ToString("x8");
        }

        // The id's name in the given class, or a clear error naming what the id is instead.
        private string Require(string cls, string what, int id)
        {
            string name = NameOf(cls, id);
            if (name == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("No " + what + " resource with id " + Describe(id) + " (it is not a Resource." + cls + " field).");
            }
            return name;
        }

        private XElement Value(string kind, string name, string cls)
        {
            XElement element;
            if (!values.TryGetValue(kind + "/" + name, out element))
            {
                throw new Android.Content.Res.Resources.NotFoundException("Resource." + cls + "." + name + " has no <" + kind + " name=\"" + name + "\"> in " + Path.Combine(folder, "values") + ".");
            }
            return element;
        }

        internal string GetString(int id)
        {
            // android:string/cancel is always the English "Cancel" here, whatever the locale,
            // while on a device it is the system's translated text.
            if (id == Android.Resource.String.Cancel)
            {
                return "Cancel";
            }
            string name = Require("String", "string", id);
            return Text(Value("string", name, "String"));
        }

        internal string[] GetStringArray(int id)
        {
            string name = Require("Array", "array", id);
            return Value("string-array", name, "Array").Elements("item").Select(Text).ToArray();
        }

        // A colour, integer or dimension value as written in the values files.
        internal string GetValue(string cls, string kind, int id)
        {
            string name = Require(cls, kind, id);
            string text = Value(kind, name, cls).Value.Trim();
            Match reference = Regex.Match(text, @"^@(\w+)/(\w+)$");
            if (reference.Success)
            {
                int target;
                string targetCls = ClassOf(reference.Groups[1].Value);
                if (!TryGetId(targetCls, reference.Groups[2].Value, out target))
                {
                    throw new Android.Content.Res.Resources.NotFoundException("No Resource." + targetCls + "." + reference.Groups[2].Value + " for " + text + ".");
                }
                return GetValue(targetCls, reference.Groups[1].Value, target);
            }
            return text;
        }

        // An element's text as Android reads it: @string references followed, quotes and escapes
        // undone, runs of blanks outside quotes made one space.
        private string Text(XElement element)
        {
            string raw = string.Concat(element.Nodes().Select(n => n is XElement e ? e.Value : n is XText t ? t.Value : ""));
            Match reference = Regex.Match(raw.Trim(), @"^@(android:)?string/(\w+)$");
            if (reference.Success)
            {
                return ResolveText(raw.Trim(), "values");
            }
            StringBuilder result = new StringBuilder();
            bool quoted = false;
            bool blank = false;
            for (int i = 0; i < raw.Length; i++)
            {
                char c = raw[i];
                if (c == '\\' && i + 1 < raw.Length)
                {
                    char next = raw[++i];
                    result.Append(next == 'n' ? '\n' : next == 't' ? '\t' : next);
                    blank = false;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (!quoted && char.IsWhiteSpace(c))
                {
                    if (!blank)
                    {
                        result.Append(' ');
                    }
                    blank = true;
                }
                else
                {
                    result.Append(c);
                    blank = false;
                }
            }
            return quoted ? result.ToString() : result.ToString().Trim();
        }

        private static string ClassOf(string kind)
        {
            switch (kind)
            {
                case "anim":
                    return "Animation";
                case "attr":
                    return "Attribute";
                case "bool":
                    return "Boolean";
                case "dimen":
                    return "Dimension";
                default:
                    return kind.Length == 0 ? kind : char.ToUpperInvariant(kind[0]) + kind.Substring(1);
            }
        }

        // As on a device: 0 when there is no such resource.
        internal int GetIdentifier(string name, string defType, string defPackage)
        {
            // defPackage only chooses between framework and app ids, and name must be a bare field
            // name. Android's getIdentifier also accepts "type/name" and "package:type/name" in
            // name, which give 0 here.
            int id;
            if (defPackage == "android")
            {
                Dictionary<string, int> fields;
                return framework.TryGetValue(ClassOf(defType), out fields) && fields.TryGetValue(Normalize(name), out id) ? id : 0;
            }
            return TryGetId(ClassOf(defType), name, out id) ? id : 0;
        }

        // An attribute's id reference: @+id/x or @id/x (Resource.Id.x), @android:id/x (the framework's).
        internal int ResolveId(string value, string file)
        {
            Match match = Regex.Match(value, @"^@(\+)?(android:)?id/(\w+)$");
            if (!match.Success)
            {
                throw new InvalidDataException(file + ": \"" + value + "\" is not an id reference.");
            }
            int id;
            string name = match.Groups[3].Value;
            if (match.Groups[2].Success)
            {
                Dictionary<string, int> fields;
                if (framework.TryGetValue("Id", out fields) && fields.TryGetValue(Normalize(name), out id))
                {
                    return id;
                }
                throw new InvalidDataException(file + ": the stand-in knows no framework id " + value + ".");
            }
            if (!TryGetId("Id", name, out id))
            {
                throw new InvalidDataException(file + ": " + value + " has no Resource.Id." + name + ".");
            }
            return id;
        }

        // An attribute's text: @string/x (Resource.String.x), @android:string/cancel, or literal text.
        internal string ResolveText(string value, string file)
        {
            Match match = Regex.Match(value, @"^@(android:)?string/(\w+)$");
            if (!match.Success)
            {
                return value.StartsWith("\\@", StringComparison.Ordinal) ? value.Substring(1) : value;
            }
            int id;
            if (match.Groups[1].Success)
            {
                Dictionary<string, int> fields;
                if (framework.TryGetValue("String", out fields) && fields.TryGetValue(Normalize(match.Groups[2].Value), out id))
                {
                    return GetString(id);
                }
                throw new InvalidDataException(file + ": the stand-in knows no framework string " + value + ".");
            }
            if (!TryGetId("String", match.Groups[2].Value, out id))
            {
                throw new InvalidDataException(file + ": " + value + " has no Resource.String." + match.Groups[2].Value + ".");
            }
            return GetString(id);
        }

        // @layout/x or @drawable/x and the like: the Resource field's value.
        internal int ResolveReference(string value, string kind, string file)
        {
            Match match = Regex.Match(value, @"^@" + kind + @"/(\w+)$");
            int id;
            if (!match.Success || !TryGetId(ClassOf(kind), match.Groups[1].Value, out id))
            {
                throw new InvalidDataException(file + ": \"" + value + "\" names no Resource." + ClassOf(kind) + " field.");
            }
            return id;
        }

        internal string LayoutFile(int id)
        {
            return FileOf("layout", Require("Layout", "layout", id));
        }

        internal string MenuFile(int id)
        {
            return FileOf("menu", Require("Menu", "menu", id));
        }

        private string FileOf(string kind, string name)
        {
            string directory = Path.Combine(folder, kind);
            if (Directory.Exists(directory))
            {
                string[] files = Directory.GetFiles(directory);
                foreach (StringComparison comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
                {
                    string file = files.FirstOrDefault(f =>
                        (Path.GetExtension(f) == ".xml" || Path.GetExtension(f) == ".axml")
                        && string.Equals(Path.GetFileNameWithoutExtension(f), name, comparison));
                    if (file != null)
                    {
                        return file;
                    }
                }
            }
            throw new Android.Content.Res.Resources.NotFoundException("Resource." + (kind == "layout" ? "Layout." : "Menu.") + name + " has no file " + Path.Combine(directory, name + ".xml") + ".");
        }

        // An activity's label from its [Activity(Label = ...)], @string references followed.
        internal string LabelOf(Type type)
        {
            Android.App.ActivityAttribute attribute = type.GetCustomAttribute<Android.App.ActivityAttribute>(false);
            if (attribute == null || attribute.Label == null)
            {
                return null;
            }
            return ResolveText(attribute.Label, type.FullName);
        }
    }

    internal sealed class AttributeSet : Java.Lang.Object, Android.Util.IAttributeSet
    {
        internal AttributeSet(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; private set; }
    }

    // Builds view trees from layout files and menus from menu files.
    internal static class Inflater
    {
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static View Inflate(Context context, int layoutId, ViewGroup root, bool attachToRoot)
        {
            View view;
            // simple_list_item_1 gives a bare TextView whose id is Text1, without the styling of
            // the framework layout.
            if (layoutId == Android.Resource.Layout.SimpleListItem1)
            {
                view = new TextView(context) { Id = Android.Resource.Id.Text1 };
            }
            else
            {
                string file = Device.Table.LayoutFile(layoutId);
                XElement top = XDocument.Load(file).Root;
                if (top.Name.LocalName == "merge")
                {
                    if (root == null || !attachToRoot)
                    {
                        throw new InvalidOperationException(file + ": <merge /> can be inflated only into a root with attachToRoot true.");
                    }
                    AddChildren(context, root, top, file);
                    return root;
                }
                view = Create(context, top, file);
            }
            // A root passed with attachToRoot false goes unused here, while Android's
            // LayoutInflater takes the view's layout parameters from it.
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        private static void AddChildren(Context context, ViewGroup parent, XElement element, string file)
        {
            foreach (XElement child in element.Elements())
            {
                if (child.Name.LocalName == "include")
                {
                    int layout = Device.Table.ResolveReference((string)child.Attribute("layout") ?? "", "layout", file);
                    string included = Device.Table.LayoutFile(layout);
                    XElement top = XDocument.Load(included).Root;
                    if (top.Name.LocalName == "merge")
                    {
                        AddChildren(context, parent, top, included);
                        continue;
                    }
                    View view = Create(context, top, included);
                    Apply(view, child, file);
                    parent.AddView(view);
                }
                else
                {
                    parent.AddView(Create(context, child, file));
                }
            }
        }

        private static View Create(Context context, XElement element, string file)
        {
            Type type = ViewType(element.Name.LocalName, file);
            View view = Construct(type, context, element);
            Apply(view, element, file);
            if (element.HasElements)
            {
                ViewGroup group = view as ViewGroup;
                if (group == null)
                {
                    throw new InvalidDataException(file + ": <" + element.Name.LocalName + "> is not a ViewGroup but has children.");
                }
                AddChildren(context, group, element, file);
            }
            return view;
        }

        // A short tag names a stand-in view; a dotted one any loaded class by its full name (Java
        // style lower-case packages match too).
        private static Type ViewType(string tag, string file)
        {
            Type type;
            lock (types)
            {
                if (types.TryGetValue(tag, out type))
                {
                    return type;
                }
            }
            Assembly standIn = typeof(View).Assembly;
            if (!tag.Contains("."))
            {
                type = standIn.GetType("Android.Widget." + tag) ?? standIn.GetType("Android.Views." + tag) ?? standIn.GetType("Android.Webkit." + tag);
            }
            else
            {
                IEnumerable<Type> all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes).ToList();
                type = all.FirstOrDefault(t => t.FullName == tag)
                    ?? all.FirstOrDefault(t => string.Equals(t.FullName, tag, StringComparison.OrdinalIgnoreCase));
            }
            if (type == null || !typeof(View).IsAssignableFrom(type) || type.IsAbstract)
            {
                throw new InvalidDataException(file + ": <" + tag + "> names no view class the stand-in or the app declares.");
            }
            lock (types)
            {
                types[tag] = type;
            }
            return type;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static View Construct(Type type, Context context, XElement element)
        {
            ConstructorInfo withAttributes = type.GetConstructor(new[] { typeof(Context), typeof(Android.Util.IAttributeSet) });
            if (withAttributes != null)
            {
                return (View)Device.Create(type, context, new AttributeSet(element));
            }
            return (View)Device.Create(type, context);
        }

        private static void Apply(View view, XElement element, string file)
        {
            foreach (XAttribute attribute in element.Attributes().Where(a => a.Name.Namespace == ResourceTable.AndroidNs))
            {
                string value = attribute.Value;
                // Only these five android: attributes are applied. A view sees any other attribute
                // only if it reads it from the AttributeSet given to its constructor, while
                // Android's own views read many more.
                switch (attribute.Name.LocalName)
                {
                    case "id":
                        view.Id = Device.Table.ResolveId(value, file);
                        break;
                    case "text":
                        TextView text = view as TextView;
                        if (text != null)
                        {
                            text.Text = Device.Table.ResolveText(value, file);
                        }
                        break;
                    case "visibility":
                        view.Visibility = value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                        break;
                    case "enabled":
                        view.Enabled = Bool(value, file);
                        break;
                    case "checked":
                        CompoundButton button = view as CompoundButton;
                        if (button != null)
                        {
                            button.Checked = Bool(value, file);
                        }
                        break;
                }
            }
        }

        private static bool Bool(string value, string file)
        {
            bool result;
            if (!bool.TryParse(value, out result))
            {
                throw new InvalidDataException(file + ": \"" + value + "\" is not true or false.");
            }
            return result;
        }

        // <menu> with <item android:id android:title android:visible android:enabled
        // app:actionLayout>, <group> (its items taken as they are) and sub-menus (<menu> in an item).
        internal static void InflateMenu(Context context, int menuRes, Menu menu)
        {
            string file = Device.Table.MenuFile(menuRes);
            AddItems(context, menu, XDocument.Load(file).Root, file);
        }

        private static void AddItems(Context context, Menu menu, XElement element, string file)
        {
            foreach (XElement child in element.Elements())
            {
                // android:visible and android:enabled on a <group> are ignored here, while
                // Android's MenuInflater applies them to the group's items.
                if (child.Name.LocalName == "group")
                {
                    AddItems(context, menu, child, file);
                    continue;
                }
                if (child.Name.LocalName != "item")
                {
                    continue;
                }
                string id = (string)child.Attribute(ResourceTable.AndroidNs + "id");
                string title = (string)child.Attribute(ResourceTable.AndroidNs + "title");
                MenuItem item = new MenuItem(context, id == null ? 0 : Device.Table.ResolveId(id, file), title == null ? "" : Device.Table.ResolveText(title, file));
                string visible = (string)child.Attribute(ResourceTable.AndroidNs + "visible");
                if (visible != null)
                {
                    item.SetVisible(Bool(visible, file));
                }
                string enabled = (string)child.Attribute(ResourceTable.AndroidNs + "enabled");
                if (enabled != null)
                {
                    item.SetEnabled(Bool(enabled, file));
                }
                string actionLayout = (string)child.Attribute(ResourceTable.AppNs + "actionLayout") ?? (string)child.Attribute(ResourceTable.AndroidNs + "actionLayout");
                if (actionLayout != null)
                {
                    item.SetActionView(Device.Table.ResolveReference(actionLayout, "layout", file));
                }
                menu.items.Add(item);
                XElement subMenu = child.Element("menu");
                if (subMenu != null)
                {
                    item.subMenu = new Menu(context);
                    AddItems(context, item.subMenu, subMenu, file);
                }
            }
        }
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> items = new List<MenuItem>();
        private readonly Context context;

        internal Menu(Context context)
        {
            this.context = context;
        }

        public IMenuItem FindItem(int id)
        {
            foreach (MenuItem item in items)
            {
                if (item.ItemId == id)
                {
                    return item;
                }
                IMenuItem found = item.subMenu == null ? null : item.subMenu.FindItem(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal Menu subMenu;
        private readonly Context context;

        internal MenuItem(Context context, int id, string title)
        {
            this.context = context;
            ItemId = id;
            Title = title;
            IsVisible = true;
            IsEnabled = true;
        }

        public int ItemId { get; private set; }

        internal string Title { get; private set; }

        internal bool IsVisible { get; private set; }

        public bool IsEnabled { get; private set; }

        public View ActionView { get; private set; }

        internal int Icon { get; private set; }

        public IMenuItem SetActionView(int resId)
        {
            ActionView = new LayoutInflater(context).Inflate(resId, null, false);
            return this;
        }

        public IMenuItem SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
            return this;
        }

        public IMenuItem SetIcon(int iconRes)
        {
            Icon = iconRes;
            return this;
        }

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }
    }
}
