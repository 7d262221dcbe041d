/*
 * Exercises the gamepad picture and its setup form through their input paths: a View subclass
 * feeds pad masks, keys, clicks and paints to GamepadView and records each Selected name. The form
 * tests point the XINPUT_PAD variable at a temporary file and round-trip the deadzone through
 * settings.json. The environment and the settings file are shared by the whole process, which is
 * why all these tests sit in one class.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

// One class, so that the tests that share XINPUT_PAD and settings.json never run at once.
public class ControllerSetupTests
{
    // Reaches GamepadView's protected input handlers and records what it selects.
    class View : GamepadView
    {
        /// <summary>
        /// Holds the most recent Selected name; tests reset it to null to see whether a later call
        /// selects anything.
        /// </summary>
        internal string Last;
        internal View() { Selected += n => Last = n; }
        /// <summary>
        /// The assertion checks that the view claims the key as input, so arrow keys reach
        /// OnKeyDown instead of moving focus.
        /// </summary>
        internal void Key(Keys key) { Assert.True(IsInputKey(key)); OnKeyDown(new KeyEventArgs(key)); }
        internal void ClickAt(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        internal void PaintAt(int width, int height)
        {
            Size = new Size(width, height);
            // Painting into an offscreen bitmap lets the view work out its layout without showing
            // a window.
            using (Bitmap bitmap = new Bitmap(width, height)) using (Graphics g = Graphics.FromImage(bitmap)) OnPaint(new PaintEventArgs(g, ClientRectangle));
        }
    }

    [Fact]
    public void OnlyNewlyPressedButtonsSelectAndTheFirstInListOrderWins()
    {
        View view = new View();
        view.UpdatePad(new Pad { buttons = 0x1010 });
        Assert.Equal("A", view.Last);
        view.Last = null;
        // Repeating the same mask presses nothing new, so nothing is selected; the next mask adds
        // only 0x20, which must select Back.
        view.UpdatePad(new Pad { buttons = 0x1010 });
        Assert.Null(view.Last);
        view.UpdatePad(new Pad { buttons = 0x1030 });
        Assert.Equal("Back", view.Last);
    }

    [Fact]
    public void LeftAndRightCycleAndWrap()
    {
        View view = new View();
        view.Key(Keys.Right);
        Assert.Equal("LT", view.Last);
        view.Key(Keys.Left);
        Assert.Equal("Start", view.Last);
        view.Key(Keys.Right);
        Assert.Equal("LT", view.Last);
    }

    [Fact]
    public void ClickMapsThroughTheLastPaintsScaleAndOffsets()
    {
        View view = new View();
        view.PaintAt(1500, 700); // scale 2, offsets 150 and 0: A's centre 464,198 lands at 1078,396
        view.ClickAt(1078, 396);
        Assert.Equal("A", view.Last);
    }

    [Fact]
    public void PadPressSelectsAndLabelDescribesItAndNoPadFileLeavesItDisconnected()
    {
        string pad = Path.GetTempFileName();
        try
        {
            using (ControllerSetup form = new ControllerSetup())
            {
                // A path with no file behind it must leave the view disconnected after Poll.
                Environment.SetEnvironmentVariable("XINPUT_PAD", pad + ".missing");
                form.Poll();
                Assert.False(form.view.Connected);
                File.WriteAllText(pad, "1000 0 255 16384 0 0 0");
                Environment.SetEnvironmentVariable("XINPUT_PAD", pad);
                form.Poll();
                Assert.True(form.view.Connected);
                Assert.Equal("A: " + GamepadView.Description("A"), form.info.Text);
            }
        }
        finally { File.Delete(pad); }
    }

    [Fact]
    public void DeadzoneIsReadFromAndWrittenBackToSettings()
    {
        string settings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "settings.json");
        // Deleting the file first makes the form start from its default of 0.24.
        File.Delete(settings);
        try
        {
            using (ControllerSetup form = new ControllerSetup())
            {
                Assert.Equal(.24f, form.view.Deadzone);
                form.deadzone.Value = .5m;
            }
            // The file is checked only after the form is disposed, by which point the changed
            // value has been written.
            Assert.Equal("{\"Deadzone\":0.5}", File.ReadAllText(settings));
            using (ControllerSetup form = new ControllerSetup()) Assert.Equal(.5f, form.view.Deadzone);
        }
        finally { File.Delete(settings); }
    }
}
