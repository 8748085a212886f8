/*
 * Reads one setting from Mods\PELVAVELConfig.ini under the game directory and returns def when the
 * key is absent.
 */
using System.Text;

namespace MIROVIA
{
    public class IniHelper
    {
        public static string Read(string section, string key, string def)
        {
            // A new IniFile is opened on every call.
            string path = Il2CppSystem.IO.Path.Combine(MelonLoader.MelonUtils.GameDirectory, "Mods\\PELVAVELConfig.ini");

            var ini = new MelonLoader.IniFile(path);

            return ini.GetString(section, key, def, false);

        }
    }
}
