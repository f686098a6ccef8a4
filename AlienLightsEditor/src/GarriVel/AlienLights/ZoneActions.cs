using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GarriVel.AlienLights.CustomAutoScrollPanel;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// One zone's row in the Advanced mode panels: the zone button with its Loop box in the zones
	/// panel, and the buttons of the zone's actions in the actions panel, three to a row. The
	/// action buttons show the zone's own Action objects, so an edited action is edited in the
	/// theme.
	/// </summary>
	public class ZoneActions
	{
		#region Constants
		private const int ZONE_BUTTON_WIDTH = 110;
		private const int ACTIONS_PER_ROW = 3;
		private const int ACTION_SPACE = 4;
		private const int ROW_HEIGHT = 40;
		#endregion

		#region Events
		public delegate void ZoneDoubleClickHandler(object sender, EventArgs args);
		public delegate void ZoneActionsSelectedHandler(object sender, ZoneSelectedEventArg arg);

		/// <summary>
		/// Raised with the zone button as sender when any zone button is double-clicked.
		/// </summary>
		public static event ZoneDoubleClickHandler ZoneDoubleClick;

		/// <summary>
		/// Raised when the zone is selected or deselected.
		/// </summary>
		public event ZoneActionsSelectedHandler ZoneActionsSelected;

		/// <summary>
		/// Raised when the Loop box changes; the zone is selected first.
		/// </summary>
		public event ZoneActionsSelectedHandler UpdateLoopValue;

		/// <summary>
		/// Raised when an action was edited.
		/// </summary>
		public event EventHandler ValuesChanged;
		#endregion

		#region Members
		public ImageButtonZone _ZoneButton;
		public ImageButtonAction _CurrentActionButton = null;

		private string _ZoneName;
		private bool _Selected = false;
		private ImageCheckBox _LoopCheckBox;
		private Label _LoopLabel;
		private ArrayList _ActionButtons = new ArrayList();
		// Takes the row's height in the actions panel, whose scroll range (that the zones panel
		// follows) then covers every zone, with or without actions; the zones panel's client
		// area is a horizontal scroll bar lower.
		private Panel _ActionsRow = new Panel();
		private ScrollablePanel _ZonesPanel;
		private ScrollablePanel _ActionsPanel;
		private Point _Location;
		private int _ActionRows = 1;
		#endregion

		public ZoneActions(string zoneName, bool loop, Actions actionList, ScrollablePanel zonesPanel, ScrollablePanel actionsPanel, Point initPoint)
		{
			_ZoneName = zoneName;
			_ZonesPanel = zonesPanel;
			_ActionsPanel = actionsPanel;
			_Location = initPoint;

			_ZoneButton = new ImageButtonZone(zonesPanel, "Images.Zone Button_Base.png", "Images.Zone Button_Selector.png",
				"Images.Zone Button_MO.png", "Images.Zone Button_Pressed.png", "", "", zoneName, 0, 0, Color.Black);
			_ZoneButton.Width = ZONE_BUTTON_WIDTH;
			_ZoneButton.ButtonSelected += new ImageButtonControl.ButtonSelectedHandler(ZoneButton_ButtonSelected);
			_ZoneButton.DoubleClick += new EventHandler(ZoneButton_DoubleClick);

			_LoopCheckBox = new ImageCheckBox();
			_LoopCheckBox.NormalImage = global::GarriVel.AlienLights.Properties.Resources.sqrCheckbox_Off;
			_LoopCheckBox.CheckedImage = global::GarriVel.AlienLights.Properties.Resources.sqrCheckbox_On;
			_LoopCheckBox.Checked = loop;
			_LoopCheckBox.CheckedChanged += new EventHandler(LoopCheckBox_CheckedChanged);
			zonesPanel.Controls.Add(_LoopCheckBox);

			_LoopLabel = new Label();
			_LoopLabel.AutoSize = true;
			_LoopLabel.Font = new Font("Arial", 7F);
			_LoopLabel.ForeColor = Color.White;
			_LoopLabel.Text = LocalizationManager.GetString("Loop", "Loop");
			zonesPanel.Controls.Add(_LoopLabel);

			_ActionsRow.Width = 1;
			actionsPanel.Controls.Add(_ActionsRow);
			foreach (Action action in actionList)
				NewActionButton(action);

			Relocate(initPoint);
		}

		#region Properties
		public string ZoneName
		{
			get { return _ZoneName; }
			set { _ZoneName = value; }
		}

		/// <summary>
		/// Selecting the zone selects its button and its current action and raises
		/// ZoneActionsSelected; deselecting it deselects both, so only the current zone shows a
		/// selected action.
		/// </summary>
		public bool Selected
		{
			get { return _Selected; }
			set
			{
				if (_Selected == value)
					return;
				_Selected = value;
				_ZoneButton.Selected = value;
				if (_CurrentActionButton != null)
					_CurrentActionButton.Selected = value;
				if (ZoneActionsSelected != null)
					ZoneActionsSelected(this, new ZoneSelectedEventArg(_Selected, Loop));
			}
		}

		/// <summary>
		/// The Loop box; a change raises UpdateLoopValue.
		/// </summary>
		public bool Loop
		{
			get { return _LoopCheckBox.Checked; }
			set { _LoopCheckBox.Checked = value; }
		}

		public int NumberOfActions
		{
			get { return _ActionButtons.Count; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Adds the button of an action already added to the zone, and returns it.
		/// </summary>
		public ImageButtonAction AddAction(Action action)
		{
			ImageButtonAction button = NewActionButton(action);
			Relocate(_Location);
			return button;
		}

		/// <summary>
		/// Removes the button of the current action, already removed from the zone.
		/// </summary>
		public void RemoveAction()
		{
			if (_CurrentActionButton == null)
				return;
			_ActionButtons.Remove(_CurrentActionButton);
			_ActionsPanel.Controls.Remove(_CurrentActionButton);
			_CurrentActionButton.Dispose();
			_CurrentActionButton = null;
			Relocate(_Location);
		}

		/// <summary>
		/// Takes the row's controls out of both panels.
		/// </summary>
		public void Clear()
		{
			_ZonesPanel.Controls.Remove(_ZoneButton);
			_ZonesPanel.Controls.Remove(_LoopCheckBox);
			_ZonesPanel.Controls.Remove(_LoopLabel);
			_ActionsPanel.Controls.Remove(_ActionsRow);
			foreach (ImageButtonAction button in _ActionButtons)
				_ActionsPanel.Controls.Remove(button);
			_ActionButtons.Clear();
			_CurrentActionButton = null;
		}

		/// <summary>
		/// Moves the row so that its top left corner is at the point of the panels' content,
		/// however far they are scrolled.
		/// </summary>
		public void Relocate(Point topLeft)
		{
			_Location = topLeft;
			// A control's location counts from the visible corner of its panel.
			Point zones = topLeft + new Size(_ZonesPanel.AutoScrollPosition);
			Point actions = new Point(_ActionsPanel.AutoScrollPosition.X, topLeft.Y + _ActionsPanel.AutoScrollPosition.Y);
			_ZoneButton.Location = new Point(zones.X + 2, zones.Y + (ROW_HEIGHT - _ZoneButton.Height) / 2);
			_LoopCheckBox.Location = new Point(_ZoneButton.Right + 8, zones.Y + 6);
			_LoopLabel.Location = new Point(_ZoneButton.Right + 2, _LoopCheckBox.Bottom + 2);
			_ActionsRow.Bounds = new Rectangle(actions.X, actions.Y, 1, GetHeight() + SystemInformation.HorizontalScrollBarHeight);
			for (int i = 0; i < _ActionButtons.Count; i++)
			{
				ImageButtonAction button = (ImageButtonAction)_ActionButtons[i];
				button.Location = new Point(actions.X + ACTION_SPACE + (i % ACTIONS_PER_ROW) * (button.Width + ACTION_SPACE),
					actions.Y + (i / ACTIONS_PER_ROW) * ROW_HEIGHT + (ROW_HEIGHT - button.Height) / 2);
			}
		}

		/// <summary>
		/// The height of the row: as many rows of actions as it holds or as were reserved for it.
		/// </summary>
		public int GetHeight()
		{
			int rows = (_ActionButtons.Count + ACTIONS_PER_ROW - 1) / ACTIONS_PER_ROW;
			return Math.Max(Math.Max(rows, _ActionRows), 1) * ROW_HEIGHT;
		}

		/// <summary>
		/// Reserves room for the given number of rows of actions.
		/// </summary>
		public void AdjustActionsSpace(int rows)
		{
			_ActionRows = rows;
		}
		#endregion

		#region Private methods
		private ImageButtonAction NewActionButton(Action action)
		{
			ImageButtonAction button = new ImageButtonAction(action, _ActionsPanel);
			button.ButtonSelected += new ImageButtonControl.ButtonSelectedHandler(ActionButton_ButtonSelected);
			button.DoubleClick += new EventHandler(ActionButton_DoubleClick);
			_ActionButtons.Add(button);
			return button;
		}
		#endregion

		#region Event handling
		private void ZoneButton_ButtonSelected(object sender, ButtonSelectedEventArg arg)
		{
			if (arg.Selected)
				Selected = true;
		}

		private void ZoneButton_DoubleClick(object sender, EventArgs e)
		{
			if (ZoneDoubleClick != null)
				ZoneDoubleClick(_ZoneButton, e);
		}

		private void LoopCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			Selected = true;
			if (UpdateLoopValue != null)
				UpdateLoopValue(this, new ZoneSelectedEventArg(true, Loop));
		}

		/// <summary>
		/// Selecting an action makes it the zone's current action and the zone the current zone.
		/// </summary>
		private void ActionButton_ButtonSelected(object sender, ButtonSelectedEventArg arg)
		{
			if (!arg.Selected)
				return;
			if (_CurrentActionButton != null && _CurrentActionButton != sender)
				_CurrentActionButton.Selected = false;
			_CurrentActionButton = (ImageButtonAction)sender;
			Selected = true;
		}

		/// <summary>
		/// A double click edits the action in place.
		/// </summary>
		private void ActionButton_DoubleClick(object sender, EventArgs e)
		{
			ImageButtonAction button = (ImageButtonAction)sender;
			ActionForm form = new ActionForm(button.Action, ActionForm.EditMode.Edit);
			if (form.ShowDialog() == DialogResult.OK)
			{
				button.RefreshAction();
				if (ValuesChanged != null)
					ValuesChanged(this, EventArgs.Empty);
			}
		}
		#endregion
	}
}
