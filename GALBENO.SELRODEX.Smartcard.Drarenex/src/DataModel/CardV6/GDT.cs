/*
 * Holds two hex APDU command strings as public constants; the class has no state or behavior.
 */
using System;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV6
{

    public class GDT
    {
        public const String SELECT_SELRODEX_APPLET = "00A404000DD4990000010101000100000001";

        public const String SELECT_GDT_DF = "00A4000C020201";

        public GDT()
        {
        }
    }

}
