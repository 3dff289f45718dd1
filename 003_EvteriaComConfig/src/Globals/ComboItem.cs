/*
 * Pairs a display string with a typed value: ToString returns the text, so a list control shows it
 * while Value keeps the value for the code.
 */
namespace Evteria.ComConfig.Globals
{
    // ReSharper disable once InconsistentNaming
    class ComboItem<T>
    {
        private string m_Text = string.Empty;
        private T m_Value = default(T);

        internal T Value
        {
            get { return m_Value; }
            private set { m_Value = value; }
        }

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
}
