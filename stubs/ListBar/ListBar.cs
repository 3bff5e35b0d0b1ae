// Stands in for the third-party vbAccelerator.Components.ListBarControl list bar, which no registry
// serves: a small WinForms control with only the members ConfApp's FormMain uses. It shows the
// selected group's caption as a header and the group's items below it, each with its icon from
// LargeImageList and its caption; a click on an item selects it and raises ItemClicked.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace vbAccelerator.Components.ListBarControl
{
	public enum ListBarDrawStyle
	{
		ListBarDrawStyleNormal,
		ListBarDrawStyleOfficeXP
	}

	public delegate void ItemClickedEventHandler(object sender, ItemClickedEventArgs e);

	public class ItemClickedEventArgs : EventArgs
	{
		private ListBarItem prvItem;

		public ItemClickedEventArgs(ListBarItem parItem)
		{
			prvItem = parItem;
		}

		public ListBarItem Item
		{
			get { return prvItem; }
		}
	}

	public class ListBarItem
	{
		internal ListBarItemCollection prvOwner;
		private bool prvSelected;

		internal string Caption;
		internal int IconIndex;
		public object Tag;

		public ListBarItem(string parCaption, int parIconIndex)
		{
			Caption = parCaption;
			IconIndex = parIconIndex;
		}

		/// <summary>One item of a group is selected at a time.</summary>
		public bool Selected
		{
			get { return prvSelected; }
			set
			{
				if(value && prvOwner != null)
				{
					foreach(ListBarItem locItem in prvOwner)
						locItem.prvSelected = false;
				}
				prvSelected = value;
				if(prvOwner != null)
					prvOwner.prvBar.Invalidate();
			}
		}
	}

	public class ListBarItemCollection : CollectionBase
	{
		internal ListBar prvBar;

		internal ListBarItemCollection(ListBar parBar)
		{
			prvBar = parBar;
		}

		public ListBarItem this[int parIndex]
		{
			get { return (ListBarItem)List[parIndex]; }
		}

		public ListBarItem Add(string parCaption, int parIconIndex)
		{
			ListBarItem locItem = new ListBarItem(parCaption, parIconIndex);
			locItem.prvOwner = this;
			List.Add(locItem);
			prvBar.Invalidate();
			return locItem;
		}

		protected override void OnClearComplete()
		{
			prvBar.Invalidate();
		}
	}

	public class ListBarGroup
	{
		internal string Caption;
		public string Key;
		public ListBarItemCollection Items;

		internal ListBarGroup(ListBar parBar, string parCaption)
		{
			Caption = parCaption;
			Key = parCaption;
			Items = new ListBarItemCollection(parBar);
		}
	}

	public class ListBarGroupCollection : CollectionBase
	{
		private ListBar prvBar;

		internal ListBarGroupCollection(ListBar parBar)
		{
			prvBar = parBar;
		}

		public ListBarGroup this[int parIndex]
		{
			get { return (ListBarGroup)List[parIndex]; }
		}

		public ListBarGroup this[string parKey]
		{
			get
			{
				foreach(ListBarGroup locGroup in List)
				{
					if(locGroup.Key == parKey)
						return locGroup;
				}
				return null;
			}
		}

		/// <summary>The first group added to an empty bar becomes the selected one.</summary>
		public ListBarGroup Add(string parCaption)
		{
			ListBarGroup locGroup = new ListBarGroup(prvBar, parCaption);
			List.Add(locGroup);
			if(prvBar.SelectedGroup == null)
				prvBar.SelectedGroup = locGroup;
			prvBar.Invalidate();
			return locGroup;
		}

		protected override void OnRemoveComplete(int parIndex, object parValue)
		{
			if(prvBar.SelectedGroup == parValue)
				prvBar.SelectedGroup = Count > 0 ? this[0] : null;
			prvBar.Invalidate();
		}
	}

	public class ListBar : Control
	{
		private ListBarGroupCollection prvGroups;
		private ListBarGroup prvSelectedGroup;
		private ListBarItem prvMouseDownItem;

		/// <summary>
		/// In this stub AllowDragGroups, AllowDragItems, DrawStyle, SmallImageList and ToolTip are
		/// plain fields that nothing reads, so they change nothing. In the vbAccelerator control
		/// they enable dragging, the Office XP look, small icons and tooltips.
		/// </summary>
		public bool AllowDragGroups;
		public bool AllowDragItems;
		public ListBarDrawStyle DrawStyle;
		public ImageList LargeImageList;
		public ImageList SmallImageList;
		public bool SelectOnMouseDown;
		public ToolTip ToolTip;

		public event ItemClickedEventHandler ItemClicked;

		public ListBar()
		{
			prvGroups = new ListBarGroupCollection(this);
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			BackColor = SystemColors.ControlDark;
		}

		public ListBarGroupCollection Groups
		{
			get { return prvGroups; }
		}

		public ListBarGroup SelectedGroup
		{
			get { return prvSelectedGroup; }
			set { prvSelectedGroup = value; Invalidate(); }
		}

		private int prvHeaderHeight
		{
			get { return Font.Height + 8; }
		}

		private int prvItemHeight
		{
			get { return (LargeImageList != null ? LargeImageList.ImageSize.Height : 32) + Font.Height + 12; }
		}

		/// <summary>The item under the point: items stack under the group header.</summary>
		private ListBarItem prvItemAt(Point parPoint)
		{
			if(prvSelectedGroup == null || parPoint.Y < prvHeaderHeight)
				return null;
			int locIndex = (parPoint.Y - prvHeaderHeight) / prvItemHeight;
			if(locIndex >= prvSelectedGroup.Items.Count)
				return null;
			return prvSelectedGroup.Items[locIndex];
		}

		private void prvClick(ListBarItem parItem)
		{
			parItem.Selected = true;
			if(ItemClicked != null)
				ItemClicked(this, new ItemClickedEventArgs(parItem));
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			prvMouseDownItem = e.Button == MouseButtons.Left ? prvItemAt(e.Location) : null;
			if(SelectOnMouseDown && prvMouseDownItem != null)
				prvClick(prvMouseDownItem);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			ListBarItem locItem = prvItemAt(e.Location);
			if(!SelectOnMouseDown && locItem != null && locItem == prvMouseDownItem)
				prvClick(locItem);
			prvMouseDownItem = null;
		}

		/// <summary>
		/// Only the selected group's header and items are drawn in this stub, with no way to switch
		/// groups by clicking. The vbAccelerator control shows a bar for every group and lets the
		/// user choose one.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if(prvSelectedGroup == null)
				return;
			Rectangle locHeader = new Rectangle(0, 0, Width, prvHeaderHeight);
			ControlPaint.DrawButton(e.Graphics, locHeader, ButtonState.Normal);
			TextRenderer.DrawText(e.Graphics, prvSelectedGroup.Caption, Font, locHeader, SystemColors.ControlText);
			int locTop = prvHeaderHeight;
			foreach(ListBarItem locItem in prvSelectedGroup.Items)
			{
				Rectangle locCell = new Rectangle(0, locTop, Width, prvItemHeight);
				if(locItem.Selected)
					e.Graphics.FillRectangle(SystemBrushes.ControlLight, Rectangle.Inflate(locCell, -4, -2));
				int locTextTop = locTop + 6;
				if(LargeImageList != null && locItem.IconIndex >= 0 && locItem.IconIndex < LargeImageList.Images.Count)
				{
					LargeImageList.Draw(e.Graphics, (Width - LargeImageList.ImageSize.Width) / 2, locTop + 6, locItem.IconIndex);
					locTextTop += LargeImageList.ImageSize.Height;
				}
				Rectangle locText = new Rectangle(0, locTextTop, Width, Font.Height + 4);
				TextRenderer.DrawText(e.Graphics, locItem.Caption, Font, locText, locItem.Selected ? SystemColors.ControlText : Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis);
				locTop += prvItemHeight;
			}
		}
	}
}
