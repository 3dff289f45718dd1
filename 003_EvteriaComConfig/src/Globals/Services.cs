/*
 * Fills WinForms ComboBoxes with ComboItem entries that pair a display caption with a typed value,
 * and selects an entry by that value. Each Fill method clears the list first, so calling it again
 * replaces the items instead of appending duplicates. SetComboValue depends on the combo having
 * been filled with ComboItem of the same T, such as int for retries, timeout and unit ID, or
 * EthProtocol for the protocol list.
 */
using System;
using System.Windows.Forms;


using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

using System.Xml.Serialization;
using ComDriver = Evteria.ComDriver;

namespace Evteria.ComConfig.Globals
{
    internal class Services
    {
        #region *** Internal methods ***

        /// <summary>
        /// Picks the first item whose Value equals pValue; if none matches, the current selection
        /// stays unchanged. Every item is cast to ComboItem&lt;T&gt;, so a combo holding any other
        /// item type throws InvalidCastException.
        /// </summary>
        internal static void SetComboValue<T>(T pValue, ComboBox pCombo)
        {
            foreach (ComboItem<T> item in pCombo.Items)
                if(item.Value.Equals(pValue))
                {
                    pCombo.SelectedItem = item;
                    return;
                }
        }

        internal static void FillRetriesCombo(ComboBox pCombo)
        {
            pCombo.Items.Clear();
            pCombo.Items.Add(new ComboItem<int>("1",  1));
            pCombo.Items.Add(new ComboItem<int>("2",  2));
            pCombo.Items.Add(new ComboItem<int>("3",  3));
            pCombo.Items.Add(new ComboItem<int>("4",  4));
            pCombo.Items.Add(new ComboItem<int>("5",  5));
            pCombo.Items.Add(new ComboItem<int>("8",  8));
            pCombo.Items.Add(new ComboItem<int>("10", 10));
            pCombo.Items.Add(new ComboItem<int>("12", 12));
            pCombo.Items.Add(new ComboItem<int>("15", 15));
        }

        internal static void FillTimeoutCombo(ComboBox pCombo)
        {
            pCombo.Items.Clear();
            // Values are milliseconds, so the caption "0.5 sec" stores 500.
            pCombo.Items.Add(new ComboItem<int>("0.5 sec",  500));
            pCombo.Items.Add(new ComboItem<int>("1 sec",    1000));
            pCombo.Items.Add(new ComboItem<int>("1.5 sec",  1500));
            pCombo.Items.Add(new ComboItem<int>("2 sec",    2000));
            pCombo.Items.Add(new ComboItem<int>("3 sec",    3000));
            pCombo.Items.Add(new ComboItem<int>("4 sec",    4000));
            pCombo.Items.Add(new ComboItem<int>("5 sec",    5000));
            pCombo.Items.Add(new ComboItem<int>("6 sec",    6000));
            pCombo.Items.Add(new ComboItem<int>("10 sec",   10000));
            pCombo.Items.Add(new ComboItem<int>("20 sec",   20000));
            pCombo.Items.Add(new ComboItem<int>("30 sec",   30000));
        }

        internal static void FillUnitIDCombo(ComboBox pCombo)
        {
            pCombo.Items.Clear();
            pCombo.Items.Add(new ComboItem<int>("0   (Direct)", 0));

            for(byte i = 1; i < 128; i++)
            {
                // IDs 1–63 are labelled CANbus and 64–127 RS485, and the number is padded to four
                // characters so captions line up: 5 gives "5   (CANbus)" and 100 gives "100
                // (RS485)".
                string caption = i.ToString().PadRight(4, ' ') + "(CANbus)";
                if(i > 63) caption = i.ToString().PadRight(4, ' ') + "(RS485)";
                pCombo.Items.Add(new ComboItem<int>(caption, i));
            }
        }

        internal static void FillEthProtocolCombo(ComboBox pCombo)
        {
            pCombo.Items.Clear();
            // Captions come from EthProtocolToString, so the list shows the same text as any other
            // display of a protocol.
            pCombo.Items.Add(new ComboItem<ComDriver.EthProtocol>(EthProtocolToString(ComDriver.EthProtocol.TCP), ComDriver.EthProtocol.TCP));
            pCombo.Items.Add(new ComboItem<ComDriver.EthProtocol>(EthProtocolToString(ComDriver.EthProtocol.UDP), ComDriver.EthProtocol.UDP));
        }

        internal static string EthProtocolToString(ComDriver.EthProtocol pProtType)
        {
            // Any value other than TCP or UDP falls through the switch and yields "Undefined".
            string s = "Undefined";
            switch(pProtType)
            {
                case ComDriver.EthProtocol.TCP: s = "TCP"; break;
                case ComDriver.EthProtocol.UDP: s = "UDP"; break;
            }
            return s;
        }

        #endregion

    }
}
