/*
 * Each test opens a three-entry table in a shown main window, then drives the menu jobs through
 * private members and asserts on the list rows, the files written and the captions of the modal
 * boxes they raise.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using tClilocEditor;
using Xunit;
using static Tests.Harness;

namespace Tests
{
	/// <summary>
	/// The editor's File, Patching and list menu jobs, run through Display.
	/// </summary>
	public class EditorTests
	{
		[Fact]
		public void OpenFillsTheListInNumberOrderAndShowsTheFile()
		{
			// The table was written as 500002, 500000, 500001, so these rows show that Open sorts
			// by number rather than keeping file order.
			Display display = Editor();

			Assert.Equal( new[] { "Hello 500000", "Welcome to Britannia 500001", "You cannot do that. 500002" }, Rows( display ) );
			Assert.EndsWith( "cliloc.enu", display.Text );
			Assert.StartsWith( "UO Localization v2.1  - ", display.Text );
		}

		[Fact]
		public void OpenOfATableCutShortPromptsAndCancelLeavesTheEditorUsable()
		{
			Display display = Editor();
			string file = Path.Combine( Temp(), "cliloc.enu" );
			WriteTable( file, new object[] { 1, "One", 0 } );
			// This byte follows the last full record and is too short to hold another record's
			// four-byte number, so reading runs off the end.
			File.AppendAllText( file, "\u0002" );

			// Run's default answer closes the box, the same as pressing Cancel.
			Assert.Equal( new[] { "Load failed" }, Run( () => Call( display, "Open", file ) ) );

			// Save still writes the earlier file's whole table
			Click( display, "menuItem2" );
			Assert.Equal( 3, ReadTable( Get<string>( display, "m_File" ) ).Length );

			// The earlier file is still the current one, and opens again
			Call( display, "Open", Get<string>( display, "m_File" ) );
			Assert.Equal( 3, Rows( display ).Length );
		}

		[Fact]
		public void CopyMenuPutsTheFocusedRowOnTheClipboard()
		{
			Display display = Editor();
			ContextMenu menu = Get<ContextMenu>( display, "contextMenu1" );

			// No row is focused yet, so every item is disabled; focusing row 1 (500001 in number
			// order) enables them all.
			Call( display, "contextMenu1_Popup", null, EventArgs.Empty );
			Assert.All( menu.MenuItems.Cast<MenuItem>(), item => Assert.False( item.Enabled ) );

			Get<ListView>( display, "listView1" ).Items[1].Focused = true;
			Call( display, "contextMenu1_Popup", null, EventArgs.Empty );
			Assert.All( menu.MenuItems.Cast<MenuItem>(), item => Assert.True( item.Enabled ) );

			Click( display, "menuItem4" );
			Assert.Equal( "Welcome to Britannia", Clipboard.GetText() );
			Click( display, "menuItem16" );
			Assert.Equal( "500001", Clipboard.GetText() );
			Click( display, "menuItem23" );
			Assert.Equal( "Welcome to Britannia\t500001", Clipboard.GetText() );
		}

		/// <summary>
		/// 500001 already exists in the table and is changed with flag 2; 600000 is new and comes
		/// with flag 1.
		/// </summary>
		const string PatchXml = "<localizations><language>deu</language><cliloc id=\"500001\"><text>Willkommen</text><flag>2</flag></cliloc><cliloc id=\"600000\"><text>Neu</text><flag>1</flag></cliloc></localizations>";

		static string PatchFile( string xml )
		{
			string file = Path.Combine( Temp(), "patch.xml" );
			File.WriteAllText( file, xml );
			return file;
		}

		[Fact]
		public void ReloadRebuildsTheListInNumberOrder()
		{
			Display display = Editor();
			display.Add( 499999, "First" );
			// Add puts the new row at the end of the list, not in number order.
			Assert.Equal( "First 499999", Rows( display ).Last() );

			// Reload rebuilds every row, so 499999 moves to the top and row indexes shift; Goto
			// must then find 500000 at row 1.
			Click( display, "menuItem12" );

			Assert.Equal( new[] { "First 499999", "Hello 500000", "Welcome to Britannia 500001", "You cannot do that. 500002" }, Rows( display ) );
			display.Goto( 500000 );
			Assert.Equal( "Hello 500000", Selected( display ) );
		}

		[Fact]
		public void SaveAsWritesEveryChangeAndLaterSavesGoToTheNewFile()
		{
			Display display = Editor();
			string original = Get<string>( display, "m_File" );
			string file = Path.Combine( Temp(), "cliloc.new" );
			Modify( display, 500001, "Welcome" );
			display.Add( 499999, "First" );

			// Entries are written in number order with their flags: Add gave 499999 flag 1, Modify
			// gave 500001 flag 2, and untouched entries keep 0.
			Assert.Equal( new[] { "Success" }, Run( () => Call( display, "Save", file ) ) );
			Assert.Equal( new[] { "499999 First 1", "500000 Hello 0", "500001 Welcome 2", "500002 You cannot do that. 0" }, ReadTable( file ) );

			display.Add( 600000, "Last" );
			// After Save As the new file is the current one, so a plain Save writes 600000 there
			// and leaves the original's three records alone.
			Click( display, "menuItem2" );
			Assert.Equal( "600000 Last 1", ReadTable( file ).Last() );
			Assert.Equal( 3, ReadTable( original ).Length );

			Call( display, "Open", file );
			Assert.Equal( new[] { "First 499999", "Hello 500000", "Welcome 500001", "You cannot do that. 500002", "Last 600000" }, Rows( display ) );
			Assert.Equal( ClilocFlag.Modified, ( (ClilocEntry) display.Strings[ 500001 ] ).Flag );
		}

		[Fact]
		public void DumpWritesEachEntryUnderItsNumber()
		{
			Display display = Editor();
			string file = Path.Combine( Temp(), "dump.txt" );

			Assert.Equal( new[] { "Save successful" }, Run( () => display.DumpClilocs( file ) ) );
			// Carriage returns are stripped so the check holds whichever line ending the writer
			// uses.
			Assert.StartsWith( "*********************\nID: 500000\n\nHello\n*********************\nID: 500001\n", File.ReadAllText( file ).Replace( "\r", "" ) );
		}

		[Fact]
		public void OpenPatchFileSetsAndAddsEntriesAndTakesItsLanguage()
		{
			Display display = Editor();

			Assert.Equal( new[] { "Success" }, Run( () => Call( display, "LoadPatchFile", PatchFile( PatchXml ) ) ) );

			// The patch text replaces 500001 in its row, and 600000 joins after the existing
			// entries.
			Assert.Equal( new[] { "Hello 500000", "Willkommen 500001", "You cannot do that. 500002", "Neu 600000" }, Rows( display ) );
			Assert.Equal( ClilocFlag.Modified, ( (ClilocEntry) display.Strings[ 500001 ] ).Flag );
			Assert.Equal( ClilocFlag.Custom, ( (ClilocEntry) display.Patches[ 600000 ] ).Flag );
			Assert.Equal( "deu", Get<string>( display, "m_Language" ) );
			Assert.True( Get<MenuItem>( display, "menuItem21" ).Enabled );
		}

		[Fact]
		public void OpenPatchFileAsksBeforeOverwritingAnEarlierPatch()
		{
			Display display = Editor();
			Run( () => Call( display, "LoadPatchFile", PatchFile( PatchXml ) ) );
			string other = PatchFile( PatchXml.Replace( "Willkommen", "Hallo" ) );

			// Both entries of the second file were already patched, so one conflict box appears
			// for each, even for 600000 whose text is unchanged; answering No keeps the earlier
			// text.
			Assert.Equal( new[] { "Localization conflict", "Localization conflict", "Success" }, Run( () => Call( display, "LoadPatchFile", other ), Press( "No" ) ) );
			Assert.Equal( "Willkommen 500001", Rows( display )[1] );

			Run( () => Call( display, "LoadPatchFile", other ), Press( "Yes" ) );
			Assert.Equal( "Hallo 500001", Rows( display )[1] );
		}

		[Fact]
		public void PatchSaveWritesEveryPatchedEntryWithTheLanguage()
		{
			Display display = Editor();
			string file = PatchFile( PatchXml );
			Run( () => Call( display, "LoadPatchFile", file ) );
			Modify( display, 500000, "你好" );

			// menuItem21 writes back into the patch file that was loaded.
			Assert.Equal( new[] { "Success" }, Click( display, "menuItem21" ) );

			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.Load( file );
			// The new 500000 entry lands after the language element and before 500001 and 600000,
			// so entries are written in number order.
			Assert.Equal( PatchXml.Replace( "</language>", "</language><cliloc id=\"500000\"><text>你好</text><flag>2</flag></cliloc>" ), doc.DocumentElement.OuterXml );

			Display again = Editor();
			Run( () => Call( again, "LoadPatchFile", file ) );
			Assert.Equal( new[] { "你好 500000", "Willkommen 500001", "You cannot do that. 500002", "Neu 600000" }, Rows( again ) );
		}
	}
}
