/*
 * Fills a list with Display.CreateItem rows for every loaded entry whose Flag equals the one
 * given. Double-clicking a row selects that entry's number in the main list.
 */
using System;
using System.Windows.Forms;

namespace tClilocEditor
{

	/// <summary>
	/// Lists every loaded localization that has the given flag.
	/// </summary>
	public class View : Form
	{
		private ListView listView1;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;

		public View( ClilocFlag flag )
		{
			InitializeComponent();

			// ToLower covers the whole title, so ClilocFlag.Modified gives "all modified".
			Text = String.Format( "All {0}", flag ).ToLower();

			foreach ( ClilocEntry entry in Display.Instance.Strings.Values )
			{
				if ( entry.Flag == flag )
					listView1.Items.Add( Display.CreateItem( entry ) );
			}
		}

		private void InitializeComponent()
		{
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1,
																						this.columnHeader2});
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Text";
			this.columnHeader1.Width = 389;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Number";
			this.columnHeader2.Width = 91;
			// 
			// View
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(504, 296);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.listView1});
			this.Name = "View";
			this.ResumeLayout(false);

		}

		private void listView1_DoubleClick( object sender, EventArgs e )
		{
			ListViewItem item = listView1.FocusedItem;

			// With no focused row, nothing happens.
			if ( item != null )
			{
				// Column 1 holds the number, as Display.CreateItem lays it out
				Display.Instance.Goto( int.Parse( item.SubItems[1].Text ) );
			}
		}
	}

}
