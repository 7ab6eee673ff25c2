/*
 * Fills a tooltip with the localized name and description of a buff or data code, sets whether its
 * close button shows, and can place it relative to given transforms.
 */
using UnityEngine;

namespace Rs2 {
public class NameDescTooltip : MonoBehaviour {
	[SerializeField]
	private UISprite	spriteBG; //設定一次, 更改長寬依此
	[SerializeField]
	private UILabel		name;
	[SerializeField]
	private UILabel		desc;
	[SerializeField]
	private GameObject	closeBtn;	// 버튼 사용 유무로 팝업 제어


	public int width { get { return spriteBG.width; } }
	public int height { get { return spriteBG.height; } }

	/// <summary>
	/// Parenting to firstTS and resetting gives the tooltip firstTS's world position. Reparenting
	/// to lastTS keeps that world position, and offset is then added in lastTS's local space.
	/// </summary>
	public void setData(Transform firstTS, Transform lastTS, Vector3 offset, Buff buff) {
		transform.parent = firstTS;
		transform.localScale = Vector.one3;
		transform.localPosition = Vector.zero3;

		transform.parent = lastTS;
		transform.localPosition += offset;
		
		setData(buff, false);
	}

    public void setData(DataCode.Value code, int casterLevel, int skillLevel, bool showBtn)
    {
        name.text = L10n.getDataCodeName(code);
        desc.text = L10n.parseDescText(L10n.getDataCodeDesc(code), skillLevel, Colors.normalColor, casterLevel, 4);
        closeBtn.SetActive(showBtn);
    }

	public void setActive(bool on) {
        gameObject.SetActive(on);
    }

	private void setData(Buff buff, bool showBtn) {
		DataCode.Value buffCode = buff.buffTemplate.buffCode;
		name.text = L10n.getDataCodeName(buffCode);
		desc.text = L10n.parseDescText(L10n.getDataCodeDesc(buffCode),
											buff.skillLevel,
											Colors.normalColor,
											buff.caster.getLevel(),
											0);
		closeBtn.SetActive(showBtn);
	}

	/// <summary>
	/// The tooltip is only hidden, not destroyed, so it can be filled and shown again.
	/// </summary>
	public void gevClose() {
		setActive(false);
	}
}

} // namespace Rs2
