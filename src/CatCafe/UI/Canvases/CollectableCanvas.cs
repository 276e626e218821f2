using System.Collections.Generic;
using System.Linq;
using CatCafe.UI.Delivery;

namespace CatCafe.UI.Canvases
{
	public class CollectableCanvas : BaseGameCanvas
	{
		#region Private
		private List<CustomerNote> _customerNotes;
		#endregion

		/// <summary>
		/// Gathers every CustomerNote under this canvas and reorders siblings by anchored height,
		/// so notes lower on screen are drawn later and sit on top.
		/// </summary>
		public void UpdateOrderOfChildren()
		{
			_customerNotes = GetComponentsInChildren<CustomerNote>().ToList();
			if (_customerNotes == null)
				return;
			int count = _customerNotes.Count();

			List<CustomerNote> orderedNotes = new List<CustomerNote>();
			for (int i = 0; i < count; i++)
			{
				CustomerNote note = GetLowestNote();
				orderedNotes.Add(note);
				_customerNotes.Remove(note);
			}
			for (int i = 0; i < orderedNotes.Count; i++)
			{
				// Sibling index runs from Count-1 down to 0 as notes get higher, so the lowest note
				// gets the largest index and renders in front.
				orderedNotes[i].transform.SetSiblingIndex(orderedNotes.Count-1-i);
			}

		}

		private CustomerNote GetLowestNote()
		{
			// Takes the first remaining note as the starting candidate; only call this while the
			// list is non-empty. On equal heights the earliest note in the list wins.
			CustomerNote lowestNote= _customerNotes[0];
			for (int i = 0; i < _customerNotes.Count; i++)
			{
				if (_customerNotes[i].AnchoredPosition.y < lowestNote.AnchoredPosition.y)
				{
					lowestNote = _customerNotes[i];
				}
			}
			return lowestNote;
		}
	}
}
