/*
 * Shows a chat record's `at` value as a day header label and, when asked, makes the parent UITable
 * re-lay out its rows.
 */
namespace Rs2
{
	#region using

	using UnityEngine;

	#endregion

	public class ChatDaySeparator : MonoBehaviour
	{
		#region Member Variables

		[SerializeField] UILabel date;

		#endregion

		#region Public Methods

		public void updateMessage(ChatRecord chatRecord, bool reposiotionTable)
		{
			date.text = chatRecord.at.ToString("D");
			
			if (reposiotionTable)
				transform.parent.GetComponent<UITable>().repositionNow = true;
		}

		#endregion
	}
}
