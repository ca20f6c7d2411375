/*
 * A splitter whose ToggleState collapses the control it sits beside (ControlToHide is hidden) and
 * expands it again (ControlToHide is shown). The other properties are the ones the designer code
 * sets; the splitter paints as a plain Splitter in every VisualStyle.
 */
using System;
using System.Windows.Forms;

namespace EvtaTo.Windows.Forms
{
	public class CollapsibleSplitter : System.Windows.Forms.Splitter
	{
		public enum VisualStyles { Mozilla, XP, Win9x, DoubleDots, Lines }

		/// <summary>
		/// Hidden while collapsed; ControlToShow fills the room it leaves.
		/// </summary>
		public Control ControlToHide;
		public Control ControlToShow;
		public bool ExpandParentForm;
		public Form ParentForm;
		public VisualStyles VisualStyle = VisualStyles.Mozilla;

		private bool collapsed = false;

		public bool IsCollapsed
		{
			get { return collapsed; }
		}

		/// <summary>
		/// Collapses when expanded and expands when collapsed.
		/// </summary>
		public void ToggleState()
		{
			collapsed = !collapsed;
			ControlToHide.Visible = !collapsed;
		}
	}
}
