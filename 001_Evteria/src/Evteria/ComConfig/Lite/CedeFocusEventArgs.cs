/*
 * Event data that carries a field index and an action, direction and selection value. Each is a
 * plain settable property with no checks, and the index starts at zero.
 */
using System;
using System.Windows.Forms;
namespace Evteria.ComConfig.Lite
{
	internal class CedeFocusEventArgs : System.EventArgs
	{
		private int _fieldIndex = 0;
        private Action _action;
		private Direction _direction;
		private Selection _selection;
		
		public int FieldIndex
		{
			set{_fieldIndex = value;}
			get{return _fieldIndex;}
		}

        public Action Action
		{
			set{_action = value;}
			get{return _action;}
		}

		public Direction Direction
		{
			set{_direction = value;}
			get{return _direction;}
		}

		public Selection Selection
		{
			set{_selection = value;}
			get{return _selection;}
		}
	}
}
