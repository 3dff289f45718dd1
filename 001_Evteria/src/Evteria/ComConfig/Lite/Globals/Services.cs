/*
 * Supplies the option lists for the settings combo boxes and selects entries by value. Each entry
 * is a ComboItem that pairs display text with the value it stands for. The combo shows the text
 * through ToString, and callers read Value back. SetComboValue finds an entry by comparing those
 * values, so a combo must be filled before a value can be selected in it.
 */
using System.Windows.Forms;
using Evteria.ComDriver;

namespace Evteria.ComConfig.Lite.Globals
{
    #region Combo Item

    /// <summary>
    /// Wraps a value together with the caption the combo box shows; the caption is fixed at
    /// construction and returned by ToString, which is what ComboBox displays.
    /// </summary>
    internal class ComboItem<T>
    {
        internal T Value { get; private set; }
        private string m_Text = string.Empty;

        internal ComboItem(string pText, T pValue)
        {
            Value = pValue;
            m_Text = pText;
        }

        public override string ToString()
        {
            return m_Text;
        }
    }

    #endregion

    internal class Services
    {
        /// <summary>
        /// Selects the first item whose Value equals pValue and stops there; if none matches, the
        /// current selection is left as it was. The foreach casts each item it visits to
        /// ComboItem&lt;T&gt;, so an item of another type makes the cast throw.
        /// </summary>
        internal static void SetComboValue<T>(T pValue, ComboBox pCombo)
        {
            foreach (ComboItem<T> lItem in pCombo.Items)
            {
                if (lItem.Value.Equals(pValue))
                {
                    pCombo.SelectedItem = lItem;
                    break;
                }
            }
        }

        internal static void FillRetriesCombo(ComboBox pCombo)
        {
            pCombo.Items.Clear();

            pCombo.Items.Add(new ComboItem<int>("1", 1));
            pCombo.Items.Add(new ComboItem<int>("2", 2));
            pCombo.Items.Add(new ComboItem<int>("3", 3));
            pCombo.Items.Add(new ComboItem<int>("4", 4));
            pCombo.Items.Add(new ComboItem<int>("5", 5));
            pCombo.Items.Add(new ComboItem<int>("8", 8));
            pCombo.Items.Add(new ComboItem<int>("10", 10));
            pCombo.Items.Add(new ComboItem<int>("12", 12));
            pCombo.Items.Add(new ComboItem<int>("15", 15));
        }

        /// <summary>
        /// Values are milliseconds, as the captions show: "1.5 sec" holds 1500.
        /// </summary>
        internal static void FillTimeoutCombo(ComboBox pCombo)
        {
            pCombo.Items.Clear();

            pCombo.Items.Add(new ComboItem<int>("0.5 sec", 500));
            pCombo.Items.Add(new ComboItem<int>("1 sec", 1000));
            pCombo.Items.Add(new ComboItem<int>("1.5 sec", 1500));
            pCombo.Items.Add(new ComboItem<int>("2 sec", 2000));
            pCombo.Items.Add(new ComboItem<int>("3 sec", 3000));
            pCombo.Items.Add(new ComboItem<int>("4 sec", 4000));
            pCombo.Items.Add(new ComboItem<int>("5 sec", 5000));
            pCombo.Items.Add(new ComboItem<int>("6 sec", 6000));
            pCombo.Items.Add(new ComboItem<int>("10 sec", 10000));
            pCombo.Items.Add(new ComboItem<int>("20 sec", 20000));
            pCombo.Items.Add(new ComboItem<int>("30 sec", 30000));
        }

        /// <summary>
        /// Offers unit 0 as a direct link, 1 to 63 as CANbus and 64 to 127 as RS485.
        /// </summary>
        internal static void FillUnitIDCombo(ComboBox pCombo)
        {
            pCombo.Items.Clear();

            pCombo.Items.Add(new ComboItem<int>("0   (Direct)", 0));

            for (byte i = 1; i < 128; i++)
            {
                // PadRight(4) aligns the suffixes: 5 becomes "5   (CANbus)" and 70 becomes "70
                // (RS485)".
                string text = i.ToString().PadRight(4, ' ') + "(CANbus)";

                if (i > 63)
                {
                    text = i.ToString().PadRight(4, ' ') + "(RS485)";
                }

                pCombo.Items.Add(new ComboItem<int>(text, i));
            }
        }

        internal static void FillEthProtocolCombo(ComboBox pCombo)
        {
            pCombo.Items.Clear();

            pCombo.Items.Add(new ComboItem<EthProtocol>(EthProtocolToString(EthProtocol.TCP), EthProtocol.TCP));
            pCombo.Items.Add(new ComboItem<EthProtocol>(EthProtocolToString(EthProtocol.UDP), EthProtocol.UDP));
        }

        /// <summary>
        /// Returns "Undefined" for any value other than TCP or UDP.
        /// </summary>
        internal static string EthProtocolToString(EthProtocol pProtType)
        {
            string protType = "Undefined";

            switch (pProtType)
            {
                case EthProtocol.TCP:
                    protType = "TCP";
                    break;

                case EthProtocol.UDP:
                    protType = "UDP";
                    break;
            }

            return protType;
        }
    }
}
