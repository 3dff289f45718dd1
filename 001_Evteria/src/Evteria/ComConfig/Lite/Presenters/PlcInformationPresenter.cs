/*
 * Reads a PLC's version and name in the background and reports progress to the view through
 * events. GetPlcInformation marks the GUI busy, raises the start and state-change events, then
 * hands getPlcInformation to another thread. That worker connects using PlcComConfig, raises
 * OnGetPlcInformation with the results and OnGetPlcInformationFinished with the outcome, and then
 * restores the GUI state. PlcComConfig must be set before GetPlcInformation is called.
 */
using System;
using Evteria.ComDriver;
using System.Windows.Forms;

namespace Evteria.ComConfig.Lite.Presenters
{
    internal class PlcInformationPresenter
    {
        internal class GetPlcInformationEventArgs : EventArgs
        {
            public PlcVersion PlcVersion;
        }

        internal class GuiState
        {
            public bool GetPlcInformationButtonEnabled;
            public bool BusyCursorVisible;
        }

        /// <summary>
        /// One GuiState instance is reused as the sender of every OnGuiStateChanged event, so
        /// handlers see the same object each time.
        /// </summary>
        private GuiState m_GuiState = new GuiState{BusyCursorVisible = false, GetPlcInformationButtonEnabled = true};
        
        public event EventHandler OnGetPlcInformationStart;
        public event PlcInformation.GetPlcInformationFinishedDelegate OnGetPlcInformationFinished;
        internal event EventHandler OnGetPlcInformation;
        internal event EventHandler OnGuiStateChanged;

        public PlcComConfig PlcComConfig { get; set; }

        public void GetPlcInformation()
        {
            m_GuiState.GetPlcInformationButtonEnabled = false;
            m_GuiState.BusyCursorVisible = true;

            if (OnGetPlcInformationStart != null) OnGetPlcInformationStart(null, null);
            if (OnGuiStateChanged != null) OnGuiStateChanged(m_GuiState, null);

            MethodInvoker mi = new MethodInvoker(getPlcInformation);
            // BeginInvoke runs the worker asynchronously, so the events it raises arrive on that
            // worker thread, not on the caller's.
            mi.BeginInvoke(null, null);
        }

        private void getPlcInformation()
        {
            try
            {
                Channel channel = null;

                // Looks up the factory's channel for the same port, address or local port only to
                // learn whether it is already connected; the PLC below is built on the configured
                // channel.
                if (PlcComConfig.Channel is Serial)
                {
                    channel = PLCFactory.GetChannel((PlcComConfig.Channel as Serial).PortName);
                }
                else if (PlcComConfig.Channel is Ethernet)
                {
                    Ethernet eth = PlcComConfig.Channel as Ethernet;
                    channel = PLCFactory.GetChannel(eth.RemoteIP, eth.RemotePort);
                }
                else if (PlcComConfig.Channel is EthernetListener)
                {
                    channel = PLCFactory.GetChannel((PlcComConfig.Channel as EthernetListener).LocalPort);
                }

                bool isChannelConnected = false;
                
                if (channel != null)
                {
                    isChannelConnected = channel.Connected;
                }
                
                channel = PlcComConfig.Channel;

                bool forceJazz = false;
                // ForceJazz is honoured only for network channels; a serial channel always passes
                // false.
                if (channel is Ethernet || channel is EthernetListener || channel is ListenerClient)
                {
                    forceJazz = PlcComConfig.ForceJazz;
                }

                PLC plc;

                if (!PlcComConfig.RequirePlcName)
                {
                    plc = PLCFactory.GetPLC(channel, PlcComConfig.UnitID, forceJazz);
                }
                else
                {
                    plc = PLCFactory.GetPLC(channel, PlcComConfig.UnitID, PlcComConfig.PlcName, forceJazz);
                }

                // A failure reading the name is swallowed and leaves the name empty, whereas a
                // failure reading the version reaches the outer catch.
                string plcName = "";

                try
                {
                    plcName = plc.PlcName;
                }
                catch
                {
                }

                PlcVersion plcVersion;

                try
                {
                    plcVersion = plc.Version;
                }
                finally
                {
                    // Disconnects only when the channel was not connected beforehand, so an
                    // already open connection stays open; this runs even if reading the version
                    // throws.
                    if (!isChannelConnected)
                    {
                        plc.Disconnect();
                    }
                }

                // The results travel as the sender, an object array holding the PlcVersion then
                // the name, with null event args.
                if (OnGetPlcInformation != null) OnGetPlcInformation(new object[] {plcVersion, plcName}, null);
                if (OnGetPlcInformationFinished != null) OnGetPlcInformationFinished(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                if (OnGetPlcInformationFinished != null) OnGetPlcInformationFinished(false);
            }
            finally
            {
                // Runs on success and failure alike.
                m_GuiState.BusyCursorVisible = false;
                m_GuiState.GetPlcInformationButtonEnabled = true;
                if (OnGuiStateChanged != null) OnGuiStateChanged(m_GuiState, null);
            }
        }
    }
}
