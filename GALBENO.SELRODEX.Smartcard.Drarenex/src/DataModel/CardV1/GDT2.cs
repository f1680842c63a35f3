/*
 * Only sizes a 3-byte buffer and sets its select command; defines no field getters.
 */
namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV1
{
    class GDT2 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020001";

        public GDT2()
        {
            EFSize = 3;

            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }
    }
}
