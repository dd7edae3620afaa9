using System.Collections.Generic;

namespace CyleTia
{
	/// <summary>
	/// What a ListSelectionView shows: a title, an instruction, the items to pick from and the
	/// submit text; CurrentItem is the item picked.
	/// </summary>
	public class ListSelectionModel
	{
		public string Title = string.Empty;
		public string Instruction = string.Empty;
		public string SubmitButtonText = "Submit";
		public bool ShowBackButton;

		private List<ListSelectionItem> itemList = new List<ListSelectionItem>();
		private ListSelectionItem currentItem;

		public List<ListSelectionItem> ItemList
		{
			get { return itemList; }
			set { itemList = value; }
		}

		public ListSelectionItem CurrentItem
		{
			get { return currentItem; }
			set { currentItem = value; }
		}
	}
}
