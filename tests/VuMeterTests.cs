using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using VuMeterLibrary;
using Xunit;

namespace WellavexTests
{
	public class VuMeterTests
	{
		/// <summary>Feeds the meter the mouse events WinForms would raise.</summary>
		class TestMeter : VuMeter
		{
			/// <summary>
			/// Down, one move at the midpoint, then up: the sequence a drag raises.
			/// </summary>
			public void Drag(int parFromX, int parToX, int parY)
			{
				OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, parFromX, parY, 0));
				OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, (parFromX + parToX) / 2, parY, 0));
				OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, parToX, parY, 0));
			}

			public void DoubleClick(int parX, int parY)
			{
				OnMouseDoubleClick(new MouseEventArgs(MouseButtons.Left, 2, parX, parY, 0));
			}
		}

		// 400 x 60: the bar runs from x = 2 over 304 pixels, so -60..0 dBm puts -30 at 154 and -15 at 230.
		private static TestMeter NewMeter(List<string> parRaised)
		{
			TestMeter locMeter = new TestMeter();
			locMeter.Size = new System.Drawing.Size(400, 60);
			locMeter.pubSetLineNumber(3);
			locMeter.pubSetVuLevelMin(-60);
			locMeter.pubSetVuLevelRange(60);
			locMeter.pubSetTriggerLevel(-30);
			locMeter.pubEnableTriggerLevel(true);
			// Each handler logs its line number and value, so the order of raising shows in the
			// list.
			locMeter.pubTriggerLevelHandler += (n, level) => parRaised.Add("trigger " + n + " " + level);
			locMeter.pubLineModeHandler += (n, mode) => parRaised.Add("mode " + n + " " + mode);
			locMeter.pubLineNameHandler += (n, name) => parRaised.Add("name " + n + " " + name);
			return locMeter;
		}

		[Fact]
		public void DraggingTheTriggerMarkerRaisesTheNewLevelOnlyWhileChangeIsEnabled()
		{
			List<string> locRaised = new List<string>();
			TestMeter locMeter = NewMeter(locRaised);
			// Moving the marker from -30 to -15 raises nothing while changing it is disabled.
			locMeter.Drag(154, 230, 40);
			Assert.Empty(locRaised);

			locMeter.pubEnableChangeTriggerLevel(true);
			locMeter.Drag(154, 230, 40);
			Assert.Equal(new[] { "trigger 3 -15" }, locRaised);
		}

		[Fact]
		public void ChoosingAModeAndEditingTheNameRaiseTheirEvents()
		{
			List<string> locRaised = new List<string>();
			TestMeter locMeter = NewMeter(locRaised);
			locMeter.pubSetRecModes(new[] { "CNT", "VOX", "OFF" });
			// Starts in CNT, so clicking the second menu item next raises VOX.
			locMeter.pubSetLineMode("CNT");
			((ToolStripMenuItem)locMeter.ContextMenuStrip.Items[1]).PerformClick();

			// A double-click near the top left opens the name box, the meter's first child
			// control.
			locMeter.DoubleClick(30, 5);
			TextBox locBox = (TextBox)locMeter.Controls[0];
			Assert.True(locBox.Visible);
			locBox.Text = "Reception";
			// Enter through the protected OnKeyDown commits the name and hides the box.
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(locBox, new object[] { new KeyEventArgs(Keys.Enter) });

			Assert.Equal(new[] { "mode 3 VOX", "name 3 Reception" }, locRaised);
			Assert.False(locBox.Visible);
		}
	}
}
