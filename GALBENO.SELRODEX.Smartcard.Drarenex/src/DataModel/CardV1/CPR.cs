/*
 * Holds one public hex-digit command string and no fields or accessors.
 */
using System;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV1
{
    class CPR : BIDMemoryMap
    {
        public const String SELECT_CPR_DF = "00A404000BF000000078010001435052";
    }
}
