/*
 * Maps each ribbon command name to a fixed integer, and every value below is distinct, so casting
 * a number to this enum matches at most one command; indented members are sub-items whose numbers
 * build on a parent's digits.
 */
namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal enum RibbonCommandKind
    {
        /// <summary>
        /// Stands apart from the 2000–2063 block used by the other top-level members, so new values
        /// must avoid it as well.
        /// </summary>
        cmdButtonUploadGroup = 1506,
        cmdButtonPaste = 2000,
        cmdButtonCopy = 2001,
        cmdButtonCut = 2002,
        cmdButtonCopyPath = 2003,
        cmdButtonProperties = 2004,
        cmdButtonDownload = 2005,
        cmdButtonUpload = 2006,
        cmdButtonDelete = 2007,
        cmdButtonRename = 2008,
        cmdButtonNew = 2009,
        cmdButtonNewContainer = 2010,
        cmdButtonNewFolder = 2011,
        cmdButtonRefresh = 2012,
        cmdButtonFavorites = 2013,
        cmdButtonSortBy = 2014,
            /// <summary>
            /// Sort sub-items append one digit to the parent's 2014, giving 20142 to 20151; 20146
            /// and 20149 are left unused.
            /// </summary>
            cmdButtonSortByName = 20142,
            cmdButtonSortByDateModified = 20143,
            cmdButtonSortBySize = 20144,
            cmdButtonSortByType = 20145,
            cmdButtonSortAscending = 20147,
            cmdButtonSortDescending = 20148,
            cmdButtonSortNaturalMethod = 20150,
            cmdButtonSortAlphabeticalMethod = 20151,
        cmdButtonLayout = 2020,
            /// <summary>
            /// Layout sub-items instead take the next integers after their parent's 2020, so they
            /// stay four digits long.
            /// </summary>
            cmdButtonLayoutLargeIcons = 2021,
            cmdButtonLayoutSmallIcons = 2022,
            cmdButtonLayoutList = 2023,
            cmdButtonLayoutDetails = 2024,
        cmdButtonAccounts = 2030,
        cmdButtonAttributes = 2031,
        cmdButtonContentTypes = 2032,
        cmdButtonCacheControl = 2033,
        cmdButtonConfig = 2034,
        cmdButtonConfigImport = 2035,
        cmdButtonConfigExport = 2036,
        cmdButtonSearch = 2037,
        cmdButtonReport = 2038,
        cmdButtonBack = 2040,
        cmdButtonForward = 2041,
        cmdButtonUp = 2042,
        cmdButtonSendFeedback = 2050,
        cmdButtonHelp = 2051,
        cmdButtonAbout = 2052,
        cmdButtonClose = 2053,
        cmdButtonShowHide = 2054,
        cmdButtonPreview = 2055,
        cmdButtonUpdate = 2056,
        cmdButtonPreferences = 2057,
        cmdButtonThumbnails = 2058,
        cmdButtonHidden = 2059,
            /// <summary>
            /// These extend the upload parent's 2006 with two more digits even though they are
            /// listed after cmdButtonHidden; 20061 differs from cmdButtonUploadFiles (2061) only by
            /// that extra zero.
            /// </summary>
            cmdButtonUploadBlockBlob = 20061,
            cmdButtonUploadPageBlob = 20062,
            cmdButtonUploadFolder = 20063,
        cmdButtonLog = 2060,
        cmdButtonUploadFiles = 2061,
        cmdButtonNewBucket = 2062,
        cmdButtonNewShare = 2063
    };
}
