using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;


namespace Evteria.ComConfig.Lite
{
    /// <summary>
    /// A designer used by ComConfigLite to put limitations on its behavior,
    /// such as not allowing the control to be resized.
    /// </summary>
    class ComConfigDesigner : ControlDesigner
    {
        /// <summary>
        /// Created once on first access and reused, so the designer keeps one action list for the
        /// component while each call gets a fresh collection wrapping it.
        /// </summary>
        ComConfigActionList actionLists;
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                if (null == actionLists)
                {
                    actionLists = new ComConfigActionList(this.Component);
                }
                DesignerActionListCollection designerActionListCollection = new DesignerActionListCollection();
                designerActionListCollection.Add(actionLists);
                return designerActionListCollection;
            }
        }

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
