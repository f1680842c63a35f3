/*
 * Base for card readers: subclasses implement the three read entry points, callers set the boolean
 * flags to choose which sections to include, and subclasses can call the reflection helper to copy
 * a data object's string properties into the result's miscellaneous text map. The helper keeps
 * entries already present, so call order decides which value wins for a shared property name.
 */
using GALBENO.SELRODEX.Smartcard.Drarenex;
using GALBENO.SELRODEX.Smartcard.Data;
using GALBENO.SELRODEX.Smartcard.DataModel.CardV6;
using log4net;
using PCSC.Iso7816;
using System;

namespace GALBENO.SELRODEX.Smartcard.Drarenex
{
    public abstract class CardAgentM5
    {
        private static readonly ILog LOGGER = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public abstract ISmartcardData ReadEstablishedCard(IIsoReader isoReader, String identifiedATRString);

        public abstract ISmartcardData ReadEstablishedCard(IIsoReader isoReader);

        public abstract ISmartcardData ReadInsertedCard();

        #region Properties "Flags" utilized to indicate wether to use certain methods

        public bool IsIncludeEmploymentInfo { get; set; }

        public bool IsIncludeAddress { get; set; }

        public bool IsIncludeHealth { get; set; }

        public bool IsIncludeImmigrationInfo { get; set; }

        public bool IsIncludePersonInfo { get; set; }

        public bool IsIncludePhoto { get; set; }

        public bool IsIncludeSigature { get; set; }

        public bool IsIncludeTrafficInfo { get; set; }

        // flag to indicate whether to print health information (disability related)
        public bool IsIncludeHealthInfo { get; set; }

        public bool IsIncludeBiometricSupportInfo { get; set; }
        #endregion

        /// <summary>
        /// Walks every public property of obj's runtime type and adds each non-virtual one to
        /// MiscellaneousTextData, keyed by property name.
        /// </summary>
        protected void GetAddlPropretiesUsingReflection(Object obj, SmartcardData smartcardData)
        {
            System.Reflection.PropertyInfo[] properties = obj.GetType().GetProperties();
            foreach (System.Reflection.PropertyInfo propertyInfo in properties)
            {
                if (propertyInfo.GetGetMethod().IsVirtual)
                    continue;
                object propValue = propertyInfo.GetValue(obj);
                // An existing key is left unchanged, which also keeps Add from throwing on a
                // duplicate name.
                if (!(smartcardData.MiscellaneousTextData.ContainsKey(propertyInfo.Name)))
                {
                    if (typeof(String).Equals(propValue.GetType()))
                    {
                        // Trailing NUL characters are stripped, so "AB\0\0" is stored as "AB".
                        propValue = (propValue as String).TrimEnd(new char[] { (char)0 });
                    }
                    // A non-string value becomes null through the as cast.
                    smartcardData.MiscellaneousTextData.Add(propertyInfo.Name, propValue as String);
                }

            }
        }


    }
}
