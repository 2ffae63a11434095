using System;

namespace TalraRo.TableXplorer.Common.Interop
{
    /// <summary>
    /// Values combine as bit flags and are passed to the shell progress dialog as a single uint, so
    /// each must keep its distinct bit.
    /// </summary>
    [Flags]
    enum PROGDLG : uint
    {
        PROGDLG_NORMAL = 0x0,
        PROGDLG_MODAL = 0x1,
        PROGDLG_AUTOTIME = 0x2,
        PROGDLG_NOTIME = 0x4,
        PROGDLG_NOMINIMIZE = 0x8,
        PROGDLG_NOPROGRESSBAR = 0x10,
        PROGDLG_MARQUEEPROGRESS = 0x20,
        PROGDLG_NOCANCEL = 0x40,

        /// <summary>
        /// The OPPROGDLG values share this enum with the PROGDLG values, so their bits must not
        /// overlap with the ones above.
        /// </summary>
        OPPROGDLG_ENABLEPAUSE = 0x80,
        OPPROGDLG_ALLOWUNDO = 0x00000100,
        OPPROGDLG_DONTDISPLAYSOURCEPATH = 0x00000200,
        OPPROGDLG_DONTDISPLAYDESTPATH = 0x00000400,
    }

    /// <summary>
    /// Provides values to indicate custom buttons presented by the TaskDialog.
    /// </summary>
    [Flags]
    public enum TaskDialogStandardButton
    {
        /// <summary>
        /// None is zero so that an empty combination of buttons tests false against every flag.
        /// </summary>
        None = 0,

        /// <summary>
        /// The TaskDialog will display the Ok command button.
        /// </summary>
        Ok = 0x00000001,

        /// <summary>
        /// The TaskDialog will display the Yes command button.
        /// </summary>
        Yes = 0x00000002,

        /// <summary>
        /// The TaskDialog will display the No command button.
        /// </summary>
        No = 0x00000004,

        /// <summary>
        /// The TaskDialog will display the Cancel command button.
        /// </summary>
        Cancel = 0x00000008,

        /// <summary>
        /// The TaskDialog will display the Retry command button.
        /// </summary>
        Retry = 0x00000010,

        /// <summary>
        /// The TaskDialog will display the Close command button.
        /// </summary>
        Close = 0x00000020,
    }

    /// <summary>
    /// Provides values to indicate the progress bar state in the TaskDialog footer.
    /// </summary>
    public enum TaskDialogProgressBarState
    {
        /// <summary>
        /// No progress bar.
        /// </summary>
        None = 0,

        /// <summary>
        /// Normal progress bar.
        /// </summary>
        Normal = 1,

        /// <summary>
        /// An error occurred.
        /// </summary>
        Error = 2,

        /// <summary>
        /// The operation was paused.
        /// </summary>
        Paused = 3,

        /// <summary>
        /// Indicates progress without specific state.
        /// </summary>
        Marquee = 4,
    }

    /// <summary>
    /// Provides values to indicate where the TaskDialog's expanded detail should be placed.
    /// </summary>
    public enum TaskDialogExpandedDetailsLocation
    {
        /// <summary>
        /// The expanded detail text will be hidden.
        /// </summary>
        Hide = 0,

        /// <summary>
        /// The expanded detail text will be placed in the main TaskDialog pane.
        /// </summary>
        ExpandContent = 1,

        /// <summary>
        /// The expanded detail text will be placed in the TaskDialog footer pane.
        /// </summary>
        ExpandFooter = 2
    }

    /// <summary>
    /// Provides values to indicate the TaskDialog's standard icon.
    /// </summary>
    public enum TaskDialogStandardIcon
    {
        None = 0,

        /// <summary>
        /// These large values are native stock icon identifiers, not sequential indexes, so they
        /// must not be renumbered or reordered.
        /// </summary>
        Warning = 0xFFFF,
        Error = 0xFFFE,
        Information = 0xFFFD,
        Shield = 0xFFFC,
        /// <summary>
        /// Question breaks the 0xFFFx pattern on purpose, and its value must stay exactly as it is
        /// for the native dialog.
        /// </summary>
        Question = 0x7F02,
    }

    /// <summary>
    /// Provides values to indicate the TaskDialog's startup location.
    /// </summary>
    public enum TaskDialogStartupLocation
    {
        /// <summary>
        /// The TaskDialog will be placed in the center of the screen.
        /// </summary>
        CenterScreen = 0,

        /// <summary>
        /// The TaskDialog will be placed in the center of the parent dialog.
        /// </summary>
        CenterOwner = 1
    }
}
