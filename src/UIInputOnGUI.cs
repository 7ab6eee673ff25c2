/*
 * Empty MonoBehaviour whose only effect is to require a UIInput on its GameObject.
 */
using UnityEngine;

/// <summary>
/// Adding this component in the editor also adds a missing UIInput automatically.
/// </summary>
[RequireComponent(typeof(UIInput))]
public class UIInputOnGUI : MonoBehaviour
{
}
