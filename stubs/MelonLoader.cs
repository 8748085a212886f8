// Stand-in for MelonLoader, the mod loader that hosts this mod in the game: the members the mod
// calls, and the loading MelonLoader does (create the mod, apply its Harmony patches, start it,
// forward scene loads). Not MelonLoader's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace MelonLoader
{
    public abstract class MelonMod
    {
        public virtual void OnApplicationStart() { }
        public virtual void OnSceneWasLoaded(int buildIndex, string sceneName) { }
    }

    public static class MelonLogger
    {
        /// <summary>
        /// This stub only writes to the console, behind one fixed prefix, whereas MelonLoader also
        /// logs to its log file and adds a timestamp and the mod's name.
        /// </summary>
        public static void Msg(string txt) => Console.WriteLine("[MIROVIA] " + txt);
        public static void Msg(string txt, params object[] args) => Msg(string.Format(txt, args));
    }

    public static class MelonUtils
    {
        /// <summary>游戏目录，默认为运行程序所在目录</summary>
        public static string GameDirectory { get; set; } = AppContext.BaseDirectory;
    }

    /// <summary>读取 ini 文件：[节] 下的 键=值，缺少文件或键时返回默认值</summary>
    public class IniFile
    {
        private readonly string path;
        public IniFile(string path) { this.path = path; }

        public string GetString(string section, string key, string defaultValue, bool autoSave)
        {
            if (!File.Exists(path)) return defaultValue;
            string current = null;
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) current = line.Substring(1, line.Length - 2).Trim();
                else if (current == section && !line.StartsWith(";") && line.IndexOf('=') > 0)
                {
                    var at = line.IndexOf('=');
                    if (line.Substring(0, at).Trim() == key) return line.Substring(at + 1).Trim();
                }
            }
            return defaultValue;
        }
    }

    /// <summary>MelonLoader 的加载：创建 Mod、应用其 Harmony 补丁、启动，并转发场景加载</summary>
    public static class MelonHandler
    {
        private static readonly List<MelonMod> mods = new List<MelonMod>();
        private static readonly HashSet<Assembly> patched = new HashSet<Assembly>();

        /// <summary>加载 Mod 程序集；再次加载同一程序集如重启游戏：新的 Mod 实例，补丁不重复应用</summary>
        public static MelonMod LoadMod(Assembly assembly)
        {
            var type = assembly.GetTypes().First(t => typeof(MelonMod).IsAssignableFrom(t) && !t.IsAbstract);
            mods.RemoveAll(m => m.GetType().Assembly == assembly);
            var mod = (MelonMod)Activator.CreateInstance(type);
            if (patched.Add(assembly)) new HarmonyLib.Harmony(assembly.GetName().Name).PatchAll(assembly);
            mods.Add(mod);
            mod.OnApplicationStart();
            return mod;
        }

        public static void OnSceneWasLoaded(int buildIndex, string sceneName)
        {
            foreach (var mod in mods.ToList()) mod.OnSceneWasLoaded(buildIndex, sceneName);
        }
    }
}
