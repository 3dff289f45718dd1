/*
 * Drives a ComConfig control on a form as a user would, reaching its private fields and handlers
 * by reflection, and checks what reaches the PlcComConfig it edits, the dirty bit, the favourites
 * grid and the information panel. Every test builds a Host, which picks a connection type and
 * clears the dirty bit, then edits through Enter, Select, Check and Favourite, each run inside Do.
 * Enter validates a field by moving focus away from it. Favourites are kept in a per-user file, so
 * tests that add them run inside WithoutFavourites, which puts the user's file back afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Evteria.ComConfig.Lite;
using Evteria.ComDriver;
using ExplorerBarLite;
using Xunit;
using static Evteria.Tests.TestSupport;

namespace Evteria.Tests
{
    using Action = System.Action;
    using ComConfig = Evteria.ComConfig.Lite.ComConfig;

    /// <summary>
    /// ComConfig on a form, driven the way a user drives it: choosing, typing, leaving a field
    /// (which validates it), clicking. The PLC is the stand-in, served in this process.
    /// </summary>
    public class ComConfigTests
    {
        [Fact]
        public void ChoosingEachConnectionType_ShowsItsView_AndTheGroupsOpenAndClose()
        {
            using (var host = new Host())
            {
                var views = new[] { "SerialView", "EthernetView", "ListenerView" };
                // Walks from index 2 down to 0 because Host already selected 0, so every
                // assignment is a real change. The assignment's value is always i, so the
                // comparison only orders the selection before the view's type is read in the same
                // call; for example, i = 2 gives ListenerView.
                for (int i = 2; i >= 0; i--)
                    Assert.Equal(views[i], host.Do(c => (host.Combo.SelectedIndex = i) == i ? host.View.GetType().Name : null));
                var bar = host.Get<ExplorerBar>(host.Config, "explorerBarMain");
                // Opening is polled with WaitFor rather than asserted right after the click.
                host.Do(c => Click(host.Get<Control>(bar.Groups[2], "explorerBarGroupHeader1")));
                WaitFor(() => host.Do(c => Opened(bar, 2)));
                // Clicking the open header again and then group 0's header must leave group 0 as
                // the only open group, which Opened checks.
                host.Do(c => Click(host.Get<Control>(bar.Groups[2], "explorerBarGroupHeader1")));
                host.Do(c => Click(host.Get<Control>(bar.Groups[0], "explorerBarGroupHeader1")));
                WaitFor(() => host.Do(c => Opened(bar, 0)));
            }
        }

        [Fact]
        public void EditingEthernetSettings_WritesTheConfig_AndRaisesTheDirtyBitOnARealChangeOnly()
        {
            using (var host = new Host(1))
            {
                // The same PlcComConfig object is read after the edits, so the asserts show the
                // control writes into it in place.
                var cfg = host.Do(c => c.GetPlcComConfig());
                host.Enter("ipTarget", "192.168.0.1");
                Assert.False(host.Config.DirtyBit);
                host.Enter("ipTarget", "127.0.0.1");
                Assert.True(host.Config.DirtyBit);
                host.Enter("txtTargetPort", "20300");
                host.Select("cmbProtocol", 1);
                // Combo indexes map to values: cmbRetries index 4 gives Retry 5, cmbTimeout index
                // 3 gives 2000 ms, and cmbProtocol index 1 gives UDP.
                host.Select("cmbRetries", 4);
                host.Select("cmbTimeout", 3);
                host.Select("cmbUnitID", 5);
                host.Check("chkRequirePlcName");
                host.Enter("txtPlcName", "Line1");
                host.Check("chkForceJazz");
                var ethernet = (Ethernet)cfg.Channel;
                Assert.Equal(new object[] { "127.0.0.1", 20300, EthProtocol.UDP, 5, 2000, 5, true, "Line1", true },
                    new object[] { ethernet.RemoteIP, ethernet.RemotePort, ethernet.Protocol, ethernet.Retry, ethernet.TimeOut, cfg.UnitID, cfg.RequirePlcName, cfg.PlcName, cfg.ForceJazz });

                // After the toggle the address is typed into txtHostName, and the name is still
                // stored in RemoteIP.
                host.Do(c => host.Get<Button>(host.View, "btnToggleIPHostName").PerformClick());
                host.Enter("txtHostName", "localhost");
                Assert.Equal("localhost", ((Ethernet)cfg.Channel).RemoteIP);
                // Switching to Serial and back must show the Ethernet settings again, read from
                // the config rather than lost with the view.
                host.Do(c => { host.Combo.SelectedIndex = 0; host.Combo.SelectedIndex = 1; });
                Assert.Equal(new[] { "localhost", "Line1", "UDP" }, host.Do(c => new[] { "txtHostName", "txtPlcName", "cmbProtocol" }.Select(n => host.Get<Control>(host.View, n).Text).ToArray()));
                Assert.True(host.Do(c => host.Get<CheckBox>(host.View, "chkForceJazz").Checked));
            }
        }

        [Fact]
        public void EditingListenerAndSerialSettings_WritesTheConfig()
        {
            using (var host = new Host(2))
            {
                var listener = host.Do(c => c.GetPlcComConfig());
                // Local port 0 is accepted here, while a target port of 0 is rejected in the
                // invalid-entries test.
                host.Enter("txtLocalPort", "0");
                host.Select("cmbRetries", 0);
                host.Select("cmbUnitID", 3);
                Assert.Equal(new[] { 0, 1, 3 }, new[] { ((EthernetListener)listener.Channel).LocalPort, listener.Channel.Retry, listener.UnitID });

                // The serial config is fetched after switching, because the listener object read
                // earlier belongs to the other type.
                host.Do(c => host.Combo.SelectedIndex = 0);
                var serial = host.Do(c => c.GetPlcComConfig());
                // cmbPort index 2 is COM3, cmbBaudRate index 5 is 9600, cmbDataBits index 0 is
                // Seven, index 2 of both cmbParity and cmbStopBits gives Even and Two, and
                // cmbTimeout index 0 gives 500 ms.
                host.Select("cmbPort", 2);
                host.Select("cmbBaudRate", 5);
                host.Select("cmbDataBits", 0);
                host.Select("cmbParity", 2);
                host.Select("cmbStopBits", 2);
                host.Select("cmbTimeout", 0);
                // Forcing the name makes RequirePlcName true and disables its check box, as the
                // last assert shows.
                host.Do(c => c.ForcePlcName = true);
                host.Enter("txtPlcName", "S1");
                var channel = (Serial)serial.Channel;
                Assert.Equal(new object[] { SerialPortNames.COM3, BaudRate.Baud9600, DataBits.Seven, System.IO.Ports.Parity.Even, System.IO.Ports.StopBits.Two, 500, true, "S1" },
                    new object[] { channel.PortName, channel.BaudRate, channel.DataBits, channel.Parity, channel.StopBits, channel.TimeOut, serial.RequirePlcName, serial.PlcName });
                Assert.False(host.Do(c => host.Get<CheckBox>(host.View, "chkRequirePlcName").Enabled));
            }
        }

        [Fact]
        public void Favourites_AreAddedLoadedEditedAndDeleted_AndFoundAgainAfterARestart()
        {
            WithoutFavourites(() =>
            {
                using (var host = new Host(1))
                {
                    host.Enter("ipTarget", "127.0.0.1");
                    // The second favourite is the listener on its default port 20256; the
                    // following host reads both back from the file.
                    host.Favourite("favAdd");
                    host.Do(c => host.Combo.SelectedIndex = 2);
                    host.Favourite("favAdd");
                }
                using (var host = new Host())
                {
                    Assert.Equal(new[] { "Ethernet - 127.0.0.1:20256", "Ethernet (Listen) - Port: 20256" }, host.Do(c => host.Favourites()));
                    host.Do(c => host.Grid.Rows[0].Selected = true);
                    // Loading a favourite replaces the config's channel and raises the dirty bit.
                    host.Favourite("favLoad");
                    Assert.Equal("127.0.0.1", host.Do(c => ((Ethernet)c.GetChannel()).RemoteIP));
                    Assert.True(host.Config.DirtyBit);

                    var favourites = host.Get<Control>(host.Config, "favoritesView1");
                    // Posted with BeginInvoke instead of run through Do, so the test thread does
                    // not wait on the handler while the FavoritesEdit dialog it opens is up. Cell
                    // (1, 0) is column 1, the description column that Favourites reads, in row 0.
                    host.Config.BeginInvoke(new Action(() => Call(favourites, "gridFavorites_CellDoubleClick", host.Grid, new DataGridViewCellEventArgs(1, 0))));
                    Form dialog = null;
                    WaitFor(() => (dialog = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f is FavoritesEdit)) != null);
                    dialog.Invoke(new Action(() =>
                    {
                        var view = host.Get<Panel>(dialog, "pnlView").Controls[0];
                        Assert.False(host.Get<Button>(view, "btnCheckConnection").Enabled);
                        // Setting the port and then focusing cmbRetries leaves the port field,
                        // which validates it the way Enter does.
                        Focus(host.Get<Control>(view, "txtTargetPort"), "20999");
                        host.Get<Control>(view, "cmbRetries").Focus();
                        host.Get<Button>(dialog, "btnOk").PerformClick();
                    }));
                    WaitFor(() => host.Do(c => host.Favourites()[0] == "Ethernet - 127.0.0.1:20999"));

                    // The selection is cleared first so that only row 1, the listener favourite,
                    // is deleted.
                    host.Do(c => { host.Grid.ClearSelection(); host.Grid.Rows[1].Selected = true; });
                    host.Favourite("favDelete");
                }
                using (var host = new Host())
                    Assert.Equal(new[] { "Ethernet - 127.0.0.1:20999" }, host.Do(c => host.Favourites()));
            });
        }

        [Fact]
        public void CheckConnection_ShowsTheModelOsVersionAndName_OrTheErrorWhenNothingAnswers()
        {
            // The options given here come back on the information labels: the OS and build are
            // joined as "2.5 (Build 7)".
            var standIn = StartStandIn(new StringWriter(), "--model", "V130", "--port", FreePort().ToString(), "--name", "Line1", "--os", "2.5", "--build", "7");
            using (var host = new Host(1))
            {
                host.Enter("ipTarget", "127.0.0.1");
                host.Enter("txtTargetPort", standIn.Options["port"]);
                host.Do(c => host.Get<Button>(host.View, "btnCheckConnection").PerformClick());
                var information = host.Get<Control>(host.Config, "plcInformation1");
                var bar = host.Get<ExplorerBar>(host.Config, "explorerBarMain");
                // The combo is disabled while a check runs, so its return to enabled marks the end
                // of the check.
                WaitFor(() => host.Do(c => host.Combo.Enabled && Opened(bar, 1)));
                Assert.Equal(new[] { "V130", "2.5 (Build 7)", "Line1" },
                    host.Do(c => new[] { "lblModelValue", "lblOSVersionValue", "lblPlcNameValue" }.Select(n => host.Get<Label>(information, n).Text).ToArray()));

                // A fresh free port has nothing listening on it, so the check fails and shows an
                // error box whose text is read from its private field.
                host.Enter("txtTargetPort", FreePort().ToString());
                host.Do(c => host.Get<Button>(host.View, "btnCheckConnection").PerformClick());
                Assert.False(host.Do(c => host.Combo.Enabled));
                Form box = null;
                WaitFor(() => (box = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm")) != null);
                Assert.StartsWith("No answer from the PLC on TCP:127.0.0.1:", host.Get<string>(box, "msgbox_text"));
                box.BeginInvoke(new Action(box.Close));
                WaitFor(() => host.Do(c => host.Combo.Enabled));
                // A failed check clears the model label.
                Assert.Equal("", host.Do(c => host.Get<Label>(information, "lblModelValue").Text));
            }
        }

        [Fact]
        public void SaveAndLoad_RoundTripTheSelectedConfig_AndClearTheDirtyBit()
        {
            var file = Path.GetTempFileName();
            using (var host = new Host(2))
            {
                host.Enter("txtLocalPort", "20500");
                // Save clears the dirty bit that the port edit raised.
                host.Do(c => c.Save(file));
                Assert.False(host.Config.DirtyBit);
                host.Do(c => c.SupportedChannels = 7);
                // Loading restores the Ethernet (Listen) selection, its port in both the channel
                // and the text box, and a clean dirty bit.
                host.Do(c => c.Load(file));
                Assert.Equal(new object[] { "Ethernet (Listen)", 20500, "20500", false },
                    host.Do(c => new object[] { host.Combo.Text, ((EthernetListener)c.GetChannel()).LocalPort, host.Get<Control>(host.View, "txtLocalPort").Text, c.DirtyBit }));

                // Loading an object edits a replica: the caller's object stays as it was.
                var mine = new PlcComConfig(new Ethernet("localhost", 20256, EthProtocol.TCP, 3, 1000));
                host.Do(c => c.Load(mine));
                host.Enter("txtTargetPort", "20301");
                Assert.Equal(new[] { 20301, 20256 }, new[] { host.Do(c => ((Ethernet)c.GetChannel()).RemotePort), ((Ethernet)mine.Channel).RemotePort });

                host.Do(c => c.SupportedChannels = 1);
                // With SupportedChannels at 1, the saved listener type is not offered, and Load
                // throws ApplicationException.
                Assert.Throws<ApplicationException>(() => host.Do(c => c.Load(file)));
            }
        }

        [Fact]
        public void InvalidEntries_AreRestoredFromTheConfig_AndNeitherStoredNorDirty()
        {
            using (var host = new Host(1))
            {
                var cfg = host.Do(c => c.GetPlcComConfig());
                // Each entry is invalid: the octet 300 is above 255, "10.0..1" has an empty octet,
                // and ports 0 and 70000 fall outside 1–65535. The field text returns to the
                // config's value, and neither the config nor the dirty bit changes.
                foreach (var (field, text) in new[] { ("ipTarget", "300.1.1.1"), ("ipTarget", "10.0..1"), ("txtTargetPort", "0"), ("txtTargetPort", "70000") })
                {
                    host.Enter(field, text);
                    Assert.Equal(new object[] { "192.168.0.1", 20256, false }, new object[] { ((Ethernet)cfg.Channel).RemoteIP, ((Ethernet)cfg.Channel).RemotePort, host.Config.DirtyBit });
                    Assert.Equal(field == "ipTarget" ? "192.168.0.1" : "20256", host.Do(c => host.Get<Control>(host.View, field).Text));
                }
                host.Do(c => host.Combo.SelectedIndex = 2);
                host.Do(c => c.DirtyBit = false);
                // A non-numeric local port is rejected the same way, and the text returns to
                // 20256.
                host.Enter("txtLocalPort", "x");
                Assert.Equal(new object[] { "20256", false }, host.Do(c => new object[] { host.Get<Control>(host.View, "txtLocalPort").Text, c.DirtyBit }));
            }
        }

        [Fact]
        public void SupportedChannels_OffersOnlyThoseTypesAndTheirFavourites_AndNoneIsAnError()
        {
            WithoutFavourites(() =>
            {
                using (var host = new Host(1))
                {
                    // Adds an Ethernet favourite, then a Serial one after switching to index 0.
                    host.Favourite("favAdd");
                    host.Do(c => host.Combo.SelectedIndex = 0);
                    host.Favourite("favAdd");
                    host.Do(c => c.SupportedChannels = (int)(ComConfig.Channels.Serial | ComConfig.Channels.EthernetListener));
                    // Once the Ethernet type is not offered, both the combo items and the
                    // favourites list leave it out.
                    Assert.Equal(new[] { "Serial", "Ethernet (Listen)" }, host.Do(c => host.Combo.Items.Cast<object>().Select(i => i.ToString()).ToArray()));
                    Assert.Equal(new[] { "Serial - COM1, Baud57600" }, host.Do(c => host.Favourites()));
                    // A value of 0 offers no type at all and throws InvalidEnumArgumentException.
                    Assert.Throws<InvalidEnumArgumentException>(() => host.Do(c => c.SupportedChannels = 0));
                }
            });
        }

        /// <summary>Group i is open and shown, every other one shows only its header.</summary>
        private static bool Opened(ExplorerBar bar, int i) =>
            Enumerable.Range(0, bar.Groups.Count).All(j => (bar.Groups[j].Height == 22) != (j == i)) && bar.Groups[i].Height > 200 && bar.Groups[i].Container.Visible;

        /// <summary>
        /// Raises Click through the protected OnClick method, with no mouse input.
        /// </summary>
        private static void Click(Control control) => Call(control, "OnClick", EventArgs.Empty);

        /// <summary>
        /// Looks up only non-public instance methods, which is where the form's event handlers are.
        /// </summary>
        private static void Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);

        private static void Focus(Control control, string text)
        {
            // Focus comes before the text so that the later focus change validates the edited
            // value.
            control.Focus();
            control.Text = text;
        }

        /// <summary>Runs with an empty favourites file and puts the user's own back afterwards.</summary>
        private static void WithoutFavourites(Action test)
        {
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evteria", "Favorites", "Favorites.xml");
            // The user's file is kept as bytes, or as null when there is none, so the finally
            // block knows whether to restore it or to remove the one the test made.
            var saved = File.Exists(file) ? File.ReadAllBytes(file) : null;
            try
            {
                File.Delete(file);
                test();
            }
            finally
            {
                if (saved != null) File.WriteAllBytes(file, saved);
                else File.Delete(file);
            }
        }

        /// <summary>A ComConfig on a form, on its own UI thread with a message loop.</summary>
        private sealed class Host : FormHost<ComConfig>
        {
            /// <summary>
            /// The base class receives a factory for the control and a form size 10 pixels wider
            /// and taller than the control.
            /// </summary>
            public Host(int connectionType = 0) : base(() => new ComConfig(), c => c.Size + new Size(10, 10))
            {
                // The dirty bit is cleared after the selection, so each test starts clean whatever
                // the selection set.
                Do(c => { Combo.SelectedIndex = connectionType; c.DirtyBit = false; });
            }

            public ComConfig Config => Hosted;

            public ComboBox Combo => Get<ComboBox>(Config, "cmbConnectionType");

            /// <summary>
            /// Read anew on every use, so it follows the connection type selected at that moment.
            /// </summary>
            public Control View => Get<Panel>(Config, "panel1").Controls[0];

            public DataGridView Grid => Get<DataGridView>(Get<Control>(Config, "favoritesView1"), "gridFavorites");

            /// <summary>
            /// Reads a private instance field by name and casts it to T.
            /// </summary>
            public T Get<T>(object owner, string field) =>
                (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

            /// <summary>Types into a field of the channel view and leaves it, which validates it.</summary>
            public void Enter(string field, string text) => Do(c =>
            {
                Focus(Get<Control>(View, field), text);
                // Moves focus to cmbRetries, or to cmbTimeout when cmbRetries itself was edited,
                // because focusing the edited control would not leave it.
                Get<Control>(View, field == "cmbRetries" ? "cmbTimeout" : "cmbRetries").Focus();
            });

            /// <summary>Picks an item, marks the control clean first and then expects it dirty.</summary>
            public void Select(string combo, int index) => Changed(() => Get<ComboBox>(View, combo).SelectedIndex = index);

            /// <summary>
            /// Toggles the box, so the state always changes and Changed can expect the dirty bit.
            /// </summary>
            public void Check(string box) => Changed(() => Get<CheckBox>(View, box).Checked = !Get<CheckBox>(View, box).Checked);

            private void Changed(Action change)
            {
                // Cleared and changed in separate calls; the assert then runs on the test thread
                // and fails if the change left the bit clear.
                Do(c => c.DirtyBit = false);
                Do(c => change());
                Assert.True(Config.DirtyBit);
            }

            public void Favourite(string button) => Do(c =>
            {
                var favourites = Get<Control>(c, "favoritesView1");
                // Calls the tool strip's click handler with the named button's item, as a click on
                // that button would.
                Call(favourites, "toolStrip1_ItemClicked", null, new ToolStripItemClickedEventArgs(Get<ToolStripItem>(favourites, button)));
            });

            public string[] Favourites() => Grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value).ToArray();
        }
    }
}
