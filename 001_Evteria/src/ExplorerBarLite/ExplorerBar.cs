/*
 * An accordion control that stacks group headers, docked to the top, 22 pixels tall each. Exactly
 * one selected group expands to fill the remaining height. CalculateLayout runs on Load and on
 * every Resize, enforces the single selection and rebuilds the child controls. When a group raises
 * OnNewGroupSelection, a 25 ms timer moves height from the old group to the new one over at most
 * ten ticks, with both contents hidden, and then swaps the selection. The designer class forwards
 * designer selection changes to the bar and offers an Add Group verb.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ExplorerBarLite
{
	[DesignTimeVisible(false)]
	[ToolboxItem(false)]
	[Designer(typeof(CollectionControlDesigner))]
	[TypeConverter(typeof(TypeConverter))]
	public class ExplorerBar : System.Windows.Forms.UserControl
	{
		private GroupsCollection groups;
		/// <summary>
		/// The group that is currently expanded.
		/// </summary>
		private ExplorerBarGroup selectedGroup = null;
		/// <summary>
		/// Non-null only while an animation runs. Selection requests made during that time are
		/// ignored.
		/// </summary>
		private ExplorerBarGroup newlySelectedGroup = null;
		/// <summary>
		/// Counts the timer ticks of the current animation, up to 10.
		/// </summary>
		private int animationCounter;
		private System.Windows.Forms.Timer timer1;
		
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public ExplorerBar()
		{
			// Mono's auto-scaling resizes the bar inside InitializeComponent, and Resize lays out the
			// groups, so the collection must exist first.
			groups = new GroupsCollection( this );
			InitializeComponent();
		}
 
		#region for designer support - don't touch
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GroupsCollection Groups{get{return groups;}}
		#endregion
		#region for designer support - don't touch
		/// <summary>
		/// If the designer's primary selection is a group that is not yet selected, it calls Select
		/// on that group.
		/// </summary>
		internal void OnSelectionChanged()
		{
			ExplorerBarGroup newSelectedGroup = null;
			// first of all try to find out which group fires the event.
			ISelectionService selSvc =  (ISelectionService)GetService( typeof(ISelectionService) );
			if (selSvc.PrimarySelection is ExplorerBarGroup)
			{
				newSelectedGroup =  selSvc.PrimarySelection as ExplorerBarGroup;
				if (!newSelectedGroup.IsSelected)
				{
					newSelectedGroup.Select();
				}
			}
		}
		#endregion
		internal void CalculateLayout()
		{
			this.SuspendLayout();

			// Removes every child so that re-adding builds the control list from Groups alone.
			this.Controls.Clear();

			// Don't allow more than one selected item!
			bool found = false;
			// The expanded height is the total height minus 22 for each other header, minus 2. For
			// example, a height of 173 with 3 groups gives 173 - 44 - 2 = 127.
			int height = this.Height - 22*(Groups.Count-1)-2;
			
			// for-loop in reverse order.
            for(int i = Groups.Count-1; i >= 0; i--)
			{
				// The scan runs from the end, so the selected group with the highest index wins
				// and every earlier selected group is cleared.
				if (Groups[i].IsSelected) // sets the new selected index
				{
					if (!found)
					{
						found = true;
						selectedGroup = Groups[i];
					}
					else
						Groups[i].IsSelected = false;
				}
			}
			// With no group selected, the first group is selected.
			if (!found && Groups.Count > 0)
			{
				Groups[0].IsSelected = true;
				selectedGroup = Groups[0];
			}

			// for-loop in reverse order.
            for (int i = Groups.Count - 1; i >= 0; i--)
			{ 
				// Detaching first keeps the handler attached only once, however many times layout
				// repeats. Removing a handler that is not attached does nothing.
				Groups[i].OnNewGroupSelection -= new EventHandler( this.ExplorerBar_OnNewGroupSelection );
				Groups[i].Height = 22;
				this.Controls.Add( Groups[i] ); // controls are added in reverse order so we don't need a separate add statement.
				Groups[i].Dock = DockStyle.Top;
				if (Groups[i].IsSelected)
				{
					Groups[i].Height = height;
				}
				else
				{
					Groups[i].Height = 22;
				}	
				Groups[i].OnNewGroupSelection += new EventHandler( this.ExplorerBar_OnNewGroupSelection );
			}
			
			this.ResumeLayout();
		}

		// This method is called whenever the user selects a group.
		private void ExplorerBar_OnNewGroupSelection(object sender, System.EventArgs e)
		{
			// Ignores new selections until the running animation ends.
			if (newlySelectedGroup != null)
			{
				return;
			}
			newlySelectedGroup = sender as ExplorerBarGroup;
			// Only the headers change size during the animation, because both contents stay hidden
			// until animationFinished.
			selectedGroup.Container.Visible = false;
			newlySelectedGroup.Container.Visible = false;
			
			animationCounter = 0;
			timer1.Enabled = true;
			timer1.Start();
		}

		private void ExplorerBar_Resize(object sender, System.EventArgs e)
		{
			CalculateLayout();
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			if (selectedGroup==null || newlySelectedGroup==null)
				return;

			// Each step moves a tenth of the expanded height, for example 127 / 10 = 12. If delta
			// comes out 0, no height moves, and the eleventh tick just finishes.
			int delta = (this.Height - 22*(groups.Count-1)-2)/10;
			if (this.animationCounter < 10)
			{
				this.animationCounter++;
				// For 127 with a delta of 12, eight steps bring the old group to 31. On tick nine,
				// 31 is below 34, so the last 9 pixels move in one step.
				if (selectedGroup.Height >= 22+delta)
				{
					this.SuspendLayout();
					selectedGroup.Height -= delta;
					newlySelectedGroup.Height += delta;
					this.ResumeLayout();
				}
				else
				{
					// last drag
					int height = selectedGroup.Height-22;
					selectedGroup.Height = 22;
					newlySelectedGroup.Height += height;
					this.animationFinished();
				}
			}
			else
			{
				// A safety stop after ten ticks, whatever the heights are.
				this.animationFinished();
			}
		}

		private void animationFinished()
		{	
			this.SuspendLayout();
			selectedGroup.Container.Visible = true;
			newlySelectedGroup.Container.Visible = true;
			// Swaps the selection flags and clears newlySelectedGroup, which lets the next
			// selection start a new animation.
			newlySelectedGroup.IsSelected=true;
			selectedGroup.IsSelected = false;
			selectedGroup = newlySelectedGroup;
			newlySelectedGroup = null;
			timer1.Stop();
			timer1.Enabled = false;
			this.ResumeLayout();
		}

		private void ExplorerBar_Load(object sender, System.EventArgs e)
		{
			this.CalculateLayout();
		}
		#region Class implementation
		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// timer1
			// 
			this.timer1.Interval = 25;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// ExplorerBar
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.DoubleBuffered = true;
			this.Name = "ExplorerBar";
			this.Size = new System.Drawing.Size(265, 173);
			this.Load += new System.EventHandler(this.ExplorerBar_Load);
			this.Resize += new System.EventHandler(this.ExplorerBar_Resize);
			this.ResumeLayout(false);
			
		}
		#endregion
		#endregion
	}

	/// <summary>
	/// Subscribes to the designer's selection and component-removing events in Initialize and
	/// unsubscribes in Dispose. Selection changes are forwarded to the bar.
	/// </summary>
	internal class CollectionControlDesigner : System.Windows.Forms.Design.ControlDesigner
	{
		#region class implementation
		ExplorerBar MyControl;
		
		protected override void Dispose(bool disposing)
		{
			ISelectionService selSvc =  (ISelectionService)GetService( typeof(ISelectionService) );
			IComponentChangeService changeSvc = (IComponentChangeService)GetService(typeof(IComponentChangeService));

			selSvc.SelectionChanged -= new EventHandler(OnSelectionChanged);
			changeSvc.ComponentRemoving -= new ComponentEventHandler(OnComponentRemoving);
			base.Dispose(disposing);
		}

		public override void Initialize(System.ComponentModel.IComponent component) 
		{
			base.Initialize (component);

			MyControl = (ExplorerBar) component;
			ISelectionService selSvc =  (ISelectionService)GetService( typeof(ISelectionService) );
			IComponentChangeService changeSvc = (IComponentChangeService)GetService(typeof(IComponentChangeService));
			selSvc.SelectionChanged += new EventHandler(OnSelectionChanged);
			changeSvc.ComponentRemoving += new ComponentEventHandler(OnComponentRemoving);
		}

		private void OnSelectionChanged(object sender, EventArgs e) 
		{
			MyControl.OnSelectionChanged();
		}

		/// <summary>
		/// Registered but empty, so removing components needs no extra handling here.
		/// </summary>
		private void OnComponentRemoving(object sender, ComponentEventArgs e) 
		{
		}

		#region for designer support - don't touch
		public override DesignerVerbCollection Verbs
		{
			get
			{
				// A new verb collection is built on every get.
				return new DesignerVerbCollection( new DesignerVerb[] { 
																		  new DesignerVerb( "&Add Group", new EventHandler( this.OnAddGroup ) ) 
																	  } );
			}
		}
		#region Verb methods
		private void OnAddGroup(object sender, System.EventArgs e)
		{
			IDesignerHost idh = (IDesignerHost)GetService( typeof(IDesignerHost) );
			// The transaction groups the component creation and the Groups change into one
			// undoable designer action.
			DesignerTransaction t = idh.CreateTransaction( "Add Group" );
			
			ExplorerBarGroup group = (ExplorerBarGroup)idh.CreateComponent( typeof(ExplorerBarGroup) );

			System.Windows.Forms.Panel panel = (System.Windows.Forms.Panel)idh.CreateComponent( typeof(System.Windows.Forms.Panel));


			group.Key = "New Group";

			IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
			// Bracketing the Add with OnComponentChanging and OnComponentChanged lets the designer
			// record and serialize the changed Groups collection.
			changeService.OnComponentChanging(MyControl, null);
			MyControl.Groups.Add(group);
			group.ExplorerBar = MyControl;
			// The newly created panel becomes the group's content container.
			group.Container = panel;
			changeService.OnComponentChanged(MyControl, null, null,null);
			t.Commit();
		}
		#endregion
		#endregion
		#endregion
	}
}
