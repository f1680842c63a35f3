using log4net;
using log4net.Config;
using System;
using System.IO;
using System.Reflection;

namespace GALBENO.SELRODEX.Smartcard.SharedLogger
{
    public static class LogFactory
    {
        public static string ConfigFileName = @"\GALBENO.SELRODEX.Smartcard.IDCardManager.log4net";

        public static void SetConfigFileName(string fileName)
        {
            LoadConfig(fileName);
        }

        public static ILog GetLogger(Type type)
        {
            // Configuration is loaded only while no logger exists yet, so later calls skip
            // reloading.
            if (LogManager.GetCurrentLoggers().Length == 0)
            {
                LoadConfig(ConfigFileName);
            }
            return LogManager.GetLogger(type);
        }

        public static void LoadConfig(string configFileName)
        {
            var assemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // A leading backslash on the file name, as the default has, is dropped before the
            // join, so the path resolves on every platform.
            var fileName = Path.Combine(assemblyFolder, configFileName.TrimStart('\\'));
            FileInfo fileInfo = new FileInfo(fileName);
            XmlConfigurator.ConfigureAndWatch(fileInfo);
        }
    }
}
