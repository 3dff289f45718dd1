using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;


namespace Evteria.ComConfig.Lite
{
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
    }

}
