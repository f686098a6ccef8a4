namespace GarriVel.AlienLights.CustomAutoScrollPanel
{
    #region Win API
    #region Win API Structures and Enums
    /// <summary>
    /// Values to indicate mask to use when working with ScrollBar.
    /// </summary>
    public enum ScrollInfoMask : int
    {
        /// <summary>
        /// The nMin and nMax members contain valid information.
        /// </summary>
        SIF_RANGE = 0x0001,

        /// <summary>
        /// The nPage member contains valid information. 
        /// </summary>
        SIF_PAGE = 0x0002,

        /// <summary>
        /// The nPos member contains valid information.
        /// </summary>
        SIF_POS = 0x0004,

        /// <summary>
        /// Win32 flag that disables the scroll bar instead of hiding it when the new parameters
        /// make it unnecessary. It is not part of SIF_ALL, so it must be added explicitly.
        /// </summary>
        SIF_DISABLENOSCROLL = 0x0008,

        /// <summary>
        /// The nTrackPos member contains valid information. The application 
        /// cannot set the tracking position. 
        /// </summary>
        SIF_TRACKPOS = 0x0010,

        /// <summary>
        /// Quick and easy way combines the SIF_RANGE, SIF_PAGE, SIF_POS and
        /// SIF_TRACKPOS flags to simplify use in code for getting all
        /// parameters.
        /// </summary>
        SIF_ALL = (SIF_RANGE |
                   SIF_PAGE |
                   SIF_POS |
                   SIF_TRACKPOS)
    }

    /// <summary>
    /// Values to indicate which scrollbar to set.
    /// </summary>
    public enum ScrollBarDirection : int
    {
        /// <summary>
        /// Horizontal scrollbar.
        /// </summary>
        SB_HORZ = 0,

        /// <summary>
        /// Vertical scrollbar.
        /// </summary>
        SB_VERT = 1
    }
    #endregion
    #endregion
}
