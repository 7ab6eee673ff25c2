/*
 * Holds the shared colors used to tint text, bars, markers and labels, plus bracket-markup strings
 * for colored text. It also maps entity types and item, prefix, option and scroll grades onto
 * those colors. Every field is public, static and writable, so each lookup method returns whatever
 * the field holds when it is called, and an assignment anywhere changes the result for all
 * callers. The lookup methods are plain switches with a fallback for unmatched input, and
 * makeColorNGUIText builds the same bracket markup that the string fields spell out by hand.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
public static class Colors
{
	/// <summary>
	/// Colors built from three floats get alpha 1; only three fields below
	/// (blessedPrefixColorNormal, hostileMarker and allyMarker) pass a fourth alpha value.
	/// </summary>
	public static Color				disabledColor				= new Color( 0.3529412f, 0.3529412f, 0.3529412f );	// 비활성 색상

	public static Color				friendlyNameColor			= new Color( 0.11764706f, 0.5647059f, 1f );
	public static Color				hostileNameColor			= new Color( 0.8f, 0.0f, 0.0f );

	public static Color				neutralColor				= Color.yellow;										// 중립
	public static Color				friendlyHpColor				= new Color( 0.6039216f, 1f, 0f );
	public static Color				hostileHpColor				= new Color( 1f, 0.29411766f, 0.08627451f );

	public static Color				healColor					= Color.green;

	public static Color				damageColorTop				= new Color( 1f, 0.7647059f, 0.2627451f );
	public static Color				damageColorBottom			= Color.red;
	public static Color				defaultGradientBottom		= new Color( 0.7019608f, 0.7019608f, 0.7019608f ); 	// 기본

	public static Color				dodgeColor					= Color.white;										// 회피
	public static Color				counterColor				= Color.white;										// 반격
	public static Color				freezeColor					= Color.white;										// 빙결
	public static Color				stoneColor					= Color.white;										// 석화
	public static Color				stunColor					= Color.white;										// 기절

	public static Color				captureColor				= Color.white;										// 포획

	public static Color				skillDisabledColor			= Color.white;										// 스킬 비활성화
	public static Color				skillSubDescUpper			= new Color( 0.33333334f, 0.99607843f, 0.33333334f );
	public static Color				skillSubDescNormal			= Color.white;

	public static Color				enemyDamageColorTop			= new Color( 1f, 1f, 1f );							// 상대에게 입히는 데미지
	public static Color				enemyDamageColorBottom		= new Color( 0.64705884f, 0.64705884f, 0.64705884f );

	public static Color				playerDamageColorTop		= new Color( 1f, 0.39607844f, 0.3137255f );			// 자기가 입는 데미지
	public static Color				playerDamageColorBottom		= new Color( 0.77254903f, 0.011764706f, 0.011764706f );

	public static Color				recoveryColorTop			= new Color( 0.30980393f, 0.9411765f, 0.3529412f );
	public static Color				recoveryColorBottom			= new Color( 0.21176471f, 0.5921569f, 0.003921569f );

	public static Color				crtDamageColorTop			= new Color( 1f, 0.84705883f, 0.22745098f );		// 치명타 데미지
	public static Color				crtDamageColorBottom		= new Color( 0.99215686f, 0.33333334f, 0.043137256f );	

	public static Color				deathColor					= new Color( 0.4392157f, 0.5411765f, 0.5647059f );	// 죽음

	public static Color				deathSpriteTintColor		= new Color( 0.5411765f, 0.5411765f, 0.5411765f );

	public static Color				goldCoinColor				= new Color( 1f, 0.84313726f, 0f );					// 금화

	public static Color				playerColor					= Color.cyan;										// 플레이어

	public static Color				manaColor					= new Color( 0.4392157f, 0.7176471f, 0.99607843f );	// 마나
	public static Color				xpColor						= new Color( 1f, 0.49803922f, 0f );					// 경험치

	/// <summary>
	/// Color is a struct, so this copies manaColor's value once during static initialization, and a
	/// later change to manaColor does not reach waveColor. Static initializers run in textual
	/// order, so manaColor must stay declared above this line; otherwise waveColor would get the
	/// all-zero default.
	/// </summary>
	public static Color				waveColor					= manaColor;										// 진행률

	public static Color				normalColor					= Color.white;

	/// <summary>
	/// These four grade colors are shared by getGradeColor, getPrefixGradeColor and
	/// getOptionGradeColor, so editing one recolors that grade in all three lookups.
	/// </summary>
	public static Color				itemMasterpieceColor		= new Color( 0.11372549f, 0.53333336f, 0.85882354f );	// 걸작
	public static Color				itemArtifactColor			= new Color( 0.69411767f, 0.2509804f, 0.9254902f );		// 유물
	public static Color				itemLegendColor				= new Color( 0.92156863f, 0.54509807f, 0.14117648f );	// 전설
	public static Color				itemMythicColor				= new Color( 0.8862745f, 0.14901961f, 0.14901961f );	// 신화

	public static Color				itemUpper					= new Color( 0.28627452f, 0.93333334f, 0.1882353f );
	public static Color				itemLower					= new Color( 0.9098039f, 0.18431373f, 0.1764706f );

	public static Color				itemValid					= Color.red;

	public static Color				optionDecreaseEffect		= new Color( 0.7058824f, 0.7058824f, 0.7058824f );
	public static Color				optionIndigenousOprion		= new Color( 0.11764706f, 1f, 0f );

	public static Color				dialogFxRed					= new Color( 1f, 0.5372549f, 0.5372549f );
	public static Color				dialogFxDark				= new Color( 0.24313726f, 0.24313726f, 0.24313726f );

	public static Color				dealerType					= new Color( 0.98039216f, 0.20784314f, 0.19607843f );
	public static Color				tankerType					= new Color( 0.12941177f, 0.73333335f, 0.9882353f );
	public static Color				supporterType				= new Color( 0.10980392f, 0.9019608f, 0.16470589f );

	public static Color				ability						= new Color( 0.5529412f, 0.7137255f, 0.93333334f );
	public static Color				level						= new Color( 1f, 0.91764706f, 0.34901962f );
	public static Color				abilityValue				= new Color( 1f, 1f, 1f ); 

	public static Color				idleCooldown				= Color.green;

	public static Color				superArmorOutline			= Color.red;

	/// <summary>
	/// This color is partly transparent (alpha about 0.71), while the other blessed prefix colors
	/// are opaque; getScrollGradeColor also returns it for any grade it does not match.
	/// </summary>
	public static Color				blessedPrefixColorNormal	= new Color( 1f, 0.8509804f, 0.5254902f, 0.7058824f );
	public static Color				blessedPrefixColorMasterpiece = new Color( 0.11372549f, 0.5568628f, 0.9254902f );
	public static Color				blessedPrefixColorArtifact	= new Color( 0.85882354f, 0f, 1f );
	public static Color				blessedPrefixColorLegend	= new Color( 1f, 0.5568628f, 0f );
	public static Color				blessedPrefixColorMyth		= new Color( 0.8862745f, 0.14901961f, 0.14901961f );

	// 클리어

	public static Color				clearRankC					= new Color( 0.9843137f, 0.20784314f, 0.20784314f );
	public static Color				clearRankAB					= Color.white;
	public static Color				clearRankS					= new Color( 0.99215686f, 0.84705883f, 0.34117648f );

	/// <summary>
	/// Both marker colors are translucent, with alpha about 0.26 here and 0.1 for allies.
	/// </summary>
	public static Color				hostileMarker				= new Color( 1f, 0f, 0f, 0.2627451f );
	public static Color				allyMarker					= new Color( 1f, 0.49803922f, 0f, 0.1f );

	public static Color				alertSupporterDeathColor	= new Color( 1f, 0.22745098f, 0.22745098f );
	public static Color				alertCampfireTitleColor		= new Color( 1f, 0.84705883f, 0.003921569f );
	public static Color				alertCampfireEffectColor	= new Color( 0.42352942f, 1f, 0f );


	/// <summary>
	/// Strings holding {0} are string.Format templates that place the argument between an opening
	/// hex tag and the closing [-]; for example, string.Format(chatGM, "Hi") yields
	/// "[ffde58]Hi[-]".
	/// </summary>
	public static string			chatGM						= "[ffde58]{0}[-]";

	/// <summary>
	/// These five strings hold only an opening tag with no {0} and no [-], so callers must append
	/// the text and any closing tag themselves.
	/// </summary>
	public static string			chatNotification			= "[ffde58]";
	public static string			chatAcquireNotification		= "[f3e0a8]";
	public static string			chatGetter					= "[f3e0a8]";
	public static string			chatAcquiredStage			= "[8eb1ff]";
	public static string			chatAcquiredSupporter		= "[ff7171]";

	public static string			chatSystmeMessage			= "[FBE652]{0}[-]";

	/// <summary>
	/// The chat prefixes wrap {0} in full-width brackets inside the color tag.
	/// </summary>
	public static string			channelChatPrefix			= "[FFFFFF]［{0}］[-]";
	public static string			whisperChatPrefix			= "[FC5598]［{0}］[-]";
	public static string			guildChatPrefix				= "[F88E55]［{0}］[-]";
	public static string			partyChatPrefix				= "[37D7EF]［{0}］[-]";

	public static string			bonfireHost					= "[68FF2B]{0}[-]";

	public static string			accountNameColor			= "[5CFF29]{0}[-]";
	public static string			supporterTitleNameColor		= "[F7E5AB]{0}[-]";
	public static string			characterLevelColor			= "[FFED00]{0}[-]";

	public static string			skillPointColor				= "[35C0FA]{0}[-]";
	public static string			transSkillPointColor		= "[C74FFF]{0}[-]";

	/// <summary>
	/// This field has the same values as alertCampfireEffectColor but is a separate field, so
	/// changing one leaves the other unchanged.
	/// </summary>
	public static Color				alertFeverEffectColor		= new Color( 0.42352942f, 1f, 0f );

	public static string			errorCodeColor				= "[ffde58]{0}[-]";

	public static string			guildShopLock				= "[f6c917]{0}[-]";

	

	/// <summary>
	/// BreakableEntity uses Unity's built-in blue rather than a field. Any other entity type falls
	/// back to Color.white, not normalColor, so reassigning normalColor does not affect that
	/// fallback.
	/// </summary>
	[MethodImpl( MethodImplOptions.NoInlining )]
	public static Color getEntityColor( EntityType.Value entityType )
	{
		switch ( entityType )
		{
		case EntityType.Value.Player:		return playerColor;
		case EntityType.Value.Supporter:	return friendlyNameColor;
		case EntityType.Value.Monster:		return hostileNameColor;
		case EntityType.Value.DropItem:		return goldCoinColor;
		case EntityType.Value.BreakableEntity:	return Color.blue;
		}

		return Color.white;
	}

	/// <summary>
	/// Normal and any unmatched grade both return normalColor, so an unlisted grade looks the same
	/// as a normal one.
	/// </summary>
	[MethodImpl( MethodImplOptions.NoInlining )]
	public static Color getGradeColor( ItemGrade.Value grade )
	{
		switch ( grade )
		{
		case ItemGrade.Value.Normal:		return normalColor;
		case ItemGrade.Value.Masterpiece:	return itemMasterpieceColor;
		case ItemGrade.Value.Artifact:		return itemArtifactColor;
		case ItemGrade.Value.Legend:		return itemLegendColor;
		case ItemGrade.Value.Mythic:		return itemMythicColor;
		}

		return normalColor;
	}

	/// <summary>
	/// Only four prefix grades are matched, and any other value gets normalColor.
	/// </summary>
	[MethodImpl( MethodImplOptions.NoInlining )]
	public static Color getPrefixGradeColor( PrefixData.Grade grade )
	{
		switch ( grade )
		{
		case PrefixData.Grade.Normal:		return normalColor;
		case PrefixData.Grade.Masterpiece:	return itemMasterpieceColor;
		case PrefixData.Grade.Artifact:		return itemArtifactColor;
		case PrefixData.Grade.Legend:		return itemLegendColor;
		}

		return normalColor;
	}

	/// <summary>
	/// The switch handles four grades. DecreaseEffect and IndigenousOption are then compared by
	/// equality after the switch, and everything else gets normalColor.
	/// </summary>
	[MethodImpl( MethodImplOptions.NoInlining )]
	public static Color getOptionGradeColor( OptionGrade grade )
	{
		switch ( grade )
		{
		case OptionGrade.Normal:			return normalColor;
		case OptionGrade.Masterpiece:		return itemMasterpieceColor;
		case OptionGrade.Artifact:			return itemArtifactColor;
		case OptionGrade.Legend:			return itemLegendColor;
		}

		if ( OptionGrade.DecreaseEffect == grade ) return optionDecreaseEffect;
		if ( OptionGrade.IndigenousOption == grade ) return optionIndigenousOprion;

		return normalColor;
	}

	/// <summary>
	/// The fallback here is blessedPrefixColorNormal, so unmatched grades come back partly
	/// transparent instead of as normalColor.
	/// </summary>
	[MethodImpl( MethodImplOptions.NoInlining )]
	public static Color getScrollGradeColor( PrefixData.Grade grade )
	{
		switch ( grade )
		{
		case PrefixData.Grade.Normal:		return blessedPrefixColorNormal;
		case PrefixData.Grade.Masterpiece:	return blessedPrefixColorMasterpiece;
		case PrefixData.Grade.Artifact:		return blessedPrefixColorArtifact;
		case PrefixData.Grade.Legend:		return blessedPrefixColorLegend;
		}

		return blessedPrefixColorNormal;
	}

	/// <summary>
	/// ToHtmlStringRGB gives six hex digits and drops alpha, so a Color(1, 0, 0, 0.5) with text
	/// "Hit" becomes "[FF0000]Hit[-]"; any transparency is lost in the markup.
	/// </summary>
	[MethodImpl( MethodImplOptions.NoInlining )]
	public static string makeColorNGUIText( string text, Color color )
	{
		return string.Format( "[{0}]{1}[-]", ColorUtility.ToHtmlStringRGB( color ), text );
	}



	
}
}
