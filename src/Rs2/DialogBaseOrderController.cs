/*
 * Keeps a stack of open DialogBase menus whose last list element is the top. push activates the
 * new top and deactivates the one below, optionally dropping it; pop removes the top and refocuses
 * the one beneath; swap replaces the top in place. Each of these reports the current menu type to
 * DialogMenuManager through setNextMenu and switches InputManager event handlers off while more
 * than one dialog or a popup is open, and pop switches them back on. Popup calls and back() act on
 * the top dialog only.
 */
namespace Rs2
{
  using System.Collections.Generic;
  using UnityEngine;

  public class DialogBaseOrderController : Singleton<DialogBaseOrderController>
  {
    private List<DialogBase> _dialogObjects = new List<DialogBase>();
    
    /// <summary>
    /// Deactivates and clears the popups of every non-null entry, then empties the list without
    /// calling activate(false) or notifying DialogMenuManager.
    /// </summary>
    public void clear()
    {
      int count;
      int index;

      for(index = 0, count = this._dialogObjects.Count; index < count; ++index)
      {
        if(null != this._dialogObjects[index])
        {
          this._dialogObjects[index].onDeactivateDialogMenu();
          this._dialogObjects[index].clearPopups();
        }
      }
      this._dialogObjects.Clear();
    }

    /// <summary>
    /// Acts only on the first entry with a matching menuType. If that entry is the top, back()
    /// handles it, so a popup may be closed instead, or nothing happens while a tutorial plays; a
    /// lower entry is simply dropped without deactivation calls.
    /// </summary>
    public void removeDialog(SceneSubType type)
    {
      int count = this._dialogObjects.Count;
      for(int index = 0; index < count; ++index)
      {
        if(type == this._dialogObjects[index].menuType)
        {
          if(this.peek() == this._dialogObjects[index])
          {
            this.back();
            return;
          }
          this._dialogObjects.Remove(this._dialogObjects[index]);
          return;
        }
      }
    }

    public bool hadOpenedMenu(SceneSubType type)
    {
      int count = this._dialogObjects.Count;
      for(int i = 0; i < count; ++i)
      {
        if(type == this._dialogObjects[i].menuType)
        {
          return true;
        }
      }
      return false;
    }

    public int dialogCount()
    {
      return this._dialogObjects.Count;
    }

    /// <summary>
    /// In the square scene one entry is not counted: two entries give true and one gives false
    /// there, while elsewhere any entry counts.
    /// </summary>
    public bool hasOpenedDialog()
    {
      if(MonoSingleton<SceneManager>.hasInstance() && MonoSingleton<SceneManager>.instance.isSquare)
      {
        return this._dialogObjects.Count > 1;
      }
      return this._dialogObjects.Count > 0;
    }

    public bool hasOpenedPopup()
    {
      DialogBase obj = this.peek();
      return obj != null && obj.hasOpendPopup();
    }

    /// <summary>
    /// A popup on the top dialog is closed first; only when there is none is the dialog itself
    /// asked to close, and not while a tutorial is playing.
    /// </summary>
    public void back()
    {
      if(!this.hasOpenedPopup())
      {
        if(MonoSingleton<TutorialManager>.hasInstance())
        {
          if(MonoSingleton<TutorialManager>.instance.isPlaying())
          {
            return;
          }
        }

        DialogBase obj = this.peek();
        if(obj == null)
        {
          return;
        }
        obj.closeDialogMenu();
      }
      else
      {
        this.peek().closePopup();
      }
    }

    /// <summary>
    /// Returns false for null or for the dialog already on top, so one object is not stacked twice
    /// in a row.
    /// </summary>
    public bool push(DialogBase obj, bool isOverwritePrevMenu)
    {
      if(obj == this.peek())
      {
        return false;
      }
      if(null == obj)
      {
        return false;
      }
      this._dialogObjects.Add(obj);
      if(MonoSingleton<DialogMenuManager>.hasInstance())
      {
        MonoSingleton<DialogMenuManager>.instance.setNextMenu(obj.menuType);
      }

      if(this._dialogObjects.Count > 1)
      {
        int lastIndex = this._dialogObjects.Count - 1;
        DialogBase obj2 = this._dialogObjects[lastIndex - 1];
        if(obj2 != null)
        {
          obj2.onDeactivateDialogMenu();
          obj2.activate(false);
          obj2.closedByOtherMenu();
          if(isOverwritePrevMenu)
          {
            // The new dialog is already added, so the previous top sits at lastIndex - 1; removing
            // it replaces it, e.g. [A, B] plus C becomes [A, C].
            this._dialogObjects.RemoveAt(lastIndex - 1);
          }
        }
      }
      obj.activate(true);
      obj.onActivateDialogMenu();

      if(this._dialogObjects.Count > 1 || this.hasOpenedPopup())
      {
        if(MonoSingleton<InputManager>.hasInstance())
        {
          MonoSingleton<InputManager>.instance.setEventHandlers(false, false);
        }
      }
      this.monitor();

      return true;
    }

    /// <summary>
    /// Only the top dialog is removed; for any other object the stack stays unchanged, but the
    /// input restore below still runs.
    /// </summary>
    public void pop(DialogBase obj)
    {
      if(obj == this.peek())
      {
        if(MonoSingleton<DialogMenuManager>.hasInstance())
        {
          if(this._dialogObjects.Count > 1)
          {
            int lastIndex = this._dialogObjects.Count - 1;
            // The entry under the top becomes the reported menu; when the last entry is popped,
            // None is reported.
            DialogBase obj2 = this._dialogObjects[lastIndex - 1];
            MonoSingleton<DialogMenuManager>.instance.setNextMenu(obj2.menuType);
          }
          else
          {
            MonoSingleton<DialogMenuManager>.instance.setNextMenu(SceneSubType.None);
          }
        }
        obj.onDeactivateDialogMenu();
        obj.activate(false);
        this._dialogObjects.RemoveAt(this._dialogObjects.Count - 1);
        // Reactivates the new top and tells it it came back from another dialog.
        this.focusObject();
        this.monitor();
      }

      // Handlers return only with at most one dialog left, no popup open, an InputManager present,
      // and either a SquareManager or an unfinished PlayManager.
      if(this._dialogObjects.Count > 1)
      {
        return;
      }
      if(this.hasOpenedPopup())
      {
        return;
      }
      if(!MonoSingleton<InputManager>.hasInstance())
      {
        return;
      }

      bool isSquare = MonoSingleton<SquareManager>.hasInstance();
      if(!isSquare)
      {
        if(!MonoSingleton<PlayManager>.hasInstance())
        {
          return;
        }
        if(MonoSingleton<PlayManager>.instance.isFinished)
        {
          return;
        }
      }

      MonoSingleton<InputManager>.instance.setEventHandlers(true, isSquare);

      SquareManager instance = isSquare ? MonoSingleton<SquareManager>.instance : null;

      if(instance != null && instance.isGuildHall)
      {
        instance.guildHallItemController.refreshAllItems();
      }
    }

    /// <summary>
    /// Does nothing unless before is the top and after is not; the entry below is left untouched,
    /// so focusObject is not called.
    /// </summary>
    public void swap(DialogBase before, DialogBase after)
    {
      if(before != this.peek())
      {
        return;
      }
      if(after == this.peek())
      {
        return;
      }

      if(MonoSingleton<DialogMenuManager>.hasInstance())
      {
        MonoSingleton<DialogMenuManager>.instance.setNextMenu(after.menuType);
      }

      before.onDeactivateDialogMenu();
      before.activate(false);

      this._dialogObjects.RemoveAt(this._dialogObjects.Count - 1);
      this._dialogObjects.Add(after);
      after.activate(true);
      after.onActivateDialogMenu();

      if(this._dialogObjects.Count > 1 || this.hasOpenedPopup())
      {
        if(MonoSingleton<InputManager>.hasInstance())
        {
          MonoSingleton<InputManager>.instance.setEventHandlers(false, false);
        }
      }

      this.monitor();
    }

    /// <summary>
    /// With an empty stack pushGUIPopup and checkLastPopup return false and the other popup calls
    /// do nothing.
    /// </summary>
    public bool pushGUIPopup(GUIDepthObject obj)
    {
      DialogBase obj2 = this.peek();
      return obj2 != null && obj2.pushGUIPopup(obj);
    }

    public void popGUIPopup(GUIDepthObject obj)
    {
      DialogBase obj2 = this.peek();
      if(obj2 != null)
      {
        obj2.popGUIPopup(obj);
      }
    }

    public bool checkLastPopup(GUIDepthObject obj)
    {
      DialogBase obj2 = this.peek();
      return obj2 != null && obj2.checkLastPopup(obj);
    }

    public void swapLastTwoPopups()
    {
      DialogBase obj = this.peek();
      if(obj != null)
      {
        obj.swapLastTwoPopups();
      }
    }

    private void focusObject()
    {
      DialogBase obj = this.peek();
      if(obj != null)
      {
        obj.activate(true);
        obj.onActivateDialogMenu();
        obj.backFromOtherDialogMenu();
      }
    }
    
    private DialogBase peek()
    {
      // Returns null on an empty stack, which callers check before use.
      return this._dialogObjects.Count <= 0 ? null : this._dialogObjects[this._dialogObjects.Count - 1];
    }

    private void monitor()
    {
    }
  }
}
