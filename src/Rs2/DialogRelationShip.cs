/*
 * Shows the account's relationships as a scrolling list of items. updateContents copies the
 * manager's dictionary into a list, sorts it, and adds one wrap item per entry. The wrap
 * controller then calls SetItemData, which fills each shown item from the sorted list by its
 * index. Each item gets updateContents as its refresh callback, so an item can rebuild the whole
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
	public class DialogRelationShip : DialogBase
	{
		[SerializeField] UIScrollView										_scrollView;
		[SerializeField] WrapController										_wrapController;

		/// <summary>
		/// Rebuilt on every updateContents call, and SetItemData reads from it by index, so its
		/// order is the on-screen order.
		/// </summary>
		List<RelationshipInfo>												_sortedRelationships = new List<RelationshipInfo>();

		public override void onActivateDialogMenu()
		{
			base.onActivateDialogMenu();
			init(L10n.getText("txt_ui_relationship_title"), gameObject);
		}

		public void updateContents()
		{
			uiUpdate();
			_wrapController.removeAllItem();

			Dictionary<DataCode.Value, RelationshipInfo> relationships = Singleton<Account>.instance.relationshipMgr.relationships;

			_sortedRelationships.Clear();

			foreach(var item in relationships)
			{
				_sortedRelationships.Add(item.Value);
			}

			_sortedRelationships.Sort(sortActivatable);
			_wrapController.OnInitializeItem(SetItemData);
			int totalCount = _sortedRelationships.Count;

			for (int i = 0; i < totalCount; ++i)
			{
				_wrapController.addItem();
			}

			_scrollView.ResetPosition();
			_wrapController.reposition();
		}
#region private method

		/// <summary>
		/// Called by the wrap controller for each item it shows; realIndex selects the entry in the
		/// sorted list.
		/// </summary>
		private void SetItemData(GameObject go, int wrapIndex, int realIndex)
		{
			RelationshipItem target = go.GetComponent<RelationshipItem>();
			if( realIndex < 0 )
			{
				// A negative index is read by its magnitude, so -2 shows entry 2.
				realIndex = -realIndex;
			}
			 
			int list_index = realIndex;
			
			target.setRelationshipInfo(_sortedRelationships[list_index]);
			target.setRefreshList(updateContents);
		}

		/// <summary>
		/// Activatable entries come first, and among those, ones not yet activated come first.
		/// Non-activatable entries fall through to sortActivated, which puts activated ones first.
		/// Ties in both cases go to ascending code order.
		/// </summary>
		private int sortActivatable(RelationshipInfo lhs, RelationshipInfo rhs)
		{
			if(lhs.isActivatable == false)
			{
				if(rhs.isActivatable == true)
				{
					return 1;
				}
			}
			else
			{
				if(rhs.isActivatable == false)
				{
					return -1;
				}

				if(lhs.isActivated == true)
				{
					if(rhs.isActivated == false)
					{
						return 1;
					}
				}
				else
				{
					if(rhs.isActivated == true)
					{
						return -1;
					}
				}
			}

			return sortActivated(lhs, rhs);
		}

		private int sortActivated(RelationshipInfo lhs, RelationshipInfo rhs)
		{
			if(lhs.isActivated == false)
			{
				if(rhs.isActivated == true)
				{
					return 1;
				}
			}
			else
			{
				if(rhs.isActivated == false)
				{
					return -1;
				}
			}

			return sortCodeOrder(lhs, rhs);
		}

		private int sortCodeOrder(RelationshipInfo lhs, RelationshipInfo rhs)
		{
			return (int)lhs.relationshipCode - (int)rhs.relationshipCode;
		}
#endregion

#region action
		public void gevHelpPage()
		{
			openHelpPage(Protocol.TutorialCategory.Relationship, 0);
		}
#endregion

	}
}
