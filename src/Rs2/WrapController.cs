/*
 * Fills an NGUI UIWrapContent under a scroll view with item prefabs and keeps the wrap's index
 * range in step with how many items were added. Awake finds the parent panel and scroll view and
 * records the visible size along the scroll axis. addItem counts each item but instantiates a
 * child only while the existing children fit in that size, so the wrap recycles them. reposition
 * then sets the range and rewraps, and disabling removes all children.
 */
using UnityEngine;

namespace Rs2{
	public class WrapController : MonoBehaviour{
		public GameObject item;
		[SerializeField]
		string itemPrefabName;

		public UIWrapContent wrap{ get; private set; }
		public UIPanel scrollPanel{ get; private set; }
		public UIScrollView scrollView{ get; private set; }

		Transform _transform;
		float _scrollAreaSize;
		UIScrollView.Movement _scrollMovement;

		int _countIndex;

		void Awake(){
			_transform = transform;
			wrap = GetComponent<UIWrapContent>();
			
			if(item == null && !string.IsNullOrEmpty(itemPrefabName)){
				item = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(itemPrefabName);
			}
			
			scrollPanel = transform.parent.GetComponent<UIPanel>();
			scrollView = transform.parent.GetComponent<UIScrollView>();

			_scrollMovement = scrollView.movement;
			
			// Only vertical and horizontal movement set the size; any other movement leaves it at
			// 0.
			if(_scrollMovement == UIScrollView.Movement.Vertical){
				_scrollAreaSize = scrollPanel.GetViewSize().y;
			}else if(_scrollMovement == UIScrollView.Movement.Horizontal){
				_scrollAreaSize = scrollPanel.GetViewSize().x;
			}
			
			_countIndex = 0;
		}
		
		void OnDisable(){
			removeAllItem();
		}
		
		public void OnInitializeItem(UIWrapContent.OnInitializeItem onInitializeItem){
			wrap.onInitializeItem = onInitializeItem;
		}
		
		public void addItem(){
			_transform = transform;
			
			if(_scrollMovement == UIScrollView.Movement.Vertical){
				// Vertical counts down and horizontal counts up, matching how reposition fills
				// minIndex and maxIndex.
				_countIndex--;
			}else if(_scrollMovement == UIScrollView.Movement.Horizontal){
				_countIndex++;
			}
			
			// For example, with itemSize 100 and a view of 350: 4 children give (4-1)*100 = 300,
			// not over 350, so a 5th is made; 5 children give 400, so creation stops. The count
			// still changes either way.
			if((_transform.childCount - 1) * wrap.itemSize > _scrollAreaSize){
				return;
			}
			
			Unity.instantiate(item, _transform);
		}
		
		public void removeAllItem(){
			if(_transform == null || _transform.childCount <= 0){
				return;
			}
			
			for(int ii = _transform.childCount - 1; ii >= 0; --ii){
				Transform tmpT = _transform.GetChild(ii);
				
				if(gameObject.activeInHierarchy){
					// Detaching removes the child from the hierarchy at once, since Destroy only
					// takes effect later in the frame.
					tmpT.parent = null;
				}
				
				Destroy(tmpT.gameObject);
			}
			
			_countIndex = 0;
		}
		
		public void reposition(){
			if(wrap == null){
				return;
			}
			
			if(_scrollMovement == UIScrollView.Movement.Vertical){
				// For example, after 3 vertical adds _countIndex is -3, giving the range -2 to 0;
				// after 3 horizontal adds it gives 0 to 2. Either way that is three indices.
				wrap.minIndex = _countIndex + 1;
				wrap.maxIndex = 0;
			}else if(_scrollMovement == UIScrollView.Movement.Horizontal){
				wrap.minIndex = 0;
				wrap.maxIndex = _countIndex - 1;
			}
			
			wrap.SortBasedOnScrollMovement();
			
			wrap.WrapContent();
		}
	}
}
