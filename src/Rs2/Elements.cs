/*
 * Checks whether an element value lies in the valid range, decides whether an effect element gains
 * an advantage, suffers a disadvantage or gets no bonus against a target element, and maps
 * elements to icon name strings. The bonus rules are a fixed nested switch in which fire, wind,
 * earth and water form a cycle, and light and darkness each hold an advantage over the other. Each
 * lookup returns a fixed fallback for any unlisted input and does not throw.
 */
#define UNITY_ENGINE

namespace Rs2
{
    // @EnumType.cs_BEGIN

  /// <summary>
  /// ElementType 열거형
  /// 사용 : ElementType.Value value
  /// </summary>
  public static class Elements
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool isValid(ElementType value)
    {
        // Accepts values from neutral up to, but not including, none, so the result depends on
        // where ElementType declares those two members.
        if (value < ElementType.neutral || ElementType.none <= value)
        {
            return false;
        }

        return true;
    }



    /// <summary>
    /// 유리불리
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static ElementBonus checkElementalBonus(ElementType effect, ElementType castee)
    {
      // The outer switch picks the effect element and the inner switch picks the castee; any pair
      // that matches no case, such as a neutral effect or a neutral castee, breaks out to the
      // final none.
      switch (effect)
      {
        // Each of the four basic elements beats one and loses to one: fire beats wind, wind beats
        // earth, earth beats water and water beats fire, and the reversed pair gives disadvantage.
        // For example, water against fire returns advantage, and fire against water returns
        // disadvantage.
        case ElementType.fire:
          switch (castee)
          {
            case ElementType.fire:
              return ElementBonus.none;
            case ElementType.wind:
              return ElementBonus.advantage;
            case ElementType.water:
              return ElementBonus.disadvantage;
            case ElementType.earth:
              return ElementBonus.none;
            case ElementType.light:
              return ElementBonus.none;
            case ElementType.darkness:
              return ElementBonus.none;
          }
          break;
        case ElementType.wind:
          switch (castee)
          {
            case ElementType.fire:
              return ElementBonus.disadvantage;
            case ElementType.wind:
              return ElementBonus.none;
            case ElementType.water:
              return ElementBonus.none;
            case ElementType.earth:
              return ElementBonus.advantage;
            case ElementType.light:
              return ElementBonus.none;
            case ElementType.darkness:
              return ElementBonus.none;
          }
          break;
        case ElementType.water:
          switch (castee)
          {
            case ElementType.fire:
              return ElementBonus.advantage;
            case ElementType.wind:
              return ElementBonus.none;
            case ElementType.water:
              return ElementBonus.none;
            case ElementType.earth:
              return ElementBonus.disadvantage;
            case ElementType.light:
              return ElementBonus.none;
            case ElementType.darkness:
              return ElementBonus.none;
          }
          break;
        case ElementType.earth:
          switch (castee)
          {
            case ElementType.fire:
              return ElementBonus.none;
            case ElementType.wind:
              return ElementBonus.disadvantage;
            case ElementType.water:
              return ElementBonus.advantage;
            case ElementType.earth:
              return ElementBonus.none;
            case ElementType.light:
              return ElementBonus.none;
            case ElementType.darkness:
              return ElementBonus.none;
          }
          break;
        case ElementType.light:
          switch (castee)
          {
            case ElementType.fire:
              return ElementBonus.none;
            case ElementType.wind:
              return ElementBonus.none;
            case ElementType.water:
              return ElementBonus.none;
            case ElementType.earth:
              return ElementBonus.none;
            case ElementType.light:
              return ElementBonus.none;
            case ElementType.darkness:
              // Light against darkness and darkness against light both return advantage, and
              // neither has a disadvantage entry.
              return ElementBonus.advantage;
          }
          break;
        case ElementType.darkness:
          switch (castee)
          {
            case ElementType.fire:
              return ElementBonus.none;
            case ElementType.wind:
              return ElementBonus.none;
            case ElementType.water:
              return ElementBonus.none;
            case ElementType.earth:
              return ElementBonus.none;
            case ElementType.light:
              return ElementBonus.advantage;
            case ElementType.darkness:
              return ElementBonus.none;
          }
          break;
      }

      return ElementBonus.none;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string getIconName(ElementType type)
    {
      switch (type)
      {
        case ElementType.neutral:
          return "A_Physics";
        case ElementType.fire:
          return "A_Fire";
        case ElementType.water:
          return "A_Water";
        case ElementType.wind:
          return "A_Wind";
        case ElementType.earth:
          return "A_Earth";
        case ElementType.light:
          return "A_Light";
        case ElementType.darkness:
          return "A_Dark";
        // none maps to an empty string, while an unlisted value falls through to null, so callers
        // can tell the two apart.
        case ElementType.none:
          return string.Empty;
      }

      return null;
    }
    /// <summary>
    /// Returns the same names as getIconName for every listed case, including an empty string for
    /// none and null for anything else.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string getIconNameAvatarCard(ElementType type)
    {
      switch (type)
      {
        case ElementType.neutral:
          return "A_Physics";
        case ElementType.fire:
          return "A_Fire";
        case ElementType.water:
          return "A_Water";
        case ElementType.wind:
          return "A_Wind";
        case ElementType.earth:
          return "A_Earth";
        case ElementType.light:
          return "A_Light";
        case ElementType.darkness:
          return "A_Dark";
        case ElementType.none:
          return string.Empty;
      }

      return null;
    }

  }
    // @EnumType.cs_END

}
