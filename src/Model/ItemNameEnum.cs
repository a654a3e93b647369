namespace NORROLIO.Model
{
    /// <summary>
    /// The values are implicit, 0 to 4 in declared order, so reordering the members changes their
    /// numbers.
    /// </summary>
    public enum ItemNameEnum
    {
        /// <summary>
        /// Fingerprint enroll
        /// </summary>
        FingerprintEnroll,

        /// <summary>
        /// Automatic password
        /// </summary>
        Automaticpassword,

        /// <summary>
        /// Fingerprint management
        /// </summary>
        FingerprintManagement,

        /// <summary>
        /// Import and Export fingerprint 
        /// </summary>
        ImportExport,

        /// <summary>
        /// System setting
        /// </summary>
        Setting
    };
}
