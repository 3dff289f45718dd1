namespace Evteria.ComConfig.Lite
{
    using System.Windows.Forms.Design;

    /// <summary>
    /// A designer used by ComConfigLite to put limitations on its behavior,
    /// such as not allowing the control to be resized.
    /// </summary>
    class ComConfigDesigner : ControlDesigner
    {
        /// <summary>
        /// A list of rules that restrict input on the designer's component
        /// </summary>
        public override SelectionRules SelectionRules
        {
            // Clearing the four sizing flags leaves the other selection rules, such as moving,
            // unchanged, so designers can move the control but not resize it.
            get
            {
                // remove all sizing rules
                return base.SelectionRules & ~(SelectionRules.BottomSizeable |
                    SelectionRules.TopSizeable | SelectionRules.LeftSizeable | SelectionRules.RightSizeable);
            }
        }
    }
}
