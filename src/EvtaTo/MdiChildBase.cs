/*
 * Base form of the MDI child windows (Folders, Jobs View, upload view): the child's MDI container,
 * the Title that the container puts into its caption, and the container's status bar.
 */
using System;
using System.Windows.Forms;

namespace EvtaTo
{
	public class MdiChildBase : System.Windows.Forms.Form
	{
		private string title = "";

		/// <summary>
		/// Shown in the container's caption while this child is active; the window's Text until
		/// a title is set.
		/// </summary>
		public string Title
		{
			get { return title != "" ? title : Text; }
			set { title = value; }
		}

		public MdiContainer MDIContainer
		{
			get { return MdiParent as MdiContainer; }
		}

		/// <summary>
		/// Writes the text into the container's status bar.
		/// </summary>
		public void PrintStatusBar(string text)
		{
			if (MDIContainer != null)
				MDIContainer.statusBar1.Text = text;
		}
	}
}
