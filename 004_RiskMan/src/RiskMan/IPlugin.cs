/*
 * Finds plugins as classes implementing IPlugin in the DLLs of one folder. Load creates one
 * instance of each concrete class through its parameterless constructor and returns them, leaving
 * Initialize and Dispose to the caller. A missing folder gives an empty list. A file that fails to
 * load or construct is logged and skipped, and the remaining files are still tried.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace RiskMan
{
    /// <summary>
    /// Плагин риск менеджера: Initialize получает главное окно и добавляет пункт в меню AddPlugins
    /// </summary>
    public interface IPlugin
    {
        string Name { get; }
        Version Version { get; }
        string Description { get; }
        void Initialize(object MainContainer);
        void Dispose();
    }

    /// <summary>
    /// Загрузка плагинов из сборок папки Plugins
    /// </summary>
    public static class PluginLoader
    {
        public static List<IPlugin> Load(string folder)
        {
            var plugins = new List<IPlugin>();
            if (!Directory.Exists(folder))
                return plugins;
            foreach (var file in Directory.GetFiles(folder, "*.dll"))
            {
                try
                {
                    Type[] types;
                    try
                    {
                        types = Assembly.LoadFrom(file).GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        // When only some types load, the rest are still used. Entries that failed
                        // are null, which is why nulls are filtered below.
                        types = ex.Types;
                    }
                    // Interfaces and abstract classes are skipped. A class without a public
                    // parameterless constructor throws here, and that exception goes to the catch
                    // below, which logs the file.
                    plugins.AddRange(types.Where(t => t != null && typeof(IPlugin).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
                        .Select(t => (IPlugin)Activator.CreateInstance(t)));
                }
                catch (Exception ex)
                {
                    Config.cfg.SetLog("Плагин " + file + " не загружен: " + ex.Message, typeof(PluginLoader), null);
                }
            }
            return plugins;
        }
    }
}
