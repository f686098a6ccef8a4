using System;
using System.Data;
using System.Collections;
using System.Drawing;

using GarriVel.AlienLights.Data;

namespace GarriVel.AlienLights 
{
	/// <summary>
	/// Represents an action some zone should do.
	/// </summary>
	public class Action
	{
		#region Video timing settings
		//Video time settings
		const int MORPH_SLOW_PREVIEW_TIME = 5000;		//5 sec 
		/// <summary>
		/// Each total preview time is a whole multiple of the frame times below, so the frame count
		/// divides with no remainder.
		/// </summary>
		const int MORPH_FAST_PREVIEW_TIME = 3000;		//3 sec 
		const int PULSE_PREVIEW_TIME = 3000;			//3 sec 
		const int SETCOLOR_PREVIEW_TIME = 3000;			//3 sec

		const int FAST_FRAME_PREVIEW_TIME = 500;		//0.5 sec 
		const int SLOW_FRAME_PREVIEW_TIME = 1000;		//1 sec 
		#endregion

		#region Private data members
		private int _ActionId;
		private Color _Color1;
		private Color _Color2;
		private MotionType _Motion;
		private ActionType _Type;

		private int _TotalPreviewTime=0;
		private int _PreviewFrames=0;
		private int _FramePreviewTime=0;
		#endregion
		#region Public properties
		public int ActionId
		{
			get {return _ActionId;}
			set {_ActionId = value;}
		}

		/// <summary>
		/// Colours are exposed as ARGB integers so they can be stored in the dataset's integer
		/// columns.
		/// </summary>
		public int Color1
		{
			get {return _Color1.ToArgb();}
			set {_Color1 = Color.FromArgb(value);}
		}

		public int Color2
		{
			get {return _Color2.ToArgb();}
			set {_Color2 = Color.FromArgb(value);}
		}

		public MotionType Motion
		{
			get {return _Motion;}
			set 
			{
				// Frame timing depends on both Type and Motion, so it is recomputed whenever
				// either one changes.
				_Motion = value;
				//Calculate preview frames
				CalculateFramesTimes();
			}
		}

		public ActionType Type
		{
			get {return _Type;}
			set 
			{
				_Type = value;
				//Calculate preview frames
				CalculateFramesTimes();
	
			}
		}
		
		/// <summary>
		/// Returns the total time in milliseconds of the effect 
		/// </summary>
		public int TotalPreviewTime
		{
			get {return _TotalPreviewTime;}
		}

		/// <summary>
		/// Returns the number of frames needed to show this effect
		/// </summary>
		public int PreviewFrames 
		{
			get {return _PreviewFrames;}
		}

		/// <summary>
		/// Returns the time a frame should be displayed.
		/// </summary>
		public int FramePreviewTime
		{
			get {return _FramePreviewTime;}
		}
		#endregion

		public enum ActionType {Morph, Pulse, SetColor};
		public enum MotionType { NoMotion, Slow, Fast};

		#region	 Constructors
		/// <summary>
		/// Creates a new empty instance. Can be used for serialization.
		/// </summary>
		public Action() { }

		/// <summary>
		/// Creates a new instance 
		/// </summary>
		/// <param name="id">Action ID</param>
		/// <param name="type">Action type</param>
		/// <param name="color1">Integer representation of Color 1</param>
		/// <param name="color2">Integer representation of Color 2</param>
		/// <param name="motion">Action motion</param>
		public Action(int id, string type, int color1, int color2,string motion):
			this(id, 
				(ActionType)Enum.Parse(typeof(ActionType),type), 
				Color.FromArgb(color1),
				Color.FromArgb(color2),
				(MotionType)Enum.Parse(typeof(MotionType),motion))
		{
		}

		/// <summary>
		/// Creates a new instance
		/// </summary>
		/// <param name="id">Action ID</param>
		/// <param name="color1">Color 1</param>
		/// <param name="color2">Color 2</param>
		/// <param name="type">Action type</param>
		/// <param name="motion">Action motion</param>
		public Action(int id, ActionType type, Color color1, Color color2, MotionType motion)
		{
			_ActionId = id;
			_Color1 = color1;
			_Color2 = color2;
			_Type = type;
			_Motion = motion;
			//Calculate preview frames
			CalculateFramesTimes();
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Sets colors related with this action
		/// </summary>
		/// <param name="clr1">Color 1</param>
		/// <param name="clr2">Color 2</param>
		public void SetColors(Color clr1, Color clr2)
		{
			// Colours do not affect timing, so no frame recount is needed here.
			_Color1 = clr1;
			_Color2 = clr2;
		}
		#endregion

		/// <summary>
		/// Translates the action type and motion to the corresponsing
		/// frame times and frame counting
		/// </summary>
		private void CalculateFramesTimes()
		{
			switch (_Type) 
			{
				case ActionType.Morph:
				{
					//Total time in fast mode = 3 seconds, slow mode = 5 seconds
					_TotalPreviewTime=(_Motion==MotionType.Fast)?MORPH_FAST_PREVIEW_TIME:MORPH_SLOW_PREVIEW_TIME;
					//Frames time
					_FramePreviewTime =(_Motion==MotionType.Fast)?FAST_FRAME_PREVIEW_TIME:SLOW_FRAME_PREVIEW_TIME;
					break;
				}
				case ActionType.Pulse:
				{
					//Total time 
					_TotalPreviewTime =PULSE_PREVIEW_TIME;
					//Frames time
					_FramePreviewTime =(_Motion==MotionType.Fast)?FAST_FRAME_PREVIEW_TIME:SLOW_FRAME_PREVIEW_TIME;
					break;
				}
				case ActionType.SetColor:
				{
					//Total time
					_TotalPreviewTime =SETCOLOR_PREVIEW_TIME;
					//Frames time
					_FramePreviewTime =FAST_FRAME_PREVIEW_TIME;
					break;
				}
			}
			//Calculate frames
			_PreviewFrames =_TotalPreviewTime/_FramePreviewTime;
		}

		/// <summary>
		/// Retrieves the color this action must have in an specified frame of 
		/// the preview cycle. 
		/// </summary>
		/// <param name="iteration">The frame count to check</param>
		/// <returns>The color for the frame</returns>
		public Color GetColorInCurrentTime(int iteration)
		{
			Color retVal=Color.Black;

			switch (_Type) 
			{
					//Morphing, interpolate current color
				case ActionType.Morph:
				{
					//Get color by multiplying the relation between current frame and total by each component
					int R=(int)(_Color1.R + ((_Color2.R-_Color1.R)*((decimal)iteration/(decimal)_PreviewFrames)));
					int G=(int)(_Color1.G + ((_Color2.G-_Color1.G)*((decimal)iteration/(decimal)_PreviewFrames)));
					int B=(int)(_Color1.B + ((_Color2.B-_Color1.B)*((decimal)iteration/(decimal)_PreviewFrames)));
					retVal = Color.FromArgb(R,G,B);
					break;
				}
					//Bypass colors
				case ActionType.Pulse:
				{
					// Even frames show Color1 and odd frames show Color2, so the pulse alternates
					// once per frame.
					if(iteration%2==0) 
						retVal=_Color1;
					else
						retVal=_Color2;
					break;
				}
				case ActionType.SetColor:
				{
					//Always the first color
					retVal=_Color1;
					break;
				}
			}
			return retVal;
		}
	}

	/// <summary>
	/// A typed list of actions
	/// </summary>
	public class Actions : ArrayList 
	{
		#region Copy
		/// <summary>
		/// Loads the actions of a zone from a theme dataset
		/// </summary>
		/// <param name="themeDataset">Theme dataset</param>
		/// <param name="zoneId">Zone ID</param>
		/// <param name="modifiedOnLoad">Set to true if any action was converted while loading</param>
		public void LoadFromDataset(ThemeDataset themeDataset,int zoneId, ref bool modifiedOnLoad)
		{
			string sFilter="Zone_Id = " + zoneId.ToString();
			string sSorting="Action_Id ASC";
			//Datarows array
			ThemeDataset.ActionRow[] _drActions =(ThemeDataset.ActionRow[]) themeDataset.Action.Select(sFilter,sSorting);
			//Iterate thru rows
			foreach (ThemeDataset.ActionRow _actionRow in _drActions)
			{
				//If its slow style then convert to fast (dropping the support) and show info line
				if(_actionRow.Motion.ToLower()=="slow") 
				{
					// The row itself is rewritten, so the dataset now differs from what was loaded
					// and the caller is told through modifiedOnLoad. The message box is shown once
					// for each slow row.
					_actionRow.Motion="Fast";
					modifiedOnLoad = true;					
					string sInfo= LocalizationManager.GetString("SlowActionConvertinInfo","This software version no longer supports slow speed actions. They will be converted to fast speed actions.");
					MsgBox.Show(sInfo,MsgBoxButtons.Ok,MsgBoxIcon.Information);
				}
				//Add action
				this.Add(new Action(_actionRow.Action_Id, _actionRow.Type, _actionRow.Color1,_actionRow.Color2, _actionRow.Motion));
			}
		}

		/// <summary>
		/// Copies the actions of a zone to a theme dataset
		/// </summary>
		/// <param name="themeDataset">Theme dataset</param>
		/// <param name="zoneId">Zone ID</param>
		public bool CopyToDataset(ThemeDataset themeDataset,int zoneId)
		{
			try
			{
				//Row to add
				ThemeDataset.ActionRow _drAction;
				//Loop thru play actions
				foreach (Action _act in this)
				{
					// Action_Id is not set from the action. Any id on the new row comes from the
					// dataset column, and the rows are written in list order.
					_drAction =(ThemeDataset.ActionRow)themeDataset.Action.NewRow();
					_drAction.Motion =_act.Motion.ToString();
					_drAction.Type =_act.Type.ToString();
					_drAction.Zone_Id =zoneId;
					_drAction.Color2 =_act.Color2;
					_drAction.Color1 =_act.Color1;
					themeDataset.Action.Rows.Add(_drAction);
				}
				return true;
			}	
			catch(Exception ecx)
			{
				// Any failure partway through leaves the rows added so far in the dataset.
				MsgBox.Show(ecx.Message);
				return false;
			}
		}
		#endregion
	}
}
