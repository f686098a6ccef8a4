using System;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Represents the current action for the light preview.
	/// </summary>
	public class CurrentActionZone
	{
		#region Public properties
		/// <summary>
		/// Zone name
		/// </summary>
		public string ZoneName
		{
			get {return _ZoneName;}
		}

		/// <summary>
		/// Current action
		/// </summary>
		public Action CurrentAction
		{
			get {return _CurrentAction;}
			set 
			{
				// A null action throws here. Setting an action resets the frame count and marks
				// the zone as due for processing.
				_CurrentAction = value;
				//Count frames
				CountPreview = _CurrentAction.PreviewFrames;
				//Process time has come
				ProcessNextTime = true;
			}
		}
		#endregion
		#region Private data members
		private string _ZoneName = null;
		private Action _CurrentAction = null;
		#endregion

		#region Public Data Members
		/// <summary>
		/// Indicates wether it is time to process next frame or not
		/// </summary>
		public bool ProcessNextTime = true;
		/// <summary>
		/// Current preview state
		/// </summary>
		public int Index = 0;
		/// <summary>
		/// Numbers of frames for this action
		/// </summary>
		public int CountPreview = 0;
		#endregion

		/// <summary>
		/// Creates a new reference for zone preview
		/// </summary>
		/// <param name="zoneName">Zone name</param>
		/// <param name="action">Action</param>
		/// <param name="index">Current index</param>
		public CurrentActionZone(string zoneName, Action action, int index) 
		{
			//Set values
			CurrentAction = action;
			// CurrentAction is set before the name and index because its setter also resets the
			// preview counters.
			_ZoneName = zoneName;
			Index = index;
		}
	}
}
