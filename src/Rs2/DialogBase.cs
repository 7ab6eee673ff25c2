/*
 * A Unity base component for dialog menus that a shared DialogBaseOrderController keeps in a
 * stack. openDialogMenu pushes the dialog; closeDialogMenu pops it, or returns to the lobby scene
 * when it is the only dialog left. The activation hooks attach closeDialogMenu to the game-info
 * UI's exit event, switch the main and avatar cameras, and set isActive; subclasses fill in the
 * empty virtual hooks. Within one dialog, popups go on a private depth stack, help pages are built
 * from serialized descriptors on first use and cached per tutorial category, and one waiting
 * overlay is reused to block back input.
 */
using System.Collections.Generic;
using UnityEngine;
using Rs2;

namespace Rs2
{
	public class DialogBase : MonoBehaviour
	{
		/// <summary>
		/// Serialized help-page descriptors, each giving a category, a prefab name and a parent
		/// root. openHelpPage searches them only the first time a category is requested.
		/// </summary>
		[SerializeField]
		private GUIHelpPage[] helpPages;

		/// <summary>
		/// Popup stack owned by this dialog, so its popups are kept apart from other dialogs'
		/// popups; every popup method below hands straight off to it.
		/// </summary>
		private GUIDepthController _guiDepthController = new GUIDepthController();

		/// <summary>
		/// When true, onActivateDialogMenu turns the main play camera off; when false, it turns the
		/// camera on.
		/// </summary>
		[SerializeField]
		private bool isFullScreenMenu;

		/// <summary>
		/// Set through setMenuType and passed to DialogMenuManager each time the dialog activates.
		/// </summary>
		private SceneSubType _menuType;

		/// <summary>
		/// May be null; every use in this class checks for null first.
		/// </summary>
		private DialogGameInfoUI dialogUI;

		/// <summary>
		/// Created by the first preventBackButton(true) call and reused after that.
		/// </summary>
		private GuiWaiting _guiWaiting;

		/// <summary>
		/// Help pages already built, keyed by category; a later open reactivates the cached page
		/// instead of loading its prefab again.
		/// </summary>
		private Dictionary<Protocol.TutorialCategory, HelpPage> dicHelpPages = new Dictionary<Protocol.TutorialCategory, HelpPage>();

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool pushGUIPopup(GUIDepthObject obj)
		{
			return _guiDepthController.push(obj);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void popGUIPopup(GUIDepthObject obj)
		{
			_guiDepthController.pop(obj);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void clearPopups()
		{
			_guiDepthController.clear();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool hasOpendPopup()
		{
			return _guiDepthController.hasOpenedPopup();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void swapLastTwoPopups()
		{
			_guiDepthController.swapLastTwoObject();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool checkLastPopup(GUIDepthObject obj)
		{
			return _guiDepthController.checkLastOne(obj);
		}

		/// <summary>
		/// Steps the controller back once, whereas popGUIPopup names the popup to remove.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void closePopup()
		{
			_guiDepthController.back();
		}

		public SceneSubType menuType
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _menuType;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void setMenuType(SceneSubType type)
		{
			_menuType = type;
		}

		/// <summary>
		/// Only the activation hooks change this: true at the end of onActivateDialogMenu, false at
		/// the end of onDeactivateDialogMenu.
		/// </summary>
		public bool isActive
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get;
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private set;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void openDialogMenu(bool isOverwritePrevMenu)
		{
			Singleton<DialogBaseOrderController>.instance.push(this, isOverwritePrevMenu);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void closeDialogMenu()
		{
			// The last dialog is never popped here; the scene changes instead. With a count of 1,
			// the game goes to Lobby with sub type None. With a count of 3, this dialog is popped,
			// leaving 2, and unused assets are then unloaded.
			if (Singleton<DialogBaseOrderController>.instance.dialogCount() == 1)
			{
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.Lobby, SceneSubType.None, null, true);
			}
			else
			{
				Singleton<DialogBaseOrderController>.instance.pop(this);
				// Runs after the pop, so assets that only the closed dialog used can be freed.
				MonoSingleton<ResourceManager>.instance.unloadUnusedAssets(null);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void swapDialogMenu(DialogBase target)
		{
			Singleton<DialogBaseOrderController>.instance.swap(this, target);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void createDialogMenu()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void backFromOtherDialogMenu()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void closedByOtherMenu()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void onActivateDialogMenu()
		{
			MonoSingleton<GameManager>.instance.forceUpdateCameraRatio();
			if (dialogUI != null)
			{
				// onDeactivateDialogMenu removes this same handler, so calls to the two hooks must
				// alternate; each activation adds one more subscription.
				dialogUI.doExit += closeDialogMenu;
			}
			if (MonoSingleton<MainPlayCamera>.hasInstance())
			{
				// Skipped when no MainPlayCamera exists, as are the manager calls below, so this
				// hook also works in scenes without them.
				MonoSingleton<MainPlayCamera>.instance.enableMainCamera(!isFullScreenMenu);
			}
			// GetComponentInChildren also searches this object itself, and only the first
			// ShowWindowAvatar it finds is handled.
			ShowWindowAvatar componentInChildren = base.gameObject.GetComponentInChildren<ShowWindowAvatar>();
			if (null != componentInChildren)
			{
				componentInChildren.enableCamera(true);
			}
			isActive = true;
			if (MonoSingleton<DialogMenuManager>.hasInstance())
			{
				MonoSingleton<DialogMenuManager>.instance.setCurrentMenu(_menuType);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void onDeactivateDialogMenu()
		{
			// Undoes activation: turns off the avatar camera and unloads it, unhooks the exit
			// handler, hides the game-info UI, then clears isActive.
			ShowWindowAvatar componentInChildren = base.gameObject.GetComponentInChildren<ShowWindowAvatar>();
			if (null != componentInChildren)
			{
				componentInChildren.enableCamera(false);
				componentInChildren.unLoad();
			}
			if (null != dialogUI)
			{
				dialogUI.doExit -= closeDialogMenu;
				dialogUI.activate(false);
			}
			isActive = false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void revertPartyInfo()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected virtual void uiUpdate()
		{
			if (dialogUI != null)
			{
				dialogUI.updateContent();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void setDialogUI(DialogGameInfoUI gameinfoUI)
		{
			dialogUI = gameinfoUI;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public DialogGameInfoUI getDialogUI()
		{
			return dialogUI;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void activate(bool on)
		{
			// The scale is reset in both branches. Hiding keeps the GameObject enabled; it moves
			// the object to z -100000 and sets the panel alpha to 0.
			base.transform.localScale = Vector.one3;
			UIPanel component = GetComponent<UIPanel>();
			if (on)
			{
				// Showing assigns layer 30 to this object and its children, and puts the object
				// back at the local origin.
				NGUITools.SetLayer(base.gameObject, 30);
				base.transform.localPosition = Vector.zero3;
				if (component != null)
				{
					component.alpha = 1f;
				}
			}
			else
			{
				base.transform.localPosition = new Vector3(0f, 0f, -100000f);
				if (component != null)
				{
					component.alpha = 0f;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void changeHelpPageRoot(GameObject rootObject)
		{
			// Changes only where pages are created later; pages already in dicHelpPages stay under
			// their current parent.
			for (int i = 0; i < helpPages.Length; i++)
			{
				helpPages[i].addRoot = rootObject;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void openHelpPage(Protocol.TutorialCategory category, int startPage = 0)
		{
			// For a cached page, only the start page is reset and the object is reactivated;
			// initialize is not called again.
			if (dicHelpPages.ContainsKey(category))
			{
				HelpPage helpPage = dicHelpPages[category];
				helpPage.setStartPage(startPage);
				helpPage.gameObject.SetActive(true);
				return;
			}
			for (int i = 0; i < helpPages.Length; i++)
			{
				GUIHelpPage gUIHelpPage = helpPages[i];
				// The first descriptor with a matching category is used; if none matches, the call
				// does nothing.
				if (gUIHelpPage.category == category)
				{
					GameObject original = MonoSingleton<ResourceManager>.instance.loadTutorialPrefab(gUIHelpPage.prefabName);
					GameObject gameObject = NGUITools.AddChild(gUIHelpPage.addRoot, original);
					// If AddChild returns null, nothing is cached, so the next request for this
					// category tries the load again. The prefab is expected to carry a HelpPage
					// component.
					if (null != gameObject)
					{
						HelpPage component = gameObject.GetComponent<HelpPage>();
						component.initialize(category, startPage);
						dicHelpPages.Add(category, component);
					}
					break;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void init(string title, GameObject main)
		{
			// Does nothing until setDialogUI has supplied a UI. Otherwise it sets the title and
			// identity, then shows the UI.
			if (dialogUI != null)
			{
				dialogUI.setTitle(title);
				dialogUI.setIdentity(main);
				dialogUI.activate(true);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected bool enoughGold(uint cost)
		{
			return Singleton<Account>.instance.hasEnoughGold(cost);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected bool isUseAutoSkill(AutoValueType type)
		{
			bool result = Singleton<Account>.instance.isUseAutoSkill(type);
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void setAutoSkill(AutoValueType type, bool value)
		{
			Singleton<Account>.instance.saveAutoSkill(type, value);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void updateGameInfoPost()
		{
			if (null == dialogUI)
			{
				return;
			}
			dialogUI.updatePost();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void addBoxColliderToSquare()
		{
			BoxCollider boxCollider = base.gameObject.AddComponent<BoxCollider>();
			boxCollider.size = new Vector3(5000f, 3000f, 1f);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void preventBackButton(bool on)
		{
			if (on)
			{
				// The first call asks WaitingController to show a waiting overlay; later calls
				// show the same instance again. Passing false only hides it and keeps the
				// reference for reuse.
				if (_guiWaiting == null)
				{
					_guiWaiting = MonoSingleton<WaitingController>.instance.show(GuiWaiting.TextType.waiting, true);
				}
				else
				{
					_guiWaiting.show(true);
				}
			}
			else if (_guiWaiting != null)
			{
				_guiWaiting.hide();
			}
		}
	}
}
