namespace Quabeto.VisualClearWin
{
	using System.Collections;
	using System.Windows.Forms;

	/// <summary>
	/// A context menu whose items carry a standard callback name and an image index, as in
	/// Main_Menu.
	/// </summary>
	public class Context_Menu : ContextMenu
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

		public void SetImageIndex(MenuItem item, string imageIndex) { Main_Menu.SetImageIndex(images, loaded ? imageList : null, item, imageIndex); }

		internal void Load(Dialog dlg, string statusBarName)
		{
			Main_Menu.Load(MenuItems, callbacks, images, imageList, dlg, statusBarName, dlg);
			loaded = true;
		}
	}
}
