namespace RackLog.Utility.Helpers
{
    public static class ImageConstants
    {
        /// <summary>
        /// The fields are static readonly rather than const, so callers read the value from this
        /// class at run time instead of getting a copy fixed when they compile. Renaming an icon
        /// file means changing only its string here, and that string has to match the embedded
        /// resource name.
        /// </summary>
        public static readonly string AddIcon = "resource://RackLog.Resources.add.svg";

        public static readonly string BackIcon = "resource://RackLog.Resources.back.svg";

        public static readonly string CalendarIcon = "resource://RackLog.Resources.calendar.svg";

        public static readonly string CameraIcon = "resource://RackLog.Resources.camera.svg";

        public static readonly string CapturedIcon = "resource://RackLog.Resources.captured.svg";

        public static readonly string CloseIcon = "resource://RackLog.Resources.close.svg";

        /// <summary>
        /// Field names and file names differ here: CheckIcon points to crosscheck.svg and
        /// UncheckIcon below points to circleuncheck.svg, so search by file name when tracing an
        /// icon.
        /// </summary>
        public static readonly string CheckIcon = "resource://RackLog.Resources.crosscheck.svg";

        public static readonly string DropdownIcon = "resource://RackLog.Resources.dropdown.svg";

        public static readonly string FlagIcon = "resource://RackLog.Resources.flag.svg";

        public static readonly string UncheckIcon = "resource://RackLog.Resources.circleuncheck.svg";

        public static readonly string InfoIcon = "resource://RackLog.Resources.info.svg";

        public static readonly string PdfIcon = "resource://RackLog.Resources.pdf.svg";

        /// <summary>
        /// The active and inactive pairs here and below give two images for the same item, one for
        /// each selection state.
        /// </summary>
        public static readonly string LeftChevronActiveIcon = "resource://RackLog.Resources.leftchevron_active.svg";

        public static readonly string RightChevronActiveIcon = "resource://RackLog.Resources.rightchevron_active.svg";

        public static readonly string RightChevronIcon = "resource://RackLog.Resources.rightchevron.svg";

        public static readonly string HomeActiveIcon = "resource://RackLog.Resources.home_active.svg";

        public static readonly string HomeInactiveIcon = "resource://RackLog.Resources.home_inactive.svg";

        public static readonly string SettingsActiveIcon = "resource://RackLog.Resources.settings_active.svg";

        public static readonly string SettingsInactiveIcon = "resource://RackLog.Resources.settings_inactive.svg";

        public static readonly string SearchActiveIcon = "resource://RackLog.Resources.search_active.svg";

        public static readonly string SearchInactiveIcon = "resource://RackLog.Resources.search_inactive.svg";

        public static readonly string HelpActiveIcon = "resource://RackLog.Resources.help_active.svg";

        public static readonly string HelpInactiveIcon = "resource://RackLog.Resources.help_inactive.svg";

        public static readonly string TrashIcon = "resource://RackLog.Resources.trash.svg";

        public static readonly string ShareIcon = "resource://RackLog.Resources.share.svg";

    }
}
