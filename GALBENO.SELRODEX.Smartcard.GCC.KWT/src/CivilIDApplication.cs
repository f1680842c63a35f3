using System;

namespace KW.MIVAVEL.KuwaitIDCard
{
    /// <summary>
    /// Represents the Civil ID Application Data groups (DG 0201, 0202, 0203, and 0204).
    /// </summary>
    public class CivilIDApplication
    {
        /// <summary>
        /// Returns the Application Version Data Group (DG 0201).
        /// </summary>
        public ApplicationVersionDG ApplicationVersion
        {
            get
            {
                return _ApplicationVersion;
            }
            internal set
            {
                _ApplicationVersion = value;
            }
        }
        /// <summary>
        /// Returns the Civil Info Data Group (DG 0202).
        /// </summary>
        public CivilInfoDG CivilInfo
        {
            get
            {
                return _CivilInfo;
            }
            internal set
            {
                _CivilInfo = value;
            }
        }
        /// <summary>
        /// Returns the Contact Info Data Group (DG 0203).
        /// </summary>
        public ContactInfoDG ContactInfo
        {
            get
            {
                return _ContactInfo;
            }
            internal set
            {
                _ContactInfo = value;
            }
        }
        /// <summary>
        /// Returns the Photo Data Group (DG 0204).
        /// </summary>
        public PhotoDG Photo
        {
            get
            {
                return _Photo;
            }
            internal set
            {
                _Photo = value;
            }
        }
        private ApplicationVersionDG _ApplicationVersion = new ApplicationVersionDG();
        private CivilInfoDG _CivilInfo = new CivilInfoDG();
        private ContactInfoDG _ContactInfo = new ContactInfoDG();
        private PhotoDG _Photo = new PhotoDG();

        public CivilIDApplication() { }
    }
}
