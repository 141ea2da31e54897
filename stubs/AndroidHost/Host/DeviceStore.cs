// Stand-in device: a key-value file under the device folder. The device's preferences and its
// secure storage are each one of these, so what the app saves is there at the next start. One
// "key<TAB>value" line per entry, with tab, newline, carriage return and backslash escaped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace AndroidHost
{
    /// <summary>
    /// Holds string entries in a dictionary that is read from the file on first use and then kept,
    /// so later edits to the file by anything else are not seen. Each change writes every entry
    /// into Path plus .tmp and moves that over the file, all under one lock. On load, lines with no
    /// tab or with the tab first are skipped, and a key written twice keeps its later value.
    /// </summary>
    public sealed class DeviceStore
    {
        readonly object gate = new object();
        Dictionary<string, string> values;

        public DeviceStore(string path)
        {
            Path = path;
        }

        /// <summary>
        /// The file that holds the entries.
        /// </summary>
        public string Path { get; }

        public IReadOnlyList<string> Keys
        {
            get
            {
                lock (gate)
                {
                    return Load().Keys.ToList();
                }
            }
        }

        public bool ContainsKey(string key)
        {
            lock (gate)
            {
                return Load().ContainsKey(key);
            }
        }

        /// <summary>
        /// The stored text, or null when the key is not there.
        /// </summary>
        public string Get(string key)
        {
            lock (gate)
            {
                return Load().TryGetValue(key, out var value) ? value : null;
            }
        }

        /// <summary>
        /// Stores the text; null removes the key.
        /// </summary>
        public void Set(string key, string value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            lock (gate)
            {
                var all = Load();
                if (value == null)
                {
                    all.Remove(key);
                }
                else
                {
                    all[key] = value;
                }
                Save(all);
            }
        }

        public bool Remove(string key)
        {
            lock (gate)
            {
                var all = Load();
                bool removed = all.Remove(key);
                if (removed)
                {
                    Save(all);
                }
                return removed;
            }
        }

        public void Clear()
        {
            lock (gate)
            {
                var all = Load();
                all.Clear();
                Save(all);
            }
        }

        Dictionary<string, string> Load()
        {
            if (values != null)
            {
                return values;
            }
            values = new Dictionary<string, string>();
            if (File.Exists(Path))
            {
                foreach (var line in File.ReadAllLines(Path, Encoding.UTF8))
                {
                    int tab = line.IndexOf('\t');
                    if (tab <= 0)
                    {
                        continue;
                    }
                    values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                }
            }
            return values;
        }

        void Save(Dictionary<string, string> all)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            var text = new StringBuilder();
            foreach (var pair in all)
            {
                text.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
            }
            var temp = Path + ".tmp";
            File.WriteAllText(temp, text.ToString(), new UTF8Encoding(false));
            if (File.Exists(Path))
            {
                File.Delete(Path);
            }
            File.Move(temp, Path);
        }

        static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string text)
        {
            var result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    i++;
                    switch (text[i])
                    {
                        case 't':
                            result.Append('\t');
                            break;
                        case 'n':
                            result.Append('\n');
                            break;
                        case 'r':
                            result.Append('\r');
                            break;
                        default:
                            result.Append(text[i]);
                            break;
                    }
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
    }
}
