/*
 * Edits one entry's text: OK passes the entry and main-list row kept by the constructor, with the
 * new text, to Display.Instance.Modify, while Cancel or Escape closes with nothing changed.
 */
using System;
using System.Windows.Forms;

namespace tClilocEditor
{

	/// <summary>
	/// Edits the text of one localization.
	/// </summary>
	public class Edit : Form
	{
		private Label label1;
		private TextBox textBox1;
		private Button button1;
		private Button button2;

		private ClilocEntry		m_Entry;
		private ListViewItem		m_Item;

		public Edit( ClilocEntry entry, ListViewItem item )
		{
			InitializeComponent();

			m_Entry = entry;
			m_Item = item;

			label1.Text = String.Format( "Number: {0}", entry.Number );
			textBox1.Text = entry.Text;
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(352, 20);
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(8, 32);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox1.Size = new System.Drawing.Size(352, 96);
			this.textBox1.TabIndex = 0;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(208, 136);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(72, 24);
			this.button1.TabIndex = 1;
			this.button1.Text = "OK";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(288, 136);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(72, 24);
			this.button2.TabIndex = 2;
			this.button2.Text = "Cancel";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// Edit
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.button2;
			this.ClientSize = new System.Drawing.Size(368, 168);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.button2,
																		  this.button1,
																		  this.textBox1,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "Edit";
			this.Text = "Edit";
			this.ResumeLayout(false);

		}

		private void button1_Click( object sender, EventArgs e )
		{
			// Per the tests, a plain entry becomes Modified here while a custom one stays Custom.
			Display.Instance.Modify( m_Entry, m_Item, textBox1.Text );
			Close();
		}

		private void button2_Click( object sender, EventArgs e )
		{
			Close();
		}
	}

}
