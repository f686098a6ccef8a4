using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Applications browser
	/// </summary>
	public class ApplicationsBrowserForm : BaseDialogForm
	{
		#region Private data members
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TreeView Applications_treeView;
		private System.Windows.Forms.ImageList TreeNodes_imageList;
		private ImageButtonControl Browse_imageButtonControl;

		// Default image index
		private int DEFAULT_IMAGE=0 ;
		private int FOLDER_IMAGE=1 ;

		// Loading flag
		private bool _Loading = false;
		// Returned filename
		private string _FileName = string.Empty;
		// Returned application name
		private string _ApplicationName = string.Empty;
		#endregion
		#region Endpoint
		/// <summary>
		/// Application file name
		/// </summary>
		public string FileName 
		{
			get {return System.IO.Path.GetFileName(_FileName);}
		}

		/// <summary>
		/// Application title
		/// </summary>
		public string ApplicationName 
		{
			get 
			{
				//Retrieve the selected node
				TreeNode selNode=Applications_treeView.SelectedNode;
				string result=string.Empty;
				//Node text for shortcuts, file name otherwise
				if(selNode!= null)
					result = (selNode.Tag != null)?Applications_treeView.SelectedNode.Text :System.IO.Path.GetFileNameWithoutExtension(_FileName);
				else
					// Mono forgets the selected node once the closed dialog's handle is destroyed,
					// so the shortcut's name is also kept when it is selected.
					result = (_ApplicationName != string.Empty) ? _ApplicationName : System.IO.Path.GetFileNameWithoutExtension(_FileName);

				return result;
			}
		}
		#endregion

		#region Windows Forms Designer Methods
		[DllImport("shell32.dll")] static extern
			bool SHGetSpecialFolderPath(IntPtr hwndOwner,
			[Out] StringBuilder lpszPath, int nFolder, bool fCreate);
		const int CSIDL_COMMON_PROGRAMS = 23;

		/// <summary>
		/// Class constructor
		/// </summary>
		public ApplicationsBrowserForm()
		{
			//Windows Form Designer
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		///  Initializes the components
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationsBrowserForm));
			this.Applications_treeView = new System.Windows.Forms.TreeView();
			this.TreeNodes_imageList = new System.Windows.Forms.ImageList(this.components);
			this.Browse_imageButtonControl = new GarriVel.AlienLights.ImageButtonControl();
			((System.ComponentModel.ISupportInitialize)(this.LeftTopBar_pictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.RightTopBar_pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// uiButton_Cancel
			// 
			this.Cancel_imageButtonControl.Font = new System.Drawing.Font("Myriad Web Pro", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Cancel_imageButtonControl.Location = new System.Drawing.Point(147, 403);
			this.Cancel_imageButtonControl.Size = new System.Drawing.Size(93, 37);
			// 
			// uiButton_Accept
			// 
			this.Accept_imageButtonControl.Font = new System.Drawing.Font("Myriad Web Pro", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Accept_imageButtonControl.Location = new System.Drawing.Point(54, 403);
			this.Accept_imageButtonControl.Size = new System.Drawing.Size(93, 37);
			// 
			// rightTopBar_pictureBox
			// 
			this.RightTopBar_pictureBox.Location = new System.Drawing.Point(229, 0);
			// 
			// centerTopBar_panel
			// 
			this.CenterTopBar_panel.Size = new System.Drawing.Size(218, 22);
			// 
			// uiButton_Close
			// 
			this.Close_imageButtonControl.Location = new System.Drawing.Point(222, 3);
			// 
			// Applications_treeView
			// 
			this.Applications_treeView.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.Applications_treeView.BackColor = System.Drawing.Color.Black;
			this.Applications_treeView.ForeColor = System.Drawing.Color.White;
			this.Applications_treeView.ImageIndex = 0;
			this.Applications_treeView.ImageList = TreeNodes_imageList;
			this.Applications_treeView.Location = new System.Drawing.Point(7, 24);
			this.Applications_treeView.Name = "Applications_treeView";
			this.Applications_treeView.SelectedImageIndex = 0;
			this.Applications_treeView.Size = new System.Drawing.Size(226, 336);
			this.Applications_treeView.Sorted = true;
			this.Applications_treeView.TabIndex = 4;
			this.Applications_treeView.DoubleClick += new System.EventHandler(this.Applications_treeView_DoubleClick);
			this.Applications_treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.Applications_treeView_AfterSelect);
			// 
			// TreeNodes_imageList
			// 
			this.TreeNodes_imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("TreeNodes_imageList.ImageStream")));
			this.TreeNodes_imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.TreeNodes_imageList.Images.SetKeyName(0, "");
			this.TreeNodes_imageList.Images.SetKeyName(1, "e2imgico.bmp");
			// 
			// Browse_uiButton
			// 
			this.Browse_imageButtonControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.Browse_imageButtonControl.BackColor = System.Drawing.Color.Transparent;
			this.Browse_imageButtonControl.ButtonText = "Browse";
			this.Browse_imageButtonControl.DisabledColor = System.Drawing.Color.Gray;
			this.Browse_imageButtonControl.Font = new System.Drawing.Font("Myriad Web Pro", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Browse_imageButtonControl.HoverImage = ((System.Drawing.Image)(resources.GetObject("Browse_imageButtonControl.HoverImage")));
			this.Browse_imageButtonControl.Location = new System.Drawing.Point(147, 360);
			this.Browse_imageButtonControl.Name = "Browse_imageButtonControl";
			this.Browse_imageButtonControl.NormalImage = ((System.Drawing.Image)(resources.GetObject("Browse_imageButtonControl.NormalImage")));
			this.Browse_imageButtonControl.OffsetY = 2;
			this.Browse_imageButtonControl.PressedImage = ((System.Drawing.Image)(resources.GetObject("Browse_imageButtonControl.PressedImage")));
			this.Browse_imageButtonControl.Size = new System.Drawing.Size(93, 37);
			this.Browse_imageButtonControl.TabIndex = 5;
			this.Browse_imageButtonControl.Click += new System.EventHandler(this.Browse_imageButtonControl_Click);
			// 
			// ApplicationsBrowserForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(240, 440);
			this.Controls.Add(this.Browse_imageButtonControl);
			this.Controls.Add(this.Applications_treeView);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ApplicationsBrowserForm";
			this.Text = "Applications";
			this.Load += new System.EventHandler(this.ApplicationsBrowserForm_Load);
			this.Controls.SetChildIndex(this.Cancel_imageButtonControl, 0);
			this.Controls.SetChildIndex(this.Applications_treeView, 0);
			this.Controls.SetChildIndex(this.Browse_imageButtonControl, 0);
			this.Controls.SetChildIndex(this.LeftTopBar_pictureBox, 0);
			this.Controls.SetChildIndex(this.RightTopBar_pictureBox, 0);
			this.Controls.SetChildIndex(this.CenterTopBar_panel, 0);
			this.Controls.SetChildIndex(this.Accept_imageButtonControl, 0);
			this.Controls.SetChildIndex(this.Close_imageButtonControl, 0);
			((System.ComponentModel.ISupportInitialize)(this.LeftTopBar_pictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.RightTopBar_pictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Localization
		/// <summary>
		/// Sets the correct language in the labels
		/// </summary>
		protected override void SetCorrectLanguage()
		{
			//Buttons
			Browse_imageButtonControl.ButtonText = LocalizationManager.GetString("Browse", "Browse");
			//Form text
			this.Text=LocalizationManager.GetString("Applications","Applications"); 

		}
		#endregion

		#region Override methods
		/// <summary>
		/// Sets the form region
		/// </summary>
		protected override void SetRegion() 
		{
			this.Region = BaseForm.CreateFormRegion(this);
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Opens a browse for application dialog
		/// </summary>
		/// <returns>True if OK, false otherwise</returns>
		private bool AddApplication() 
		{
			//Clear selection
			Applications_treeView.SelectedNode = null;
			_ApplicationName = string.Empty;
			//Create dialog
			OpenFileDialog dlg = new OpenFileDialog();			
			//Filters, initial directories, etc.
			dlg.DefaultExt = ".exe";
			dlg.Filter = "exe(*.exe)|*.exe";
			// The dialog's FileName is stored even when it is cancelled (then it is empty), so
			// Accept is enabled again only for a chosen file.
			dlg.InitialDirectory=Environment.GetEnvironmentVariable("ProgramFiles");
			//Show dialog and obtain result
			DialogResult result = dlg.ShowDialog();
			//Get the selected file
			_FileName = dlg.FileName;
			dlg.Dispose();
			Accept_imageButtonControl.Enabled =(_FileName !=string.Empty);
			//Return true is OK
			return result == DialogResult.OK;
		}

		/// <summary>
		/// Populates game to launch tree view
		/// </summary>
		private void PopulateTree()
		{
			// Get application folder
			string sAppPath =Environment.GetFolderPath(Environment.SpecialFolder.Programs);
			// Add all applications from the application folder
			if (System.IO.Directory.Exists(sAppPath))
				AddApplicationsToTree(null, sAppPath);
			
			// Get common programs
			System.Text.StringBuilder path = new System.Text.StringBuilder(260);
			SHGetSpecialFolderPath(IntPtr.Zero, path, CSIDL_COMMON_PROGRAMS, false);
			string sCommonPath = path.ToString();
			// Add all applications from the common programs folder
			if (System.IO.Directory.Exists(sCommonPath))
				AddApplicationsToTree(null, sCommonPath);
		}
		
		/// <summary>
		/// Adds applications to tree view
		/// </summary>
		/// <param name="folderNode">Parent folder</param>
		/// <param name="folderPath">Found path</param>
		private void AddApplicationsToTree(TreeNode folderNode, string folderPath)
		{
			//Step 1: Process folders
			string[] directories = System.IO.Directory.GetDirectories(folderPath) ;
			TreeNode fnode = null;

			foreach (string directory in directories) 
			{
				//Add folder
				fnode = AddFolder(folderNode, directory);
				//Process this folder
				AddApplicationsToTree(fnode, directory);

				// Empty folders are dropped. So is a folder whose name already exists under this
				// parent, since AddFolder returned that existing node and its children were
				// already added to it while it was recursed.
				if(fnode.Nodes .Count==0 || ContainsNode(folderNode, fnode.Text,false)!=null)
				{	//If are not used
					continue;
				}
				else
				{	//Else, add folder
					AddNode(folderNode, fnode);
				}
			}

			//Step 2: Process files
			string[] files = System.IO.Directory.GetFiles(folderPath) ;
			foreach (string file in files) 
			{   //Add files
				AddFilesToTree(folderNode, file);
			}
		}

		/// <summary>
		/// Adds the files to the tree
		/// </summary>
		/// <param name="folderNode">Parent folder</param>
		/// <param name="filePath">Shortcut file path</param>
		private void AddFilesToTree(TreeNode folderNode, string filePath)
		{
			//Verify validaty
			if (filePath == string.Empty || 
				!System.IO.File.Exists(filePath) || 
				System.IO.Path.GetExtension(filePath)!=".lnk")
				return;

			//Remove path and extension
			string sFile = System.IO.Path.GetFileNameWithoutExtension(filePath);
			//Create shell link
			ShellLink lnk=new ShellLink(filePath);
			//Get target
			string target=lnk.Target;
			//If it's an installer link, skip
			if (target.ToLower().IndexOf(@"\Installer\{".ToLower())>0)
			{
				lnk.Dispose();
				return;
			}

			//Check the target exists
			if(!System.IO.File.Exists(target) ||
				System.IO.Path.GetExtension(target)!=".exe" ||
				lnk.Arguments !=string.Empty)
			{
				lnk.Dispose();
				return;
			}
		
			//Nodo
			Icon i = lnk.SmallIcon;
			TreeNode newNode = new TreeNode();
			newNode.Text = sFile;
			newNode.Tag=target;

			//Add icon
			if(i!=null)
			{
				// Each shortcut's icon is appended to the image list, so the node's index is the
				// last position in that list.
				TreeNodes_imageList.Images.Add(i);
				//Count
				int imageCount=TreeNodes_imageList.Images.Count;
				//Get index
				newNode.ImageIndex=imageCount-1;
			}
			else
				newNode.ImageIndex = DEFAULT_IMAGE;

			//Seleccionado
			newNode.SelectedImageIndex= newNode.ImageIndex;
			//Add to tree view
			AddNode(folderNode, newNode);
			//Dispose
			lnk.Dispose();
			lnk =null;
		}

		/// <summary>
		/// Adds a folder to the treenode
		/// </summary>
		/// <param name="node">Nodo padre</param>
		/// <param name="folderName">Nombre del folder con ruta</param>
		private TreeNode AddFolder(TreeNode node, string folderName) 
		{
			//If does not exist, return null
			if(!System.IO.Directory .Exists(folderName))
				return null;
			//Folder name
			string fName = System.IO.Path.GetFileName(folderName);
			//Nodo
			TreeNode newNode = ContainsNode(node, fName,false);
			//if esta en el nodo, retornarlo
			if(newNode!=null)
				return newNode;

			//Create new node
			newNode = new TreeNode(fName, FOLDER_IMAGE, FOLDER_IMAGE);
			//Return new node
			return newNode; 
		}

		/// <summary>
		/// Verifica si nodo contiene un texto
		/// </summary>
		/// <param name="node">Nodo</param>
		/// <param name="textNode">Texto</param>
		/// <param name="recursive">Buscar recursivamente (bidimensionalmente)</param>
		/// <returns>Nodo buscado</returns>
		private TreeNode ContainsNode(TreeNode node, string textNode, bool recursive) 
		{
			TreeNode retNode= null;

			foreach (TreeNode tn in (node ==null ? Applications_treeView.Nodes: node.Nodes)) 
			{
				if (tn.Text == textNode)
					return tn;
				//Si pidieron recursivo, buscarlo
				if(recursive)
				{
					// This searches the same node again rather than tn, so a recursive call would
					// never end. All callers pass false.
					retNode = ContainsNode(node, textNode,true);
					if(retNode != null)
						return retNode;
				}
			}
			return null;
		}

		/// <summary>
		/// Añade un nodo sin repetirlo
		/// </summary>
		/// <param name="parentNode">Nodo padre</param>
		/// <param name="newNode">Nodo nnuevo</param>
		private void AddNode(TreeNode parentNode, TreeNode newNode) 
		{
			//If it's null, return
			if (newNode == null) 
				return;
			//Revisar si no está
			TreeNode nodo=ContainsNode(parentNode, newNode.Text,false);
			//If it does not have any node, vacío
			if(newNode.Nodes.Count ==0)
				newNode.ForeColor =Color.White;
			else
				newNode.ForeColor =Color.Orange;
		
			//If it is not there yet, add it
			if (nodo == null) 
			{
				//Add under the parent, or at the root if there is none
				if(parentNode != null)
					parentNode.Nodes.Add(newNode);
				else
					Applications_treeView.Nodes.Add(newNode);
			}
			else 
			{ 	//Merge the child nodes into the existing node
				// The existing node takes the children of the duplicate node, so the same folder
				// from both Programs roots shows as one entry.
				foreach (TreeNode tn in newNode.Nodes) 
				{	//Añadirlo recursivamente
					AddNode(nodo, tn);
				}
			}
		}
		#endregion

		#region Event handlers
		/// <summary>
		/// Controls the load event
		/// </summary>
		private void ApplicationsBrowserForm_Load(object sender, EventArgs e)
		{
			//Set loading flag
			_Loading = true;
			//Populate
			PopulateTree();

			//Restore loading flag
			_Loading = false;

		}
		


		/// <summary>
		/// Event handler for browse button
		/// </summary>
		private void Browse_imageButtonControl_Click(object sender, EventArgs e) 
		{
			//Add application
			if (AddApplication()) AcceptButtonClick();
		}

		/// <summary>
		/// Event handler for Afterselect event of tree view.
		/// </summary>
		private void Applications_treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			//If the tree is loading, leave
			if(_Loading) return;

			string sTag = e.Node.Tag as string;
			// Folder nodes have no Tag, so selecting one clears the file name and disables Accept.
			if(System.IO.File.Exists(sTag))
			{								
				_FileName = sTag;
				_ApplicationName = e.Node.Text;
			}
			else
			{
				_FileName =string.Empty;
			}
			//Enable button
			Accept_imageButtonControl.Enabled =(_FileName !=string.Empty);
		}

		private void Applications_treeView_DoubleClick(object sender, System.EventArgs e)
		{
			//Validate files
			if(_FileName !=string.Empty) AcceptButtonClick();
		}
		#endregion
	}
}
