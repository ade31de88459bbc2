namespace Quabeto.VisualClearWin
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A main menu whose items carry a standard callback name and an image index. The designer
	/// sets them with SetCallback and SetImageIndex; the images come from ImageList.
	/// </summary>
	public class Main_Menu : MainMenu
	{
		private Hashtable callbacks = new Hashtable();
		private Hashtable images = new Hashtable();
		private ImageList imageList = null;
		private bool loaded = false;

		public ImageList ImageList
		{
			get { return imageList; }
			set { imageList = value; }
		}

		public void SetCallback(MenuItem item, string callback) { callbacks[item] = callback; }

		internal string GetCallback(MenuItem item) { return (string)callbacks[item]; }

		/// <summary>
		/// A null index leaves the item without an image. An item added after Load is drawn like the
		/// others.
		/// </summary>
		public void SetImageIndex(MenuItem item, string imageIndex) { SetImageIndex(images, loaded ? imageList : null, item, imageIndex); }

		internal void Load(Dialog dlg, string statusBarName, Dialog owner)
		{
			Load(MenuItems, callbacks, images, imageList, dlg, statusBarName, owner);
			loaded = true;
		}

		internal static void SetImageIndex(Hashtable images, ImageList imageList, MenuItem item, string imageIndex)
		{
			images[item] = imageIndex;
			if (imageList != null) Draw(item, images, imageList);
		}

		/// <summary>
		/// Joins the items to the Dialog as CheckMenus does for plain items named like x_Method: a
		/// callback name binds that standard callback, and text like "Open|Opens a file" shows
		/// "Open" with the rest as its tip in the status bar of dlg. The RecentFiles and Windows
		/// items are filled by the Dialog instead.
		/// </summary>
		internal static void Load(Menu.MenuItemCollection items, Hashtable callbacks, Hashtable images, ImageList imageList, Dialog dlg, string statusBarName, Dialog owner)
		{
			foreach (MenuItem item in items)
			{
				string callback = (string)callbacks[item];
				if (callback != null && !callback.StartsWith("RecentFiles") && !callback.StartsWith("Windows"))
				{
					Dialog.FunctionPointer fp = new Dialog.FunctionPointer(owner, callback);
					item.Click += new EventHandler(fp.Event);
				}
				string[] a = item.Text.Split(new char[] { '|' }, 2);
				item.Text = a[0];
				if (statusBarName != null && !item.IsParent)
				{
					mnData mn = new mnData(dlg, statusBarName, a.Length == 2 ? a[1] : null, item);
					if (a.Length == 2) item.Select += new EventHandler(mn.Select);
					else item.Select += new EventHandler(mn.SelectBlank);
				}
				if (imageList != null) Draw(item, images, imageList);
				Load(item.MenuItems, callbacks, images, imageList, dlg, statusBarName, owner);
			}
		}

		/// <summary>
		/// Items below the menu bar are drawn with their image, if any, in a column left of the text.
		/// </summary>
		private static void Draw(MenuItem item, Hashtable images, ImageList imageList)
		{
			if (item.OwnerDraw || item.Parent is MainMenu || item.Text == "-") return;
			item.OwnerDraw = true;
			Size imageSize = imageList.ImageSize;
			item.MeasureItem += delegate(object sender, MeasureItemEventArgs e)
			{
				SizeF size = e.Graphics.MeasureString(item.Text, SystemInformation.MenuFont);
				e.ItemWidth = (int)size.Width + imageSize.Width + 8;
				e.ItemHeight = Math.Max((int)size.Height, imageSize.Height) + 4;
			};
			item.DrawItem += delegate(object sender, DrawItemEventArgs e)
			{
				e.DrawBackground();
				string index = (string)images[item];
				if (index != null) imageList.Draw(e.Graphics, e.Bounds.X + 2, e.Bounds.Y + 2, int.Parse(index));
				Brush brush = new SolidBrush(item.Enabled ? e.ForeColor : SystemColors.GrayText);
				e.Graphics.DrawString(item.Text, SystemInformation.MenuFont, brush, e.Bounds.X + imageSize.Width + 6, e.Bounds.Y + 2);
				brush.Dispose();
			};
		}
	}
}
