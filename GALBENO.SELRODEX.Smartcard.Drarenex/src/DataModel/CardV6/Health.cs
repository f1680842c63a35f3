using log4net;
using System.Collections.Generic;
using System.Reflection;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV6
{
    /// <summary>
    /// Holds the directory and file identifiers for the health data; the tags dictionary starts
    /// empty and is filled by no code here.
    /// </summary>
    public class Health : BIDMemoryMap
    {
        public const string HEALTH_DF_ID = "7000";
        public const string EF_ID = "7001";
        private Dictionary<string, string> tags = new Dictionary<string, string>();

        public Health()
        {

        }

        private static readonly ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
