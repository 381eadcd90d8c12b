// Stand-in for the Windows Phone 7.1 SDK's IsolatedStorageSettings: the app's settings, kept in a
// file per app and written on each change.
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings : IEnumerable<KeyValuePair<string, object>>
    {
        private static IsolatedStorageSettings application;
        private static readonly object gate = new object();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly string file;

        /// <summary>The folder that holds each app's settings file.</summary>
        public static string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PhoneIsolatedStorage");

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                lock (gate)
                {
                    if (application == null)
                    {
                        System.Windows.Application app = System.Windows.Application.Current;
                        string name = app == null ? "app" : app.GetType().Assembly.GetName().Name;
                        application = new IsolatedStorageSettings(Path.Combine(Root, name, "ApplicationSettings.xml"));
                    }
                    return application;
                }
            }
        }

        /// <summary>Forgets the loaded settings, so the next use reads the file again (as after a restart).</summary>
        public static void Reload()
        {
            lock (gate) application = null;
        }

        private IsolatedStorageSettings(string file)
        {
            this.file = file;
            if (File.Exists(file))
            {
                foreach (XElement e in XDocument.Load(file).Root.Elements("item"))
                {
                    // Each value comes back as the string the file holds, whatever type was
                    // stored, while the SDK keeps each value's type across restarts. TryGetValue
                    // makes up for this with a conversion.
                    values[(string)e.Attribute("key")] = e.Value;
                }
            }
        }

        public object this[string key]
        {
            get { lock (values) return values[key]; }
            set { lock (values) values[key] = value; Save(); }
        }

        public int Count { get { lock (values) return values.Count; } }
        public ICollection<string> Keys { get { lock (values) return new List<string>(values.Keys); } }

        public void Add(string key, object value) { lock (values) values.Add(key, value); Save(); }
        public bool Contains(string key) { lock (values) return values.ContainsKey(key); }
        public bool Remove(string key) { bool r; lock (values) r = values.Remove(key); Save(); return r; }
        public void Clear() { lock (values) values.Clear(); Save(); }

        public bool TryGetValue<T>(string key, out T value)
        {
            object v;
            lock (values)
            {
                if (!values.TryGetValue(key, out v))
                {
                    value = default(T);
                    return false;
                }
            }
            // Where the SDK only casts, a value of another type is converted here. For example,
            // the string "42" read back from the file gives 42 for TryGetValue<int>, and a string
            // that won't convert throws.
            value = v is T ? (T)v : (T)Convert.ChangeType(v, typeof(T));
            return true;
        }

        public void Save()
        {
            lock (values)
            {
                XElement root = new XElement("settings");
                foreach (KeyValuePair<string, object> kv in values)
                {
                    root.Add(new XElement("item", new XAttribute("key", kv.Key), Convert.ToString(kv.Value)));
                }
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                string tmp = file + ".tmp";
                new XDocument(root).Save(tmp);
                File.Move(tmp, file, true);
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() { lock (values) return new List<KeyValuePair<string, object>>(values).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
