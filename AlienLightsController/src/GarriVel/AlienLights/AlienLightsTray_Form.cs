using System;
using System.Drawing;
using System.Windows.Forms;
using GarriVel.Reporter;

namespace GarriVel.AlienLights
{
    /// <summary>
    /// The Controller's main form. It is never shown: it owns the tray icon with its menu and the
    /// LightsZoneController that plays the active theme on the lights. Its public methods may be
    /// called from the event listener thread; they run on the form's thread.
    /// </summary>
    public class AlienLightsTray_Form : System.Windows.Forms.Form
    {
        #region Delegates
        public delegate void OnNewEmailEventHandler();
        public delegate void OnNoEmailsEventHandler();
        public delegate void OnThemeChangeEventHandler(string activeTheme);
        #endregion

        #region Controls
        private NotifyIcon Tray_notifyIcon;
        private ContextMenu Tray_contextMenu;
        private MenuItem Enable_menuItem;
        private MenuItem UpdateFirmware_menuItem;
        private MenuItem Exit_menuItem;
        #endregion

        private const int BALLOON_TIMEOUT = 5000;

        /// <summary>
        /// True while the lights controller starts: the lights are built but nothing is sent.
        /// </summary>
        public static bool LoadingApplication = false;

        /// <summary>
        /// Set by /writedefault: at load the default visualization is written to the controller's
        /// memory instead of being played.
        /// </summary>
        public bool StartWritingDefaultVisualization = false;

        private LightsZoneController m_LightsZoneController;
        private bool m_MonitoringEnable = true;

        public bool IsMonitoringEnable
        {
            get { return m_MonitoringEnable; }
        }

        /// <summary>
        /// Only builds the form; the lights controller starts in Load, after the arguments are read.
        /// </summary>
        public AlienLightsTray_Form()
        {
            InitializeComponent();
            m_LightsZoneController = new LightsZoneController();
            m_LightsZoneController.RefreshControllerStatus += new EventManager.RefreshControllerStatusHandler(LightsZoneController_RefreshControllerStatus);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.Tray_notifyIcon = new NotifyIcon();
            this.Tray_contextMenu = new ContextMenu();
            this.Enable_menuItem = new MenuItem();
            this.UpdateFirmware_menuItem = new MenuItem();
            this.Exit_menuItem = new MenuItem();
            // 
            // Enable_menuItem
            // 
            this.Enable_menuItem.Text = LocalizationManager.GetString("DisableMonitoring", "Disable monitoring");
            this.Enable_menuItem.Click += new EventHandler(this.Enable_menuItem_Click);
            // 
            // UpdateFirmware_menuItem
            // 
            this.UpdateFirmware_menuItem.Text = LocalizationManager.GetString("UpdateFirmware", "Update firmware");
            this.UpdateFirmware_menuItem.Click += new EventHandler(this.UpdateFirmware_menuItem_Click);
            // 
            // Exit_menuItem
            // 
            this.Exit_menuItem.Text = LocalizationManager.GetString("Exit", "Exit");
            this.Exit_menuItem.Click += new EventHandler(this.Exit_menuItem_Click);
            // 
            // Tray_contextMenu
            // 
            this.Tray_contextMenu.MenuItems.AddRange(new MenuItem[] { this.Enable_menuItem, this.UpdateFirmware_menuItem, this.Exit_menuItem });
            // 
            // Tray_notifyIcon
            // 
            this.Tray_notifyIcon.ContextMenu = this.Tray_contextMenu;
            this.Tray_notifyIcon.Icon = new Icon(typeof(AlienLightsTray_Form), "Images.Tray.ico");
            this.Tray_notifyIcon.Text = LocalizationManager.GetString("ControllerName", "Cyberel AlienFX Controller");
            this.Tray_notifyIcon.Visible = true;
            // 
            // AlienLightsTray_Form
            // 
            this.ClientSize = new Size(1, 1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "AlienLightsTray_Form";
            this.ShowInTaskbar = false;
            this.Text = LocalizationManager.GetString("ControllerName", "Cyberel AlienFX Controller");
            this.WindowState = FormWindowState.Minimized;
            this.Load += new EventHandler(this.AlienLightsTray_Form_Load);
            this.Shown += new EventHandler(this.AlienLightsTray_Form_Shown);
        }
        #endregion

        #region Events Handling
        /// <summary>
        /// Starts the lights controller, then plays the active theme (or, with /writedefault,
        /// writes its default visualization to the controller's memory), and starts watching the
        /// window focus and the inbox.
        /// </summary>
        private void AlienLightsTray_Form_Load(object sender, EventArgs e)
        {
            LoadingApplication = true;
            m_LightsZoneController.Init();
            LoadingApplication = false;

            if (StartWritingDefaultVisualization)
                m_LightsZoneController.WriteDefaultVisualization();
            else
                m_LightsZoneController.EstablishThemeActive();

            AlienLightsHK.InitializeLibrary(Handle);
            AlienLightsHK.StartHooking();
            EventManager.StartMonitoringEMail();
        }

        private void AlienLightsTray_Form_Shown(object sender, EventArgs e)
        {
            Hide();
        }

        private void Enable_menuItem_Click(object sender, EventArgs e)
        {
            if (m_MonitoringEnable)
                AlienLightsTrayMainClass.DisableMonitoring(string.Empty);
            else
                AlienLightsTrayMainClass.EnableMonitoring();
        }

        private void UpdateFirmware_menuItem_Click(object sender, EventArgs e)
        {
            m_LightsZoneController.SendLatestFWVersion();
        }

        private void Exit_menuItem_Click(object sender, EventArgs e)
        {
            AlienLightsTrayMainClass.Exit();
        }

        /// <summary>
        /// ENABLE_CONTROLLER and DISABLE_CONTROLLER, raised on the listener thread.
        /// </summary>
        private void LightsZoneController_RefreshControllerStatus(bool enabled)
        {
            if (enabled)
                AlienLightsTrayMainClass.EnableMonitoring();
            else
                AlienLightsTrayMainClass.DisableMonitoring(string.Empty);
        }
        #endregion

        #region Public Methods
        public void ShowBalloon(string message, bool error)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string, bool>(ShowBalloon), message, error);
                return;
            }
            LogManager.Log(error ? LogLevel.Fail : LogLevel.Info, "Balloon", message);
            Tray_notifyIcon.ShowBalloonTip(BALLOON_TIMEOUT, Tray_notifyIcon.Text, message, error ? ToolTipIcon.Error : ToolTipIcon.Info);
        }

        /// <summary>
        /// Stops reacting to events; the lights go back to the default visualization when the next
        /// update is sent.
        /// </summary>
        public void DisableMonitoring()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(DisableMonitoring));
                return;
            }
            m_MonitoringEnable = false;
            AlienLightsHK.DisableHook();
            m_LightsZoneController.StopMonitoring();
        }

        public void EnableMonitoring()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(EnableMonitoring));
                return;
            }
            m_MonitoringEnable = true;
            AlienLightsHK.EnableHook();
            m_LightsZoneController.StartMonitoring();
        }

        /// <summary>
        /// The menu offers the opposite of the current monitoring state.
        /// </summary>
        public void UpdateEnableMenuItem()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateEnableMenuItem));
                return;
            }
            if (m_MonitoringEnable)
                Enable_menuItem.Text = LocalizationManager.GetString("DisableMonitoring", "Disable monitoring");
            else
                Enable_menuItem.Text = LocalizationManager.GetString("EnableMonitoring", "Enable monitoring");
        }

        /// <summary>
        /// Turns the lights off and ends the lights controller's threads, before the form closes.
        /// </summary>
        public void ClosingApplication()
        {
            AlienLightsHK.StopHooking();
            EventManager.StopMonitoringEMail();
            m_LightsZoneController.ShutdownLights();
            m_LightsZoneController.Dispose();
            Tray_notifyIcon.Visible = false;
        }
        #endregion
    }
}
