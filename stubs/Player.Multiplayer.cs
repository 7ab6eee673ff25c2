// Stand-in for the Unity player: what the prefab files (not here) of the chat and the multiplayer
// screens hold, as the code shows it.
using UnityEngine;

public static partial class Player
{
    /// <summary>The GUI prefabs of these screens whose name is not their component's class name.</summary>
    private static void RegisterMultiplayerPrefabs()
    {
    }

    /// <summary>The values the prefab files give the components of these screens; true when c was one
    /// of them.</summary>
    private static bool SetMultiplayerFileValues(Component c)
    {
        if (c is Rs2.ChatManager)
        {
            // The chat history keeps 100 messages (the length Init's comment takes); a lost
            // connection is tried again every 5 seconds. The code gives no numbers.
            SetMember(c, "maxChatMessageCount", 100);
            SetMember(c, "reconnectInterval", 5f);
            return true;
        }
        if (c is Rs2.ChatDlgCtrl)
        {
            // One tab and one message input per ChatFilterType (all, whisper, guild, party), in that
            // order, with the settings' on/off toggle and the input selector's toggle of each type
            // (the all tab's toggle is a button). The list's rows are the prefabs of each
            // PrefabIndex (system, other's, mine, day separator).
            int filters = (int)Rs2.ChatFilterType.Boundary;
            Rs2.ChatDlgCtrl.ChatFilter[] chatFilters = DataObjects<Rs2.ChatDlgCtrl.ChatFilter>(c, "chatFilter", filters);
            foreach (Rs2.ChatDlgCtrl.ChatFilter filter in chatFilters)
            {
                Carry(filter.input, typeof(UIInput), typeof(Rs2.ChatInput));
            }
            SetMember(c, "chatFilters", chatFilters);
            UIToggle[] filterTabs = Children<UIToggle>(c, "chatFilterTab", filters);
            foreach (UIToggle tab in filterTabs)
            {
                Carry(tab.gameObject, typeof(UIButton));
            }
            SetMember(c, "chatFilterTabs", filterTabs);
            SetMember(c, "inputSelectorTabs", Children<UIToggle>(c, "inputSelectorTab", filters));
            Rs2.TableController table = (Rs2.TableController)GetMember(c, "tableController");
            if (table.GetComponent<UITable>() == null) table.gameObject.AddComponent<UITable>();
            GameObject balloon = Resources.Load<GameObject>(typeof(Rs2.ChatMessageBalloon).Name);
            SetMember(table, "itemPrefabObjects", new[] { Resources.Load<GameObject>(typeof(Rs2.ChatSystemMessage).Name), balloon, balloon,
                Resources.Load<GameObject>(typeof(Rs2.ChatDaySeparator).Name) });
            return true;
        }
        return false;
    }
}
