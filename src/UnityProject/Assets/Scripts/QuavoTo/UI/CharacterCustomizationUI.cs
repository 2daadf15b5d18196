/*
 * Modal window holding serialized references to a scroll view, a base button and a character
 * container; it declares no methods.
 */
using UnityEngine;
using UnityEngine.UI;

using QuavoTo;

namespace QuavoTo
{
    public class CharacterCustomizationUI : GNUIModal
    {
        [SerializeField] private ScrollRect scroll;
        [SerializeField] private Button BaseButton;
        [SerializeField] private Transform CharacterContainer;
    }
}
