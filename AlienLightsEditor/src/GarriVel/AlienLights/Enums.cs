/*
 * Declares the callback signatures and option lists shared across the editor: callbacks for data
 * changes (with a force flag), percent updates and zone removal or renaming, plus choices for
 * working mode, message box buttons and icons, alignment and language.
 */
namespace GarriVel.AlienLights
{
    #region Delegates

    public delegate void DataModifiedHandler(bool force);

    public delegate void SetPercentValueDelegate(decimal percent);

    public delegate void ZoneRemovedHandler();

    public delegate void ZoneChangedHandler(string zoneName);

    #endregion

    public enum WorkingMode
    {
        Basic,
        Advanced
    }
    public enum MsgBoxButtons
    {
        Ok,
        OkCancel,
        RetryCancel,
        YesNo
    }
    public enum MsgBoxIcon
    {
        Error,
        Exclamation,
        Information,
        Question
    }
    public enum HotSpotAlignment
    {
        Left,
        Right,
        Center
    }
    public enum Languages
    {
        English,
        French,
        German
    }
}
