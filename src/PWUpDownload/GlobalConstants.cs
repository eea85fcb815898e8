namespace PWUpDownload
{
    /// <summary>
    /// Lists global constants.
    /// </summary>
    internal struct GlobalConstants
    {
        #region registry paths
        /// <summary>
        /// Identifier for registry access (CurrentUser)
        /// </summary>
        public const string CREG_QUANEVEL = @"Software\QuaneVel\QuaneVel 4.0\";
        /// <summary>
        /// Appended to CREG_QUANEVEL to form the current user settings path.
        /// </summary>
        public const string CSETTINGS = @"Settings";
        public const string CWINDOWS = @"Windows";

        /// <summary>Class UID of QuaneVel base addin</summary>
        public const string CCLASSUUID_AddinBase = "{A42BF6D6-B81F-4afc-AA1E-E57B848CBC79}";
        /// <summary>Class UID of PWUpDownload addin</summary>
        public const string CCLASSUUID_ctrlAbout = "{687F5D98-3D8D-40b8-9E32-D690E1BF1438}";

        /// <summary>PWUpDownload version (Major.Minor.Build.Revision)</summary>
        /// <remarks>
        ///		Major = Differs between full QuaneVel 3.0 and QuaneVel 2.x
        ///		Minor = New functions or releases
        ///		Build = modified and tested after a new release
        ///		Revision = QuaneVel Warehouse-intern build number
        /// </remarks>
        public const string CVERSION = "3.5.0.16";

        /// <summary>Connect nodefunction UID</summary>
        public const string CCONNECTFUNCTION = "Connect Nodefunction";
        /// <summary>Disconnect nodefunction UID</summary>
        public const string CDISCONNECTFUNCTION = "Disconnect Nodefunction";
        /// <summary>Download nodefunction UID</summary>
        public const string CDOWNLOADFUNCTION = "Download Nodefunction";
        /// <summary>Upload nodefunction UID</summary>
        public const string CUPLOADFUNCTION = "Upload Nodefunction";

        /// <summary>Registry path to PWUpDownload parameters</summary>
        public const string CREG_PATH_CURRENTUSER_SETTINGS = CREG_QUANEVEL + CSETTINGS;
        /// <summary>Sets sortcolumn for each grid</summary>
        public const string CREG_COL_SORT = "ColSort";
        /// <summary>Sorting direction for each grid</summary>
        public const string CREG_COL_SORT_ORDER = "ColSortOrder";

        /// <summary>
        /// Registry value names for stored grid column width and window bounds.
        /// </summary>
        public const string CREG_COLWIDTH = "ColWidth";
        public const string CREG_POSITION_X = "Position_X";
        public const string CREG_POSITION_Y = "Position_Y";
        public const string CREG_WIDTH = "Width";
        public const string CREG_HEIGHT = "Height";

        /// <summary>GridId for protocol grid</summary>
        public const string CUUID_FlexGridProtocols = "{8E89ECF6-30DC-4546-98C6-F1CC3160A87B}";
        /// <summary>GridId for project node grid</summary>
        public const string CUUID_FlexGridTree = "{CF53A832-AB1D-40ff-9FA1-E126755C221C}";
        /// <summary>Path to QuaneVel local machine registry entries</summary>
        public const string CREG_PATH_HKEYLOCALMACHINE = CREG_QUANEVEL + CPWADDIN;

        /// <summary>
        /// Key for QuaneVel addin registration, relative under HKEY_LOCAL_MACHINE
        /// </summary>
        public const string CPWADDIN = "PWADDIN";
        #endregion

        #region PWUD specific messages
        /// <summary>
        /// Debug log text for subscribing and unsubscribing to project events.
        /// </summary>
        public const string NodeFunctionRegisteredText = "UpDownloadManager: +REGISTERED node function on project events.";
        public const string NodeFunctionUnregisteredText = "UpDownloadManager: -UNREGISTERED node function from project events.";
        #endregion
    }
}
