using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Evteria.ComDriver;

namespace Evteria.RemoteOperator
{
    /// <summary>
    /// The program's main window: the ComConfig control sets up the connection, the RemoteDisplay shows and
    /// operates the PLC's screen, the menu holds a command for each call of the two controls, and the status
    /// line reports what the commands and the display's OnStop tell.
    /// </summary>
    public class MainForm : Form
    {
        internal readonly Evteria.ComConfig.Lite.ComConfig ComConfig = new Evteria.ComConfig.Lite.ComConfig { Dock = DockStyle.Left };
        internal readonly RemoteDisplay Display = new RemoteDisplay { Dock = DockStyle.Fill, TabStop = true };
        internal readonly ToolStripStatusLabel Status = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        internal readonly ToolStripProgressBar Progress = new ToolStripProgressBar { Visible = false };
        internal readonly Dictionary<string, ToolStripMenuItem> Commands = new Dictionary<string, ToolStripMenuItem>();

        /// <summary>
        /// Asks the user for a file with the dialog made by the given call; null when cancelled. Tests put a path in its place.
        /// </summary>
        internal Func<Func<FileDialog>, string> AskPath = makeDialog =>
        {
            using (FileDialog dialog = makeDialog())
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        };

        private const string CacheFilter = "Cache files (*.urc)|*.urc|All files (*.*)|*.*";
        private const string SettingsFilter = "Settings (*.xml)|*.xml|All files (*.*)|*.*";

        public MainForm()
        {
            Text = "Remote Operator";
            Size = new Size(1200, 720);
            var menu = new MenuStrip();
            menu.Items.Add(menuOf("&File",
                command("Open settings...", openSettings), command("Save settings...", saveSettings), command("Save image...", saveImage)));
            menu.Items.Add(menuOf("&Display",
                command("Connect and run", connectAndRun), command("Stop", stop), command("Refresh", refresh),
                command("Display only", () => viewMode(en_ViewMode.DisplayOnly)),
                command("Display with case", () => viewMode(en_ViewMode.DisplayWithCase))));
            menu.Items.Add(menuOf("&Cache",
                command("Use cache file", useCacheFile), command("Import cache file...", importCacheFile),
                command("Create cache file from PLC...", createCacheFile), command("Get CRC from PLC", getCrc)));
            Commands["Display only"].Checked = true;
            Commands["Use cache file"].CheckOnClick = true;
            var statusStrip = new StatusStrip();
            statusStrip.Items.AddRange(new ToolStripItem[] { Status, Progress });

            // The display takes the keyboard when clicked, so its own key handlers get the keys.
            Display.MouseDown += (sender, e) => Display.Focus();
            Display.OnStop += (sender, e) => onUiThread(delegate
            {
                Commands["Get CRC from PLC"].Enabled = true;
                Status.Text = "Stopped: " + e.StopReason + (e.Exception == null ? "" : " - " + e.Exception.Message);
            });

            // The last added docks first: menu on top, status below, ComConfig on the left, the display fills the rest.
            Controls.Add(Display);
            Controls.Add(ComConfig);
            Controls.Add(statusStrip);
            Controls.Add(menu);
            MainMenuStrip = menu;
        }

        private static ToolStripMenuItem menuOf(string text, params ToolStripItem[] items)
        {
            var menu = new ToolStripMenuItem(text);
            menu.DropDownItems.AddRange(items);
            return menu;
        }

        private ToolStripMenuItem command(string text, Func<Task> handler)
        {
            // Every failure of a command is shown on the status line.
            var item = new ToolStripMenuItem(text);
            item.Click += async (sender, e) =>
            {
                try
                {
                    // A menu item takes no focus: the field being edited is left here, as a click on the display
                    // would leave it, so its value is validated and taken before the command reads the settings.
                    ActiveControl = Display;
                    await handler();
                }
                catch (Exception ex)
                {
                    setStatus(text.TrimEnd('.') + " failed: " + ex.Message);
                }
            };
            Commands[text] = item;
            return item;
        }

        private ToolStripMenuItem command(string text, Action handler)
        {
            return command(text, () => { handler(); return Task.CompletedTask; });
        }

        private void setStatus(string text)
        {
            onUiThread(delegate { Status.Text = text; });
        }

        private void onUiThread(MethodInvoker action)
        {
            if (InvokeRequired)
            {
                BeginInvoke(action);
                return;
            }
            action();
        }

        /// <summary>
        /// A PLC from the ComConfig settings, made as PlcInformationPresenter makes it. Connecting blocks, so it
        /// runs on a worker.
        /// </summary>
        private Task<PLC> getPlc()
        {
            PlcComConfig config = ComConfig.GetPlcComConfig();
            Channel channel = config.Channel;
            // ForceJazz applies only to network channels; a serial channel always passes false.
            bool forceJazz = (channel is Ethernet || channel is EthernetListener || channel is ListenerClient) && config.ForceJazz;
            setStatus("Connecting (" + config + ")...");
            return Task.Run(() => config.RequirePlcName
                ? PLCFactory.GetPLC(channel, config.UnitID, config.PlcName, forceJazz)
                : PLCFactory.GetPLC(channel, config.UnitID, forceJazz));
        }

        private async Task connectAndRun()
        {
            Display.Plc = await getPlc();
            Display.Run();
            // Get CRC sets the display's PLC from the settings, which must not change under a running session.
            Commands["Get CRC from PLC"].Enabled = false;
            Display.Focus();
            setStatus("Running: " + Display.Plc.Version.OPLCModel);
        }

        private void stop()
        {
            // The display stops on its next tick and then raises OnStop, which the status line shows.
            Display.Stop();
        }

        private void refresh()
        {
            Display.RefreshScreen();
        }

        private void viewMode(en_ViewMode mode)
        {
            Display.ViewMode = mode;
            Commands["Display only"].Checked = mode == en_ViewMode.DisplayOnly;
            Commands["Display with case"].Checked = mode == en_ViewMode.DisplayWithCase;
        }

        private void useCacheFile()
        {
            // Read by the display at the next Run.
            Display.UseCacheFile = Commands["Use cache file"].Checked;
        }

        private void saveImage()
        {
            Bitmap image = Display.GetImage();
            if (image == null)
            {
                setStatus("No screen to save: the display is not running.");
                return;
            }
            string path = AskPath(() => new SaveFileDialog { Filter = "PNG image (*.png)|*.png", DefaultExt = "png" });
            if (path != null)
            {
                image.Save(path, ImageFormat.Png);
                setStatus("Image saved to " + path);
            }
            image.Dispose();
        }

        private void importCacheFile()
        {
            string path = AskPath(() => new OpenFileDialog { Filter = CacheFilter });
            if (path != null)
            {
                Display.ImportCacheFile(path, true);
                setStatus("Cache file imported: " + path);
            }
        }

        private async Task createCacheFile()
        {
            string path = AskPath(() => new SaveFileDialog { Filter = CacheFilter, DefaultExt = "urc" });
            if (path == null)
            {
                return;
            }
            PLC plc = await getPlc();
            Progress.Visible = true;
            try
            {
                await Task.Run(() => Display.CreateCacheFileFromPLC(plc, path, showProgress));
                setStatus("Cache file created: " + path);
            }
            finally
            {
                Progress.Visible = false;
            }
        }

        /// <summary>
        /// Called from the worker that creates the cache file; the values are taken there, as the progress object is reused.
        /// </summary>
        private void showProgress(RequestProgress progress)
        {
            int minimum = progress.Minimum, maximum = progress.Maximum, value = progress.Value;
            string text = progress.Text;
            onUiThread(delegate
            {
                Progress.Minimum = minimum;
                Progress.Maximum = maximum;
                Progress.Value = Math.Max(minimum, Math.Min(maximum, value));
                Status.Text = text;
            });
        }

        private async Task getCrc()
        {
            // Not while a session runs (the command is disabled then), so the PLC can be the one the settings name now.
            Display.Plc = await getPlc();
            Dictionary<string, int> crcs = await Display.GetCRCFromPLCAsync();
            setStatus("CRC from PLC: " + (crcs.Count == 0 ? "none for this model" : string.Join(", ", crcs.Select(crc => crc.Key + " = 0x" + crc.Value.ToString("X8")))));
        }

        private void openSettings()
        {
            string path = AskPath(() => new OpenFileDialog { Filter = SettingsFilter });
            if (path != null)
            {
                ComConfig.Load(path);
                setStatus("Settings loaded from " + path);
            }
        }

        private void saveSettings()
        {
            string path = AskPath(() => new SaveFileDialog { Filter = SettingsFilter, DefaultExt = "xml" });
            if (path != null)
            {
                ComConfig.Save(path);
                setStatus("Settings saved to " + path);
            }
        }
    }
}
