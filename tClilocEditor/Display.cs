/*
 * Loads a binary localization file into a SortedList of ClilocEntry objects keyed by number, lists
 * each entry as a row in listView1, lets the user edit or add entries, and writes the table back
 * in the same binary layout. Every change goes into a second table, m_Patches, which is saved to
 * or merged from an XML patch file together with a language code. Each entry's ItemIndex links it
 * to its row; UpdateList sets it for the whole table and Add and LoadPatchFile set it for rows
 * they append. Most menu items stay disabled until Open succeeds and UpdateList enables them.
 */
using System;
using System.Text;
using System.Drawing;
using System.Collections;
using System.IO;
using System.Resources;
using System.Xml;
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows.Forms;

namespace tClilocEditor
{

	/// <summary>
	/// Display the localizations contained in the currently loaded file.
	/// </summary>
	public class Display : Form
	{
		#region Public Variables

		public const bool		Enable = true;
		public const bool		Disable = false;
		public const string	Version = "2.1";

		/// <summary>
		/// Holds the most recently constructed Display; the constructor assigns it.
		/// </summary>
		public static Display Instance;

		/// <summary>
		/// The folder the program runs from, without a trailing separator; it is the default folder
		/// for the patch and dump dialogs and the target folder of error.log.
		/// </summary>
		public readonly string Directory;

		#endregion

		#region Variables

		private ContextMenu contextMenu1;
		private MenuItem menuItem4;
		private MenuItem menuItem16;
		private MenuItem menuItem23;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem14;
		private MenuItem menuItem15;
		private MenuItem menuItem19;
		private MenuItem menuItem18;
		private MenuItem menuItem3;
		private MenuItem menuItem5;
		private MenuItem menuItem6;
		private MenuItem menuItem7;
		private MenuItem menuItem8;
		private MenuItem menuItem9;
		private MenuItem menuItem11;
		private OpenFileDialog openFileDialog1;
		private MenuItem menuItem12;
		private SaveFileDialog saveFileDialog1;
		private MenuItem menuItem2;
		private MenuItem menuItem10;
		private MenuItem menuItem13;
		private ListView listView1;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private MenuItem menuItem17;
		private MenuItem menuItem20;
		private MenuItem menuItem21;
		private MenuItem menuItem22;
		private MenuItem menuItem24;
		private SaveFileDialog saveFileDialog2;
		private SaveFileDialog saveFileDialog3;
		private OpenFileDialog openFileDialog2;

		/// <summary>
		/// Keyed by the entry number, so Values enumerate in ascending number order; UpdateList,
		/// Save and DumpClilocs all rely on that order.
		/// </summary>
		private SortedList		m_Strings = new SortedList();
			public SortedList Strings{ get { return m_Strings; } }
		/// <summary>
		/// Entries changed, added or loaded from a patch, keyed by number; the same ClilocEntry
		/// objects also sit in m_Strings, so an edit through either table shows in both.
		/// </summary>
		private SortedList		m_Patches = new SortedList();
			public SortedList Patches{ get { return m_Patches; } }
		private string 		m_File = null;
		private string 		m_PatchFile = null;
		/// <summary>
		/// Language code written into the patch file; it is replaced by LoadPatchFile and by the
		/// Patch dialog in ShowSavePatchDialog.
		/// </summary>
		private string 		m_Language = "enu";
		private string			m_UODirectory = null;

		#endregion

		private System.ComponentModel.Container components = null;

		#region Initialization

		public Display()
		{
			// Required for Win Form Designer support
			InitializeComponent();

			Instance = this;

			// Set directory to our own. Used in dumping and error logs.
			Directory = Path.GetDirectoryName( AppDomain.CurrentDomain.BaseDirectory );

			openFileDialog2.InitialDirectory = Directory;
			saveFileDialog2.InitialDirectory = Directory;
			saveFileDialog3.InitialDirectory = Directory;

			// Attempt to find the client directory for the open and save dialogs
			RegistryKey key = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Origin Worlds Online\Ultima Online\1.0" );

			// The first registry key is tried before the second; if neither exists, the user is
			// warned and the cliloc dialogs start in the program folder.
			if ( key != null )
			{
				string path = Path.GetDirectoryName( key.GetValue( "ExePath" ) as string );

				openFileDialog1.InitialDirectory = path;
				saveFileDialog1.InitialDirectory = path;
			}
			else
			{
				key = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Origin Worlds Online\Ultima Online Third Dawn\1.0" );

				if ( key != null )
				{
					string path = Path.GetDirectoryName( key.GetValue( "ExePath" ) as string );

					openFileDialog1.InitialDirectory = path;
					saveFileDialog1.InitialDirectory = path;
				}
				else
				{
					MessageBox.Show( "UO Localization was unable to detect any version of Ultima Online installed on your computer.", "Ultima Online not found", MessageBoxButtons.OK, MessageBoxIcon.Warning );
					openFileDialog1.InitialDirectory = Directory;
					saveFileDialog1.InitialDirectory = Directory;
				}
			}

			// Passing null shows the bare title with the version and no status.
			UpdateStatus( null );
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();

			base.Dispose( disposing );
		}

		private void InitializeComponent() 
		{
			ResourceManager resources = new ResourceManager(typeof(Display));
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem16 = new System.Windows.Forms.MenuItem();
			this.menuItem23 = new System.Windows.Forms.MenuItem();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem24 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem18 = new System.Windows.Forms.MenuItem();
			this.menuItem19 = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.menuItem20 = new System.Windows.Forms.MenuItem();
			this.menuItem21 = new System.Windows.Forms.MenuItem();
			this.menuItem22 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.openFileDialog2 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog2 = new System.Windows.Forms.SaveFileDialog();
			this.saveFileDialog3 = new System.Windows.Forms.SaveFileDialog();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Alignment = System.Windows.Forms.ListViewAlignment.Left;
			this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.listView1.AutoArrange = false;
			this.listView1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1,
																						this.columnHeader2});
			this.listView1.ContextMenu = this.contextMenu1;
			this.listView1.ForeColor = System.Drawing.SystemColors.WindowText;
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView1.HideSelection = false;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.listView1.Size = new System.Drawing.Size(624, 432);
			this.listView1.TabIndex = 0;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Text";
			this.columnHeader1.Width = 509;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Number";
			this.columnHeader2.Width = 91;
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItem4,
																						 this.menuItem16,
																						 this.menuItem23});
			this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 0;
			this.menuItem4.Text = "Copy Text";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click1);
			// 
			// menuItem16
			// 
			this.menuItem16.Index = 1;
			this.menuItem16.Text = "Copy Number";
			this.menuItem16.Click += new System.EventHandler(this.menuItem16_Click);
			// 
			// menuItem23
			// 
			this.menuItem23.Index = 2;
			this.menuItem23.Text = "Copy Entry";
			this.menuItem23.Click += new System.EventHandler(this.menuItem23_Click);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem1,
																					  this.menuItem14,
																					  this.menuItem7,
																					  this.menuItem17,
																					  this.menuItem9});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem11,
																					  this.menuItem12,
																					  this.menuItem2,
																					  this.menuItem3,
																					  this.menuItem24,
																					  this.menuItem5,
																					  this.menuItem6});
			this.menuItem1.Text = "File";
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 0;
			this.menuItem11.Text = "Open file...";
			this.menuItem11.Click += new System.EventHandler(this.menuItem11_Click);
			// 
			// menuItem12
			// 
			this.menuItem12.Enabled = false;
			this.menuItem12.Index = 1;
			this.menuItem12.Shortcut = System.Windows.Forms.Shortcut.CtrlR;
			this.menuItem12.Text = "Reload";
			this.menuItem12.Click += new System.EventHandler(this.menuItem12_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Enabled = false;
			this.menuItem2.Index = 2;
			this.menuItem2.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.menuItem2.Text = "Save";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Enabled = false;
			this.menuItem3.Index = 3;
			this.menuItem3.Text = "Save as...";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem24
			// 
			this.menuItem24.Enabled = false;
			this.menuItem24.Index = 4;
			this.menuItem24.Text = "Dump to text file";
			this.menuItem24.Click += new System.EventHandler(this.menuItem24_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 5;
			this.menuItem5.Text = "-";
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 6;
			this.menuItem6.Text = "Exit";
			this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 1;
			this.menuItem14.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem15});
			this.menuItem14.Text = "Edit";
			// 
			// menuItem15
			// 
			this.menuItem15.Enabled = false;
			this.menuItem15.Index = 0;
			this.menuItem15.Text = "Add new...";
			this.menuItem15.Click += new System.EventHandler(this.menuItem15_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 2;
			this.menuItem7.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem8,
																					  this.menuItem10,
																					  this.menuItem18,
																					  this.menuItem19});
			this.menuItem7.Text = "Search";
			// 
			// menuItem8
			// 
			this.menuItem8.Enabled = false;
			this.menuItem8.Index = 0;
			this.menuItem8.Shortcut = System.Windows.Forms.Shortcut.CtrlG;
			this.menuItem8.Text = "Go to..";
			this.menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Enabled = false;
			this.menuItem10.Index = 1;
			this.menuItem10.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
			this.menuItem10.Text = "Find...";
			this.menuItem10.Click += new System.EventHandler(this.menuItem10_Click);
			// 
			// menuItem18
			// 
			this.menuItem18.Enabled = false;
			this.menuItem18.Index = 2;
			this.menuItem18.Text = "View all modified";
			this.menuItem18.Click += new System.EventHandler(this.menuItem18_Click1);
			// 
			// menuItem19
			// 
			this.menuItem19.Enabled = false;
			this.menuItem19.Index = 3;
			this.menuItem19.Text = "View all custom";
			this.menuItem19.Click += new System.EventHandler(this.menuItem19_Click);
			// 
			// menuItem17
			// 
			this.menuItem17.Index = 3;
			this.menuItem17.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem20,
																					   this.menuItem21,
																					   this.menuItem22});
			this.menuItem17.Text = "Patching";
			// 
			// menuItem20
			// 
			this.menuItem20.Enabled = false;
			this.menuItem20.Index = 0;
			this.menuItem20.Text = "Open patch file...";
			this.menuItem20.Click += new System.EventHandler(this.menuItem20_Click);
			// 
			// menuItem21
			// 
			this.menuItem21.Enabled = false;
			this.menuItem21.Index = 1;
			this.menuItem21.Text = "Save";
			this.menuItem21.Click += new System.EventHandler(this.menuItem21_Click);
			// 
			// menuItem22
			// 
			this.menuItem22.Enabled = false;
			this.menuItem22.Index = 2;
			this.menuItem22.Text = "Save as...";
			this.menuItem22.Click += new System.EventHandler(this.menuItem22_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 4;
			this.menuItem9.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem13});
			this.menuItem9.Text = "Help";
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 0;
			this.menuItem13.Text = "About";
			this.menuItem13.Click += new System.EventHandler(this.menuItem13_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "Cliloc Files ( cliloc.* ) | cliloc.*";
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.Filter = "All Files ( *.* ) | *.*";
			// 
			// openFileDialog2
			// 
			this.openFileDialog2.Filter = "Patch file ( *.xml ) | *.xml";
			// 
			// saveFileDialog2
			// 
			this.saveFileDialog2.Filter = "Patch file ( *.xml ) | *.xml";
			// 
			// saveFileDialog3
			// 
			this.saveFileDialog3.Filter = "Text File ( *.txt ) | *.txt";
			// 
			// Display
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(624, 432);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.listView1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "Display";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "UO Localization";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Display_Closing);
			this.ResumeLayout(false);

		}

		#endregion

		[STAThread]
		static void Main()
		{
			// Must run before any window is created for the visual styles to apply.
			Application.EnableVisualStyles();
			Application.Run( new Display() );
		}

		#region Application Specific Functionality

		private void Display_Closing( object sender, System.ComponentModel.CancelEventArgs e )
		{
			Dispose();
		}

		/// <summary>
		/// Used for locking/unlocking the program while updating the list view.
		/// </summary>
		private void UpdateMenus( bool value )
		{
			menuItem2.Enabled		= value;
			menuItem3.Enabled		= value;
			menuItem8.Enabled		= value;
			menuItem10.Enabled	= value;
			menuItem12.Enabled	= value;
			menuItem15.Enabled	= value;
			menuItem18.Enabled	= value;
			menuItem19.Enabled	= value;
			menuItem20.Enabled	= value;
			menuItem22.Enabled	= value;
			menuItem24.Enabled	= value;
		}

		/// <summary>
		/// Generates an error log
		/// </summary>
		private void GenerateLog( Exception e )
		{
			// StreamWriter on a plain path overwrites any earlier error.log, so only the latest
			// exception is kept.
			string file = Path.Combine( Directory, "error.log" );

			using( StreamWriter writer = new StreamWriter( file ) )
			{
				writer.Write( DateTime.Now.ToString() );
				writer.WriteLine( e.ToString() );
				writer.Close();
			}
		}

		/// <summary>
		/// Updates the Title of the form with current file and little other info
		/// </summary>
		private void UpdateStatus( string status )
		{
			// For example, with status "Saving..." the title becomes "UO Localization v2.1  -
			// Saving...".
			if ( status == null )
			{
				Text = String.Format( "UO Localization v{0}", Version );
				return;
			}

			Text = String.Format( "UO Localization v{0}  - {1}", Version, status );
		}

		private void ShowCurrentFile()
		{
			UpdateStatus( m_File );
		}

		#region Load / Save Operations

		/// <summary>
		/// Reads a 6-byte header, then records of a 4-byte number, a 1-byte flag, a 2-byte length
		/// and that many UTF-8 bytes, until the stream ends. On any exception the old table stays,
		/// and Retry calls Open again with the same path; each Cancel ends the chain.
		/// </summary>
		private void Open( string file )
		{
			FileStream	fs = null;

			try
			{
				UpdateStatus( "Building localization table..." );

				// Build the new localization table apart; it replaces the loaded one only once the
				// whole file is read
				SortedList	strings = new SortedList();

				fs = new FileStream( file, FileMode.Open, FileAccess.Read, FileShare.Read );
				BinaryReader	bin = new BinaryReader( fs );

				// Skip the file header
				bin.ReadInt32();
				bin.ReadInt16();

				// PeekChar returns -1 at the end of the stream, which ends the loop after the last
				// whole record.
				while ( bin.PeekChar() != -1 )
				{
					int number = bin.ReadInt32();
					ClilocFlag flag = (ClilocFlag) bin.ReadByte();
					int count = bin.ReadInt16();
					// Example: a record for "Hi" has count 2, so it takes 4 + 1 + 2 + 2 = 9 bytes.
					byte[] buffer = bin.ReadBytes( count );

					string text = Encoding.UTF8.GetString( buffer );

					ClilocEntry entry = new ClilocEntry( number, text, flag );

					// A number that appears twice in the file makes Add throw, so the whole load
					// fails, and the loaded table and m_File stay as they were.
					strings.Add( number, entry );
				}

				bin.Close();
				fs.Close();

				// Change current table and open file
				m_Strings = strings;
				m_File = file;

				// Create our ClilocEntry to ListViewItem lookup
				UpdateList();
			}
			catch
			{
				// Release the file, so a retry or a later save can reach it
				if ( fs != null )
					fs.Close();

				DialogResult result = MessageBox.Show( "UO Localization was unable to open the selected file. It may not be a proper cliloc file or it may be in use by another process.\r\n\r\nDo you wish to try to reload the file?", "Load failed", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error );

				if ( result == DialogResult.Retry )
				{
					Open( file );
				}
			}
		}

		/// <summary>
		/// Merges a patch file into the loaded table. Entries already in m_Patches ask the user
		/// before being overwritten, entries already in m_Strings are replaced in place and
		/// registered as patches, and unknown numbers become new rows appended at the end of the
		/// list. Entries applied before an exception stay applied, so a Retry sees them in
		/// m_Patches and asks about each again.
		/// </summary>
		private void LoadPatchFile( string file )
		{
			try
			{
				UpdateStatus( "Loading patch file..." );

				// Create our xml document
				XmlDocument doc = new XmlDocument();
				// Stops the document from fetching any external resource, such as a DTD, while
				// loading.
				doc.XmlResolver = null;

				// Load it
				doc.Load( file );

				// Obtain root localization node
				XmlElement root = doc[ "localizations" ];

				// Obtain our language node (<language>ENU</language>)
				XmlNode node = root[ "language" ];

				// Change our Language value
				m_Language = node.InnerText;

				// For all cliloc node elements
				XmlNodeList elements = root.GetElementsByTagName( "cliloc" );

				foreach ( XmlElement element in elements )
				{
					// A missing or non-numeric id throws here and ends the merge at this element.
					int number = int.Parse( element.GetAttribute( "id" ) );

					XmlNode text = element[ "text" ];
					XmlNode flag = element[ "flag" ];

					string value = text.InnerText;
					// The flag text is read as a byte and cast without checking, for example "1"
					// gives flag value 1.
					ClilocFlag state = (ClilocFlag) Convert.ToByte( flag.InnerText );

					// Patches may contain only custom text or entries that have 
					// already been defined but arent recognized by the cliloc file.

					// If we already contain a reference to a patched cliloc entry..
					if ( m_Patches.Contains( number ) )
					{
						ClilocEntry source = (ClilocEntry) m_Patches[number];

						// Prompt the user of a patch conflict
						DialogResult result = Overwrite( source, value );

						// On No the existing patch text is kept and the file's value is dropped.
						if ( result == DialogResult.Yes )
						{
							source.Text = value;
							source.Flag = state;

							// Replace with new text
							listView1.Items[ source.ItemIndex ].Text = value;
						}
					}

					// We dont contain a reference to a patched cliloc entry
					else
					{
						// Is this a cliloc entry that the files already contain?
						if ( m_Strings.Contains( number ) )
						{
							ClilocEntry modified = (ClilocEntry) m_Strings[ number ];

							// Replace with patched text
							modified.Text = value;
							modified.Flag = state;

							listView1.Items[ modified.ItemIndex ].Text = value;

							// Add cannot throw here, because the branch is only reached when
							// m_Patches lacks this number.
							m_Patches.Add( number, modified );
						}
						// Its not in the files cliloc.*..		it is a Custom text
						else
						{
							// Create a new ClilocEntry item
							ClilocEntry custom = new ClilocEntry( number, value, state );

							// Register with our cliloc localization string table
							m_Strings.Add( number, custom );

							// Register with our patch table
							m_Patches.Add( number, custom );

							// Create a new ListViewItem for the ClilocEntry object
							ListViewItem item = CreateItem( custom );

							// Add the ListViewItem to the ListView control
							listView1.Items.Add( item );

							// Obtain the index of the newly created item
							custom.ItemIndex = item.Index;
						}
					}
				}

				// Recorded only after every element merged, so patch Save has a path to write to.
				m_PatchFile = file;

				menuItem21.Enabled = true;

				MessageBox.Show( "UO Localization successfully loaded the patch file!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
			catch
			{
				DialogResult result = MessageBox.Show( "UO Localization failed to load the selected patch file.\r\n\r\n Do you wish to try to load it again?", "Failed", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error );

				if ( result == DialogResult.Retry )
				{
					LoadPatchFile( file );
				}
			}
			finally 
			{
				// Runs after success, failure and every retry, so the title returns to the loaded
				// file's path.
				ShowCurrentFile();
			}
		}

		private DialogResult Overwrite( ClilocEntry source, string text )
		{
			// Create our notification message
			string message = String.Format( "The current patch collection already contains a definition for {0}.\r\n\r\n Current Text: {1}\r\n\r\n New Text: {2}\r\n\r\n Do you wish to overwrite the current text with the new text?", source.Number, source.Text, text );

			// Show our notification with a Yes/No option
			return MessageBox.Show( message, "Localization conflict", MessageBoxButtons.YesNo, MessageBoxIcon.Question );
		}

		/// <summary>
		/// Writes the whole of m_Strings in the layout Open reads, replacing any existing file. On
		/// success the path becomes the current file, so later Save and Reload work against it.
		/// </summary>
		private void Save( string file )
		{
			try
			{
				UpdateStatus( "Saving..." );

				FileStream	fs = new FileStream( file, FileMode.Create, FileAccess.Write, FileShare.Write );
				BinaryWriter writer = new BinaryWriter( fs );

				// Writes the 6-byte header as a 4-byte int and a 2-byte short, matching the bytes
				// Open skips.
				writer.Write( 2 );
				writer.Write( (short)1 );

				foreach ( ClilocEntry entry in m_Strings.Values )
				{
					// The byte length, not the character count, is written: "é" is one character
					// but two UTF-8 bytes.
					byte[] byteArray = Encoding.UTF8.GetBytes( entry.Text );

					writer.Write( entry.Number );
					writer.Write( (byte) entry.Flag );
					writer.Write( (short) byteArray.Length );
					writer.Write( byteArray );
				}

				writer.Close();
				fs.Close();

				m_File = file;

				MessageBox.Show( "UO Localization successfully saved the file!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
			catch
			{
				DialogResult result = MessageBox.Show( "UO Localization failed to save the selected file.\r\n\r\n Do you wish to try to save again?", "Failed", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error );

				if ( result == DialogResult.Retry )
				{
					Save( file );
				}
			}
			finally 
			{
				ShowCurrentFile();
			}
		}

		/// <summary>
		/// The Save menu is only enabled after Open succeeded, so m_File is set by then.
		/// </summary>
		private void Save()
		{
			Save( m_File );
		}

		#region XML-PatchFile Operations

		/// <summary>
		/// Saves current loaded files patched changes to the specified patch file.
		/// </summary>
		private void CreatePatchFile( string file )
		{
			try
			{
				UpdateStatus( "Creating patch file..." );

				// FileMode.Create truncates an existing patch file, so entries it held that are
				// not in m_Patches are gone.
				FileStream fs = new FileStream( file, FileMode.Create );
				// UTF-8 holds every text of every language. The XML declaration names that
				// encoding, so XmlDocument can decode the file on load.
				XmlTextWriter writer = new XmlTextWriter( fs, Encoding.UTF8 );
		
				//<?xml version="1.0" ?>
				writer.WriteStartDocument();

				//<localizations>
				writer.WriteStartElement( "localizations" );
				writer.WriteStartElement( "language" );
				writer.WriteString( m_Language );
				writer.WriteEndElement();

				// Write all elements in our Patches table as <cliloc/> children
				foreach ( ClilocEntry entry in m_Patches.Values )
				{
					WriteXmlDefinition( writer, entry );
				}

				//</localizations>
				writer.WriteEndElement(); 
				writer.WriteEndDocument();
				writer.Close();

				fs.Close();

				// Patch Save afterwards writes to this path.
				m_PatchFile = file;

				MessageBox.Show( "UO Localization successfully saved the patch file!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
			catch
			{
				DialogResult result = MessageBox.Show( "UO Localization failed to save the selected patch file.\r\n\r\n Do you wish to try to save again?", "Failed", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error );

				if ( result == DialogResult.Retry )
				{
					CreatePatchFile( file );
				}
			}
			finally
			{
				ShowCurrentFile();
			}
		}

		private void CreatePatchFile()
		{
			CreatePatchFile( m_PatchFile );
		}

		/// <summary>
		/// Asks for a language through the Patch dialog before asking for a path. Cancel stops, OK
		/// takes the new language, and any other result goes on with the current one.
		/// </summary>
		private void ShowSavePatchDialog()
		{
			Patch save = new Patch();
			DialogResult result = save.ShowDialog();

			if ( result == DialogResult.Cancel )
				return;

			if ( result == DialogResult.OK )
			{
				// Update our language
				m_Language = save.Language;
			}

			DialogResult fileResult = saveFileDialog2.ShowDialog();

			if ( fileResult == DialogResult.OK )
			{
				string file = saveFileDialog2.FileName;

				// Create our patch file
				CreatePatchFile( file );
			}
		}

		/// <summary>
		/// Example: entry 3000001 with text "Hello World" and flag 1 becomes cliloc id="3000001"
		/// with a text child "Hello World" and a flag child "1".
		/// </summary>
		private void WriteXmlDefinition( XmlTextWriter writer, ClilocEntry entry )
		{
			//<cliloc id="3000001">
			writer.WriteStartElement( "cliloc" );
			writer.WriteAttributeString( "id", entry.Number.ToString() );
			//	<text>Hello World</text>
			writer.WriteStartElement( "text" );
			writer.WriteString( entry.Text );
			writer.WriteEndElement();
			//	<flag>1</flag>
			writer.WriteStartElement( "flag" );
			writer.WriteString( ((byte)entry.Flag).ToString() );
			writer.WriteEndElement();
			//</cliloc>
			writer.WriteEndElement();
		}

		#endregion

		#endregion

		#region Generic Information

		/// <summary>
		/// Replaces every row with one per entry in ascending number order, so each entry's
		/// ItemIndex equals its position in the table. Reload calls only this, so it redraws from
		/// memory and does not reread the file.
		/// </summary>
		private void UpdateList()
		{
			// Lock the List so we cant modify the active file during its update
			UpdateMenus( Disable );

			// BeginUpdate holds off repainting until EndUpdate, so the list is not redrawn for
			// each of the thousands of rows added.
			listView1.BeginUpdate();
			listView1.Items.Clear();

			UpdateStatus( "Loading..." );

			// For all localization strings
			foreach ( ClilocEntry entry in m_Strings.Values )
			{
				// Convert to ListViewItem
				ListViewItem item = CreateItem( entry );

				// Add to our ListView control
				listView1.Items.Add( item );

				// Remember it index for to generate our ClilocEntry to ListViewItem lookup
				entry.ItemIndex = item.Index;
			}

			listView1.EndUpdate();

			// UnLock the List so we can use it normally
			UpdateMenus( Enable );

			// Show current opened file
			ShowCurrentFile();
		}

		public void Highlight( ListViewItem item )
		{
			// MultiSelect is off, so selecting this row clears the previous selection.
			item.Selected = true;
			listView1.EnsureVisible( item.Index );
		}

		/// <summary>
		/// Selects and scrolls to the row for a number, or reports that it does not exist.
		/// </summary>
		public void Goto( int number )
		{
			// The SortedList indexer returns null for a missing key instead of throwing, which the
			// null check handles.
			ClilocEntry entry = (ClilocEntry) m_Strings[ number ];

			if ( entry == null )
			{
				MessageBox.Show( "No localization was found with that number.", "Not Found", MessageBoxButtons.OK, MessageBoxIcon.Error );
				return;
			}
                
			// Relies on ItemIndex still matching the row position, which holds because rows are
			// only cleared and rebuilt in UpdateList or appended at the end.
			ListViewItem item = listView1.Items[ entry.ItemIndex ];

			Highlight( item );
		}

		#endregion

		#region Delegated Operations

		/// <summary>
		/// Column 0 holds the text and column 1 holds the number. The copy helpers and
		/// listView1_DoubleClick read them by these positions.
		/// </summary>
		public static ListViewItem CreateItem( ClilocEntry entry )
		{
			ListViewItem item = new ListViewItem( entry.Text );
			item.SubItems.Add( entry.Number.ToString() );
			return item;
		}

		public static void CopyText( ListViewItem item )
		{
			Clipboard.SetDataObject( item.Text );
		}

		public static void CopyNumber( ListViewItem item )
		{
			Clipboard.SetDataObject( item.SubItems[1].Text );
		}

		public static void CopyEntry( ListViewItem item )
		{
			// Produces the text and number separated by a tab, for example "Hello\t3000001".
			StringBuilder text = new StringBuilder();
			text.Append( item.Text );
			text.Append("\t");
			text.Append( item.SubItems[1].Text );
			Clipboard.SetDataObject( text.ToString() );
		}

		#endregion

		public void Add( int index, string text )
		{
			Add( index, text, ClilocFlag.Custom );
		}

		/// <summary>
		/// Creates an entry, appends its row, selects it and registers it as a patch. A number
		/// already in m_Strings makes the first Add throw before the list or patches change.
		/// </summary>
		public void Add( int index, string text, ClilocFlag flag )
		{
			// Generate our new ClilocEntry
			ClilocEntry entry = new ClilocEntry( index, text, flag );

			// Register into our Strings table
			m_Strings.Add( index, entry );

			// Create a new ListViewItem
			ListViewItem item = CreateItem( entry );

			// Add it to our list view
			listView1.Items.Add( item );

			// Remember its index for our ClilocEntry to ListViewItem lookup
			entry.ItemIndex = item.Index;

			// Highlight our new ListViewItem
			Highlight( item );

			// Register into our Patch table
			m_Patches[ index ] = entry;
		}

		/// <summary>
		/// Changes the text of an existing entry and its row and registers it as a patch.
		/// </summary>
		public void Modify( ClilocEntry entry, ListViewItem item, string text )
		{
			entry.Text = text;
			item.Text = text;

			m_Patches[ entry.Number ] = entry;

			// Custom entries keep their flag, so View filtered by Custom still lists them after
			// editing; others become Modified.
			if ( entry.Flag != ClilocFlag.Custom )
			{
				entry.Flag = ClilocFlag.Modified;
			}
		}

		#region Class Specific

		/// <summary>
		/// Dumps all loaded localizations to the specified text file.
		/// </summary>
		public void DumpClilocs( string file )
		{
			try
			{
				UpdateStatus( "Dumping to text file..." );

				// StreamWriter on a plain path overwrites an existing file.
				StreamWriter writer = new StreamWriter( file );

				foreach ( ClilocEntry entry in m_Strings.Values )
				{
					writer.WriteLine( "*********************" );
					writer.WriteLine( "ID: {0}", entry.Number );
					writer.WriteLine();
					writer.WriteLine( entry.Text );
				}

				writer.Close();

				ShowCurrentFile();

				MessageBox.Show( "UO Localization successfully dumped the clilocs to the specified text file.", "Save successful", MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
			catch
			{
				MessageBox.Show( "UO Localization was not able to dump the clilocs to the specified text file.", "Save failed", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		#endregion

		#endregion

		#region Menu operations

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			// Warn user about creation of new file, leaving loaded file note changed
			DialogResult result = MessageBox.Show( "This will create a completely new cliloc file and leave your current file unedited. \n\n Are you sure?", "Save new file", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation );

			if ( result == DialogResult.Yes )
			{
				DialogResult save = saveFileDialog1.ShowDialog();

				if ( save == DialogResult.OK )
				{
					string file = saveFileDialog1.FileName;

					// Create our save file
					Save( file );
				}
			}
		}

		private void menuItem6_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void menuItem8_Click(object sender, System.EventArgs e)
		{
			// Show the Go window and events
			Go form = new Go();
			// Opened with Show rather than ShowDialog, so the main window stays usable while it is
			// open; the same holds for the other windows opened below.
			form.Show();
		}

		private void menuItem11_Click(object sender, System.EventArgs e)
		{
			DialogResult result = openFileDialog1.ShowDialog();

			if ( result == DialogResult.OK )
			{
				string file = openFileDialog1.FileName;

				// Create our loading file
				Open( file );
			}
		}

		private void menuItem12_Click(object sender, System.EventArgs e)
		{
			UpdateList();
		}

		private void menuItem2_Click( object sender, EventArgs e )
		{
			// Call our save method
			Save();
		}

		private void menuItem10_Click( object sender, EventArgs e )
		{
			Find form = new Find();
			form.Show();
		}

		private void menuItem15_Click( object sender, EventArgs e )
		{
			// Show our Add new window and events
			Add form = new Add();
			form.Show();
		}

		private void menuItem18_Click1( object sender, EventArgs e )
		{
			// Show all changes made to the entries.
			View form = new View( ClilocFlag.Modified );
			form.Show();
		}

		private void menuItem19_Click( object sender, EventArgs e )
		{
			// Show all your own custom text
			View form = new View( ClilocFlag.Custom );
			form.Show();
		}

		private void listView1_DoubleClick( object sender, EventArgs e )
		{
			ListViewItem item = listView1.FocusedItem;

			if ( item != null )
			{
				// Column 1 holds the number as CreateItem wrote it, so the parse reads back the
				// key into m_Strings.
				int number = int.Parse( item.SubItems[1].Text );
				ClilocEntry entry = (ClilocEntry) m_Strings[ number ];

				Edit form = new Edit( entry, item );
				form.Show();
			}
		}

		private void menuItem13_Click(object sender, EventArgs e)
		{
			// Show our Credit/About window
			About form = new About();
			form.Show();
		}

		private void menuItem4_Click(object sender, EventArgs e)
		{
			// Save our changes to a patch file
			CreatePatchFile();
		}

		private void menuItem20_Click(object sender, EventArgs e)
		{
			DialogResult result = openFileDialog2.ShowDialog();

			if ( result == DialogResult.OK )
			{
				LoadPatchFile( openFileDialog2.FileName );
			}		
		}

		private void menuItem21_Click(object sender, EventArgs e)
		{
			// Save our changes to a patch file
			CreatePatchFile();
		}

		private void menuItem22_Click(object sender, EventArgs e)
		{
			// Show our Save Patch...
			ShowSavePatchDialog();
		}

		private void menuItem4_Click1(object sender, System.EventArgs e)
		{
			ListViewItem item = listView1.FocusedItem;

			if ( item != null )
			{
				CopyText( item );
			}
		}

		private void contextMenu1_Popup( object sender, EventArgs e )
		{
			// All three copy items act on the focused row, so they are enabled only when one
			// exists.
			if ( listView1.FocusedItem != null )
			{
				for ( int i=0; i < contextMenu1.MenuItems.Count; i++ )
					contextMenu1.MenuItems[i].Enabled = true;
			}
			else
			{
				for ( int i=0; i < contextMenu1.MenuItems.Count; i++ )
					contextMenu1.MenuItems[i].Enabled = false;
			}
		}

		private void menuItem16_Click(object sender, EventArgs e)
		{
			ListViewItem item = listView1.FocusedItem;

			if ( item != null )
			{
				CopyNumber( item );
			}
		}

		private void menuItem23_Click(object sender, EventArgs e)
		{
			ListViewItem item = listView1.FocusedItem;

			if ( item != null )
			{
				CopyEntry( item );
			}
		}

		private void menuItem24_Click(object sender, EventArgs e)
		{
			DialogResult result = saveFileDialog3.ShowDialog();

			if ( result == DialogResult.OK )
			{
				string file = saveFileDialog3.FileName;

				// Dump our localization file to a text file
				DumpClilocs( file );
			}
		}

		#endregion

	}

}
