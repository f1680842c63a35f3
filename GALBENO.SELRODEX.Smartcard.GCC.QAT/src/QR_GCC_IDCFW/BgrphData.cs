namespace QR_GCC_IDCFW
{
    /// <summary>
    /// Plain holder of the decoded card fields; every value arrives already converted to a string,
    /// and any field may be null when its tag was absent or unreadable.
    /// </summary>
    public class BgrphData
    {
        /// <summary>
        /// Name of cardholder in aribic
        /// </summary>
        public string Name_Ar;
        /// <summary>
        /// Name of cardholder in english
        /// </summary>
        public string Name_En;
        /// <summary>
        /// Nationality of cardholder in aribic
        /// </summary>
        public string Nationality_Ar;
        /// <summary>
        /// Nationality of cardholder in english
        /// </summary>
        public string Nationality_En;
        /// <summary>
        /// cardholder's sex in english
        /// </summary>
        public string Sex;
        /// <summary>
        /// date of expiry
        /// </summary>
        public string DateOfExpiry;
        /// <summary>
        /// date of birth
        /// </summary>
        public string DateOfBirth;
        /// <summary>
        /// cardholder's place of birht in aribc
        /// </summary>
        public string PlaceOfBirth_Ar ;
        /// <summary>
        /// cardholder's place of birth in english
        /// </summary>
        public string PlaceOfBirth_En ;
        /// <summary>
        /// cardholder's qatari identity in english
        /// </summary>
        public string QID_En;
        /// <summary>
        /// card serial number
        /// </summary>
        public string CSN;

        /// <summary>
        /// Parameter order differs from the field declaration order, so callers must match this
        /// signature, not the field list, or values land in the wrong fields.
        /// </summary>
        public BgrphData(string QID_En, string CSN, string Name_Ar, string Name_En, string Nationality_Ar, string Nationality_En, string DateOfExpiry, string DateOfBirth, string PlaceOfBirth_Ar, string PlaceOfBirth_En, string Sex)
        {
            this.QID_En = QID_En;
            this.CSN = CSN;
            this.Name_Ar = Name_Ar;
            this.Name_En = Name_En;
            this.Nationality_Ar = Nationality_Ar;
            this.Nationality_En = Nationality_En;
            this.DateOfExpiry = DateOfExpiry;
            this.DateOfBirth = DateOfBirth;
            this.PlaceOfBirth_Ar = PlaceOfBirth_Ar;
            this.PlaceOfBirth_En = PlaceOfBirth_En;
            this.Sex = Sex;
        }


    }
}
