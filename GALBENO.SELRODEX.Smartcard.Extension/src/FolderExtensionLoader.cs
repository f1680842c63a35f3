/*
 * Scans the subfolders of a base folder for assembly files that match a pattern, loads each one,
 * and creates an instance of the first public class in it that implements the requested interface.
 * GetPlugins walks the folders and collects the instances. loadExtension handles a single file and
 * turns any load or construction failure into a logged warning and a null result, so one bad file
 * does not stop the scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.IO;
using System.Reflection;
using GALBENO.SELRODEX.Smartcard.SharedLogger;

namespace GALBENO.SELRODEX.Smartcard.Extension
{
    public class FolderExtensionLoader
    {
        private static readonly ILog log = LogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This is read once, when the class is initialised, so a log level changed later does not
        /// change which debug messages get built.
        /// </summary>
        private static readonly bool isDebugEnabled = log.IsDebugEnabled;

        public static List<T> GetPlugins<T>(string baseFolder, string searchPattern, bool isSearchRecursive)
        {
            List<T> objList = new List<T>();
            log.DebugFormat("Getting Plug-ins from folder {0},Search Pattern={1},IsRecursive=[{2}]",
                    baseFolder, searchPattern, isSearchRecursive);
            // Only the immediate subfolders are searched; files sitting directly in baseFolder are
            // not. If baseFolder does not exist, this call throws to the caller.
            string[] directories = Directory.GetDirectories(baseFolder);
            string[] files;
            foreach (string folder in directories)
            {

                files = Directory.GetFiles(folder, searchPattern);
                if (isDebugEnabled)
                {
                    log.DebugFormat("Got Files=[{0}]", string.Join(",", files));
                }
                foreach (string file in files)
                {
                    object extension = loadExtension<T>(file);
                    if (extension != null)
                    {
                        // The cast holds because loadExtension only returns instances whose class
                        // lists T among its interfaces.
                        T plugin = (T)extension;
                        objList.Add(plugin);
                        log.DebugFormat("Extension Name={0}", plugin.GetType().FullName);
                    }
                }
            }

            return objList;
        }

        /// <summary>
        /// Returns at most one instance per file: the first matching class in GetTypes order, or
        /// null if no class matches.
        /// </summary>
        private static object loadExtension<T>(string file)
        {
            try
            {
                Assembly extensionLib = Assembly.LoadFrom(file);
                if (extensionLib == null) return null;
                if (isDebugEnabled)
                {
                    log.DebugFormat("Loading assembly, Name={0}", extensionLib.FullName);
                }
                Type[] types = extensionLib.GetTypes();
                foreach (Type type in types)
                {
                    if (type.IsClass && (!type.IsNotPublic))
                    {
                        // inspect the types
                        Type[] interfaces = type.GetInterfaces();
                        // This matches only when T is an interface the class implements, directly
                        // or through inheritance; a class that merely derives from a base class T
                        // is not matched.
                        if (interfaces.Contains(typeof(T)))
                        {
                            //Extension type Found.
                            object plugin = Activator.CreateInstance(type);
                            log.InfoFormat("Plug-in Loaded successfully. Name=[{0}]", extensionLib.FullName);
                            return plugin;
                        }
                        else
                        {
                            log.InfoFormat("DLL does not contain Type=[{0}-{1}]", type, extensionLib.FullName);
                        }
                    }
                    else
                    {
                        log.DebugFormat("Type Name={0}-{1}", type.IsClass, type.IsNotPublic);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures in loading the file, resolving its types or constructing the plugin,
                // such as a class with no public parameterless constructor, end up here, so the
                // file is skipped.
                log.WarnFormat("ExtensionLoadingException with FileName={0} error={1}", file, e);
            }
            return null;
        }
    }
}
