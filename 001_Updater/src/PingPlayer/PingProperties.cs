/*
 * Keeps key/value settings in memory as a lazily created single instance, filled on first access
 * from base.props and then ping.props in the working directory. Get and Set touch only the
 * dictionary, while Save sorts keys by a fixed list into base.props or ping.props and rewrites
 * those files under a shared lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace PingPlayer
{
    public class PingProperties
    {
        /// <summary>
        /// Stays null until the first read of Instance, which creates and loads it.
        /// </summary>
        private static PingProperties instance = null;
        public static string LOCK = "this";
        private Dictionary<string, string> props = new Dictionary<string, string>();

        /// <summary>
        /// Appended directly to Environment.CurrentDirectory, so it carries its own leading
        /// backslash.
        /// </summary>
        private string basePropsFile = @"\base.props";

        private PingProperties()
        {
        }

        public static PingProperties Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PingProperties();
                    instance.Load();
                }
                return instance;
            }
        }

        public string Get(string key)
        {
            // A missing key yields an empty string rather than null or an exception.
            if (props.ContainsKey(key))
                return props[key];
            return "";
        }

        /// <summary>
        /// Changes stay in memory until Save writes them out.
        /// </summary>
        public void Set(string key, string val)
        {
            if (props.ContainsKey(key))
                props[key] = val;
            else
                props.Add(key, val);
        }

        /// <summary>
        /// Replaces the whole dictionary, so values Set but not saved are dropped; base.props is
        /// read first and LoadProps keeps the first value of a key, so base.props wins when both
        /// files define it.
        /// </summary>
        public void Load()
        {
            props = new Dictionary<string, string>();
            if (File.Exists(Environment.CurrentDirectory + basePropsFile))
                LoadProps(File.ReadAllLines(Environment.CurrentDirectory + basePropsFile));
            if (File.Exists(Environment.CurrentDirectory + @"\ping.props"))
                LoadProps(File.ReadAllLines(Environment.CurrentDirectory + @"\ping.props"));
        }

        private void LoadProps(string[] lines)
        {
            foreach (string l in lines)
            {
                // Only lines beginning with # are skipped as comments; a leading space makes the
                // line count as data.
                if (l.StartsWith("#"))
                    continue;

                // Splits at the first =, so values may contain =, e.g. " Host = a=b " gives key
                // Host and value a=b; with no = the index is -1, Substring throws and the catch
                // skips the line, as it also does for a repeated key.
                int index = l.IndexOf('=');

                try
                {
                    props.Add(l.Substring(0, index).Trim(), l.Substring(index + 1).Trim());
                }
                catch { } //ignore dupes
            }
        }

        public void Save(Boolean saveBase)
        {
            lock (LOCK)
            {
                List<string> outProps = new List<string>();
                List<string> outBase = new List<string>();

                foreach (string k in props.Keys)
                {
                    string line = string.Format("{0}={1}", k, props[k]);
                    // Keys in this fixed list belong to base.props; every other key goes to
                    // ping.props.
                    switch (k)
                    {
                        case "App":
                        case "Chrome Options":
                        case "VLC":
                        case "VLC Options":
                        case "Id":
                        case "Host":
                        case "RestartMinutes":
                        case "RestartPath":
                        case "RestartOpts":
                        case "Dev":
                        case "Laptop":
                            outBase.Add(line);
                            break;
                        default:
                            outProps.Add(line);
                            break;
                    }

                    // base.props is rewritten only when saveBase is true, while ping.props is
                    // written regardless.
                    if (saveBase)
                        File.WriteAllLines(Environment.CurrentDirectory + basePropsFile, outBase.ToArray());
                    File.WriteAllLines(Environment.CurrentDirectory + @"\ping.props", outProps.ToArray());
                }
            }
        }
    }
}
