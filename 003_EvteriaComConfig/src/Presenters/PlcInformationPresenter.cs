/*
 * Drives a request for PLC information: GetPlcInformation marks the GUI busy, tells listeners, and
 * runs getPlcInformation in the background. The single GuiState object is passed as the sender of
 * OnGuiStateChanged.
 */
namespace Evteria.ComConfig.Presenters
{
    using System;
    using System.Windows.Forms;

    using Evteria.ComDriver;

    internal partial class PlcInformationPresenter
    {
        internal class GuiState
        {
            public bool GetPlcInformationButtonEnabled;
            public bool BusyCursorVisible;
        }

        public PlcComConfig PlcComConfig { get; set; }

        public event EventHandler OnGetPlcInformationStart;

        public event PlcInformation.GetPlcInformationFinishedDelegate OnGetPlcInformationFinished;

        internal event EventHandler OnGetPlcInformation;

        internal event EventHandler OnGuiStateChanged;

        private GuiState m_GuiState;

        /// <summary>
        /// The initial state is idle, with the button enabled and the busy cursor hidden.
        /// </summary>
        public PlcInformationPresenter()
        {
            m_GuiState = new GuiState
            {
                BusyCursorVisible = false,
                GetPlcInformationButtonEnabled = true
            };
        }

        public void GetPlcInformation()
        {
            m_GuiState.GetPlcInformationButtonEnabled = false;
            m_GuiState.BusyCursorVisible = true;

            if (OnGetPlcInformationStart != null)
            {
                OnGetPlcInformationStart(null, null);
            }

            if (OnGuiStateChanged != null)
            {
                OnGuiStateChanged(m_GuiState, null);
            }

            var method = new MethodInvoker(getPlcInformation);

            // Delegate BeginInvoke runs getPlcInformation on a thread-pool thread, so this method
            // returns at once without waiting for the result.
            method.BeginInvoke(null, null);
        }
    }
}
