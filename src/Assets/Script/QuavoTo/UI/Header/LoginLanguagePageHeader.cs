/*
 * Declares a GNUIHeader subclass that adds no members of its own.
 */
using UnityEngine;
using Facebook.Unity;
using UnityEngine.UI;

namespace QuavoTo
{
    public class LoginLanguagePageHeader : GNUIHeader
    {
    }
}
