using System;
using System.Collections;
using System.Windows.Forms;

namespace tClilocEditor
{

	/// <summary>
	/// Selects, at each press, the next localization whose text contains the typed text.
	/// </summary>
	public class Find : Form
	{
		private TextBox textBox1;
		private Button button1;

		// Position in Display.Instance.Strings where the next search starts
		private int m_Next = 0;

		public Find()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(8, 8);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(216, 20);
			this.textBox1.TabIndex = 0;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(232, 6);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(72, 24);
			this.button1.TabIndex = 1;
			this.button1.Text = "Find next";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// Find
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(312, 36);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.button1,
																		  this.textBox1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "Find";
			this.Text = "Find";
			this.ResumeLayout(false);

		}

		private void button1_Click( object sender, EventArgs e )
		{
			string text = textBox1.Text;

			if ( text.Length == 0 )
				return;

			// Strings is sorted by number, so the search runs in number order
			SortedList strings = Display.Instance.Strings;

			for ( int i = m_Next; i < strings.Count; i++ )
			{
				ClilocEntry entry = (ClilocEntry) strings.GetByIndex( i );

				if ( entry.Text.IndexOf( text, StringComparison.OrdinalIgnoreCase ) >= 0 )
				{
					m_Next = i + 1;
					Display.Instance.Goto( entry.Number );
					return;
				}
			}

			// The next press starts again from the first localization
			m_Next = 0;

			MessageBox.Show( "No further localization contains that text.", "Not Found", MessageBoxButtons.OK, MessageBoxIcon.Information );
		}
	}

}
