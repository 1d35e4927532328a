/*
 * Drives each window as a user would. Editor, from Harness, starts a main window holding three
 * entries, menu clicks open the dialogs, and Last<T> picks up the one just opened. Enter fills a
 * form's text boxes and presses a named button, returning the captions of any message boxes
 * raised, so an empty result means no error. Rows and Selected read main-list rows as text and
 * number joined by a space.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using tClilocEditor;
using Xunit;
using static Tests.Harness;
using View = tClilocEditor.View;

namespace Tests
{
	/// <summary>
	/// The editor's windows, each opened from its menu and acting on the main window.
	/// </summary>
	public class WindowTests
	{
		[Fact]
		public void GoSelectsTheNumberAndTellsOfMistakes()
		{
			Display display = Editor();
			Click( display, "menuItem8" );
			Go go = Last<Go>();

			// 500001 is loaded, so no box appears; 123 is not, so Goto raises Not Found.
			Assert.Empty( Enter( go, "Go", "500001" ) );
			Assert.Equal( "Welcome to Britannia 500001", Selected( display ) );
			Assert.Equal( new[] { "Not Found" }, Enter( go, "Go", "123" ) );
			Assert.Equal( new[] { "Not a number" }, Enter( go, "Go", "abc" ) );
		}

		[Fact]
		public void FindSelectsEachNextMatchCaseIgnoredThenSaysThereIsNoMore()
		{
			Display display = Editor();
			Click( display, "menuItem10" );
			Find find = Last<Find>();

			// An empty search selects nothing and raises no box.
			Assert.Empty( Enter( find, "Find next", "" ) );
			Assert.Empty( Get<ListView>( display, "listView1" ).SelectedItems );

			// E matches the lowercase e in both Hello and Welcome, so each repeat moves to the
			// next match until none is left.
			Assert.Empty( Enter( find, "Find next", "E" ) );
			Assert.Equal( "Hello 500000", Selected( display ) );
			Assert.Empty( Enter( find, "Find next", "E" ) );
			Assert.Equal( "Welcome to Britannia 500001", Selected( display ) );
			Assert.Equal( new[] { "Not Found" }, Enter( find, "Find next", "E" ) );
		}

		[Fact]
		public void AddAddsACustomEntryAndRefusesATakenNumber()
		{
			Display display = Editor();
			Click( display, "menuItem15" );
			Add add = Last<Add>();

			Assert.Equal( new[] { "Number in use" }, Enter( add, "OK", "500001", "Other" ) );
			Assert.Equal( new[] { "Not a number" }, Enter( add, "OK", "x", "Other" ) );
			// Both refusals leave the table at its three loaded entries.
			Assert.Equal( 3, display.Strings.Count );

			// A free number becomes a Custom entry in Patches, is selected, and the form disposes
			// itself.
			Assert.Empty( Enter( add, "OK", "600000", "Custom" ) );
			Assert.Equal( "Custom 600000", Selected( display ) );
			Assert.Equal( ClilocFlag.Custom, ( (ClilocEntry) display.Patches[ 600000 ] ).Flag );
			Assert.True( add.IsDisposed );
		}

		[Fact]
		public void ViewListsTheEntriesOfItsFlagAndGoesToTheOneDoubleClicked()
		{
			Display display = Editor();
			// The edit makes 500001 Modified and Add makes a Custom entry, so each View lists
			// exactly one row.
			Edit( display, 1, "OK", "Welcome" );
			display.Add( 600000, "Custom" );

			Click( display, "menuItem19" );
			Assert.Equal( new[] { "Custom 600000" }, Rows( Last<View>() ) );
			Click( display, "menuItem18" );
			View modified = Last<View>();
			Assert.Equal( new[] { "Welcome 500001" }, Rows( modified ) );

			// The handler reads FocusedItem, so focusing the row first gives it a target.
			Get<ListView>( modified, "listView1" ).Items[0].Focused = true;
			Call( modified, "listView1_DoubleClick", null, EventArgs.Empty );
			Assert.Equal( "Welcome 500001", Selected( display ) );
		}

		/// <summary>
		/// Opens the Edit form for a main-list row the way the list's double-click does, then
		/// presses a button with the new text.
		/// </summary>
		static Edit Edit( Display display, int row, string button, string text )
		{
			// A double-click on a row of the main list
			Get<ListView>( display, "listView1" ).Items[ row ].Focused = true;
			Call( display, "listView1_DoubleClick", null, EventArgs.Empty );
			Edit edit = Last<Edit>();
			Enter( edit, button, text );
			return edit;
		}

		[Fact]
		public void EditAppliesTheTextOnOkAndNothingOnCancel()
		{
			Display display = Editor();

			// Cancel leaves both the row and Patches untouched.
			Assert.True( Edit( display, 1, "Cancel", "Other" ).IsDisposed );
			Assert.Equal( "Welcome to Britannia 500001", Rows( display )[1] );
			Assert.Empty( display.Patches );

			Assert.True( Edit( display, 1, "OK", "Welcome" ).IsDisposed );
			Assert.Equal( "Welcome 500001", Rows( display )[1] );
			Assert.Equal( ClilocFlag.Modified, ( (ClilocEntry) display.Patches[ 500001 ] ).Flag );

			// A custom entry stays custom
			display.Add( 600000, "Custom" );
			// Row 3 is the newly added entry, after the three loaded ones.
			Edit( display, 3, "OK", "Changed" );
			Assert.Equal( ClilocFlag.Custom, ( (ClilocEntry) display.Patches[ 600000 ] ).Flag );
		}

		[Fact]
		public void AboutShowsNameAndVersionAndCloses()
		{
			Display display = Editor();
			Click( display, "menuItem13" );
			About about = Last<About>();

			Assert.Equal( "UO Localization v2.1", about.Controls.OfType<Label>().Single().Text );
			Enter( about, "OK" );
			Assert.True( about.IsDisposed );
		}

		[Fact]
		public void PatchSaveAsTakesTheLanguageOnOkAndAsksForNoFileOnCancel()
		{
			Display display = Editor();
			Action<Form> cancel = Answer( "Cancel" ), ok = Answer( "OK" );

			// Cancel shows only the Patch form and keeps the language at enu.
			Assert.Equal( new[] { "Save patch file" }, Click( display, "menuItem22", cancel ) );
			Assert.Equal( "enu", Get<string>( display, "m_Language" ) );

			// OK goes on to the file dialog, closed here
			Assert.Equal( 2, Click( display, "menuItem22", ok ).Count );
			// OK stores the typed deu, and the count of 2 adds the file dialog to the Patch form.
			Assert.Equal( "deu", Get<string>( display, "m_Language" ) );
		}

		/// <summary>
		/// Builds a responder for each raised form: on the Patch form it types deu and presses the
		/// given button, and on any other form Press gets null.
		/// </summary>
		static Action<Form> Answer( string button )
		{
			return form =>
			{
				if ( form is Patch )
					Get<TextBox>( form, "textBox1" ).Text = "deu";

				Press( form is Patch ? button : null )( form );
			};
		}
	}
}
