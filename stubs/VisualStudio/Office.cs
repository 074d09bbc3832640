// Stand-in for the command bars of Microsoft.Office.Core as Visual Studio .NET hosts them: each
// command bar is a toolbar of the host window, each control a button that runs its command.
using System;
using System.Collections;
using System.Windows.Forms;

namespace Microsoft.Office.Core
{
	public class _CommandBars : IEnumerable
	{
		internal readonly ArrayList bars = new ArrayList();

		public IEnumerator GetEnumerator()
		{
			return ((ArrayList)bars.Clone()).GetEnumerator();
		}
	}

	public class CommandBars : _CommandBars
	{
		/// <summary>
		/// The bar of that name, or null.
		/// </summary>
		public CommandBar this[object index]
		{
			get
			{
				foreach (CommandBar bar in bars)
					if (bar.Name.Equals(index))
						return bar;
				return null;
			}
		}
	}

	public class CommandBar
	{
		internal readonly ToolStrip strip = new ToolStrip();
		readonly CommandBarControls controls = new CommandBarControls();

		internal CommandBar(string name)
		{
			strip.Name = name;
			strip.Items.Add(new ToolStripLabel(name + ":"));
		}

		public string Name
		{
			get { return strip.Name; }
		}

		public CommandBarControls Controls
		{
			get { return controls; }
		}

		internal CommandBarControl Add(string caption, int position, EventHandler click)
		{
			CommandBarControl control = new CommandBarControl(caption);
			control.button.Click += click;
			strip.Items.Insert(Math.Min(Math.Max(position, 1), strip.Items.Count), control.button);
			controls.list.Add(control);
			return control;
		}
	}

	public class CommandBarControls : IEnumerable
	{
		internal readonly ArrayList list = new ArrayList();

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}

	public class CommandBarControl
	{
		internal readonly ToolStripButton button;

		internal CommandBarControl(string caption)
		{
			button = new ToolStripButton(caption);
		}

		public string Caption
		{
			get { return button.Text; }
		}
	}
}
