/*
 * Shows one team as a row of mini avatar cards, one per stand transform, and labels it by party
 * type. setAvatars fills it from the player's own party and turns on the background and collider
 * so it can be used to edit the team. setOtherUserAvatars fills it from another user's supporter
 * list and turns both off. gevEditTeam opens the matching edit dialog for the stored party type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
  public class TotalWarTeamIcon : MonoBehaviour
  {

    [SerializeField]
    private UILabel _teamName;
    [SerializeField]
    private Transform[]  _avatarCardStand;
    [SerializeField]
    private UISprite _baseBG;

    [SerializeField]
    private BoxCollider _collider;

    /// <summary>
    /// Parallel to _avatarCardStand by index; a slot stays null until a card is first shown for
    /// that stand.
    /// </summary>
    private GameObject[] _avatarCardObjects;
    private AvatarCard[] _avatarCards;
    private PartyType _partyType;

    void Awake()
    {
      // Both arrays are sized from the stand count here, so the stands must be assigned before
      // Awake runs.
      _avatarCards = new AvatarCard[_avatarCardStand.Length];
      _avatarCardObjects = new GameObject[_avatarCardStand.Length];
    }

    public void setAvatars(PartyType partyType, RaidParty totalWarParty)
    {
        _partyType = partyType;
        setAvatarCards(totalWarParty);
        setTeamLabel();
        _baseBG.enabled = true;
        _collider.enabled = true;
    }

    public void setOtherUserAvatars(PartyType partyType, List<Protocol.BaseSupporterInfo> supporterInfos)
    {
      _partyType = partyType;
      // supporterInfos must hold at least as many entries as there are stands, because each stand
      // index is read from the list directly.
      for(int i=0,max=_avatarCardStand.Length; i <max;i++)
      {
        Supporter supporter = new Supporter(supporterInfos[i]);
        if (null == supporter)
        {
          if (null != _avatarCardObjects[i])
          {
            _avatarCardObjects[i].SetActive(false);
          }
          continue;
        }
        _avatarCards[i] = GUIObject.activate<AvatarCard>(ref _avatarCardObjects[i], "AvatarCardMini", _avatarCardStand[i]);
        _avatarCards[i].setAvatarCard(supporter, false, _partyType,false);
      }
      setTeamLabel();
      _baseBG.enabled = false;
      _collider.enabled = false;
    }

    private void setTeamLabel()
    {
        // Builds a localization key from the party slot, for example TotalWarParty2 gives
        // "txt_ui_totalwar_team_second". Guild parties map to the same keys. Any other type leaves
        // the key with no suffix.
        string teamLabel = "txt_ui_totalwar_team_";
        switch (_partyType)
        {
            case PartyType.TotalWarParty1:
                teamLabel += "first";
                break;
            case PartyType.TotalWarParty2:
                teamLabel += "second";
                break;
            case PartyType.TotalWarParty3:
                teamLabel += "third";
                break;
            case PartyType.GuildTotalWarParty1:
                teamLabel += "first";
                break;
            case PartyType.GuildTotalWarParty2:
                teamLabel += "second";
                break;
            case PartyType.GuildTotalWarParty3:
                teamLabel += "third";
                break;
        }
        _teamName.text = L10n.getText(teamLabel);
    }

    private void setAvatarCards(RaidParty totalWarParty)
    {
        for (int i = 0, max = _avatarCardStand.Length; i < max; i++)
        {
            // Empty party positions return null here. Their stand's card is hidden, and later
            // positions are still filled.
            Supporter supporter = totalWarParty.getMember(i);
            if (null == supporter)
            {
                if (null != _avatarCardObjects[i])
                    _avatarCardObjects[i].SetActive(false);
                continue;
            }
            // The cached slot is passed by ref, so whatever object the call stores there is kept
            // and can be hidden later.
            _avatarCards[i] = GUIObject.activate<AvatarCard>(ref _avatarCardObjects[i], "AvatarCardMini", _avatarCardStand[i]);
            _avatarCards[i].setAvatarCard(supporter, false, _partyType,true);
        }
    }

    public void gevEditTeam()
    {
        // Does nothing when no dialog manager exists, or when the party type is neither a
        // total-war nor a guild total-war party.
        if (MonoSingleton<DialogMenuManager>.hasInstance())
        {
            if (PartyDef.isTotalWarParty(_partyType))
                MonoSingleton<DialogMenuManager>.instance.openTotalWarEditParty(_partyType);
            else if (PartyDef.isGuildTotalWarParty(_partyType))
                MonoSingleton<DialogMenuManager>.instance.openGuildTotalWarEditParty(_partyType);
        }
    }
  }
}
