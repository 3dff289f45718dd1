/*
 * A design-time designer for IPAddressControl. It offers vertical resize handles only when
 * AutoHeight is off, and adds a baseline snap line so the control lines up with the text of
 * neighbouring controls.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using System.Windows.Forms;

namespace Evteria.ComConfig.Lite
{
    class IPAddressControlDesigner : ControlDesigner
    {
        public override SelectionRules SelectionRules
        {
            get
            {
                // The cast assumes this designer is only attached to an IPAddressControl.
                IPAddressControl ipAddressControl = (IPAddressControl)this.Control;

                //If the control is AutoHeighting - user can not change it's height
                if (ipAddressControl.AutoHeight)
                {
                    // With AutoHeight on, the height comes from the control, so only horizontal
                    // sizing is offered.
                    return SelectionRules.Moveable | SelectionRules.Visible | SelectionRules.LeftSizeable | SelectionRules.RightSizeable;
                }
                else //User can change the control's Height
                {
                    return SelectionRules.Moveable | SelectionRules.Visible | SelectionRules.TopSizeable | SelectionRules.BottomSizeable | SelectionRules.LeftSizeable | SelectionRules.RightSizeable;
                }
            }
        }

        public override IList SnapLines
        {
            get
            {
                IPAddressControl ipAddressControl = (IPAddressControl)this.Control;

                // The base designer's snap lines are kept, and the control's Baseline value is
                // added to them.
                IList snapLines = base.SnapLines;
                //Add the TextBox Baseline - for easy allignment
                snapLines.Add(new SnapLine(SnapLineType.Baseline, ipAddressControl.Baseline));

                return snapLines;
            }
        }
    }
}
