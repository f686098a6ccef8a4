/*
 * Keeps the zone buttons in order and tracks which one is active. Each button's selection event
 * goes to the handler overload of SetActiveButtonZone, which records the sender as active, clears
 * the previous button and raises ActiveZoneChanged with its zone name. While AllSelected is true,
 * the handler leaves the active button alone, so selecting the whole group never moves it.
 */
using System;
using System.Collections;

namespace GarriVel.AlienLights
{
	
    public class ImageButtonZoneList : ArrayList
	{

        #region Events Managment

        /// <summary>
        /// Receives the zone name of the newly active button.
        /// </summary>
        public delegate void ActiveZoneChangedHandler( string zoneName);
        public event ActiveZoneChangedHandler ActiveZoneChanged = null;

        #endregion

        #region Public Properties

        public ImageButtonZone ActiveZone
        {
            get { return this._activeButton; }
        }

        public bool AllSelected
        {
            get {return this._allSelected;}
            set {this._allSelected = value;}
        }

        #endregion

        #region Private Members

        private ImageButtonZone _activeButton = null;
        private bool _allSelected = false;

        #endregion
		
        #region Public Methods

        /// <summary>
        /// Only a selection is handled, not a deselection. In all-selected mode the earlier active
        /// button keeps its flag and no event is raised.
        /// </summary>
        internal void SetActiveButtonZone (Object sender, ButtonSelectedEventArg arg)
        {
            if (arg.Selected == true)
            {
                if (this._activeButton != null && AllSelected == false)
                {
                    this._activeButton.Selected = false;
                }

                if (AllSelected == false)
                {
                    this._activeButton = (ImageButtonZone) sender;
                    if (this.ActiveZoneChanged != null)
                        this.ActiveZoneChanged(this._activeButton.ZoneName);
                }
            }
        }
        
        /// <summary>
        /// Only sets the button's Selected flag; the active record changes only when the handler
        /// overload above runs.
        /// </summary>
        public void SetActiveButtonZone(ImageButtonZone buttonZone)
        {
            buttonZone.Selected = true;
        }

        public void SetActiveButtonZone(string zoneName)
        {
            ImageButtonZone button = FindButtonZone(zoneName);
            if (button != null)
                SetActiveButtonZone( button);
        }

        /// <summary>
        /// The active button is skipped in both loops, so selecting all and deselecting all leave
        /// its own state as it was.
        /// </summary>
        public void SelectAllButtonZones()
        {
            foreach (ImageButtonZone button in this)
            {
                if (button != this._activeButton)
                    button.Selected = true;
            }
        }

        public void DeselectAllButtonZones()
        {
            foreach (ImageButtonZone button in this)
            {
                if (button != this._activeButton)
                    button.Selected = false;
            }
        }

        /// <summary>
        /// Scans in order and returns the first button whose ZoneName equals the name, or null when
        /// none matches; later duplicates are never found.
        /// </summary>
        private ImageButtonZone FindButtonZone( string name)
        {
            ImageButtonZone zone = null;

            bool found = false;
            int index = 0;

            while (!found && (index < this.Count))
            {
                if (((ImageButtonZone)this[index]).ZoneName == name)
                {
                    zone = (ImageButtonZone)this[index];
                    found = true;
                }
                else
                    index++;
            }
            return zone;
        }

        /// <summary>
        /// Drops the active reference along with the items, so ActiveZone never points at a button
        /// that is no longer in the list.
        /// </summary>
        public override void Clear()
        {
            this._activeButton = null;
            base.Clear();
        }

        #endregion
    }
}
