/*
 * Empty ScriptableObject type, created as an asset through the GameRuntimeConfig entry in Unity's
 * Create menu.
 */
using UnityEngine;

namespace Bramevan.Mono
{
    [CreateAssetMenu(fileName= "Assets/GameRuntimeConfig", menuName = "GameRuntimeConfig", order = 0)]
    public class GameRuntimeConfig : ScriptableObject
    {

    }
}
