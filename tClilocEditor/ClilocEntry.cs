using System;

namespace tClilocEditor
{

	/// <summary>
	/// One localization of a cliloc table: its number, its text and its flag.
	/// </summary>
	public class ClilocEntry
	{
		private int			m_Number;
			public int Number{ get { return m_Number; } }
		private string			m_Text;
			public string Text{ get { return m_Text; } set { m_Text = value; } }
		private ClilocFlag		m_Flag;
			public ClilocFlag Flag{ get { return m_Flag; } set { m_Flag = value; } }
		private int			m_ItemIndex;
			/// <summary>
			/// The row of Display's list that shows this entry.
			/// </summary>
			public int ItemIndex{ get { return m_ItemIndex; } set { m_ItemIndex = value; } }

		public ClilocEntry( int number, string text, ClilocFlag flag )
		{
			m_Number = number;
			m_Text = text;
			m_Flag = flag;
		}
	}

}
