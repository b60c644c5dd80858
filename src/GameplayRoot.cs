/*
 * A component holding one private flag and no methods.
 */
using UnityEngine;

namespace SydaTia.Game
{
    public class GameplayRoot : MonoBehaviour
    {
        private bool m_IsGame = false;
    }
}
