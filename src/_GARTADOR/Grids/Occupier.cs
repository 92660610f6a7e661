/*
 * Declares an empty component type in the grid namespace, with no members.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using _GARTADOR.Players;

namespace _GARTADOR.Grids
{
    public class Occupier : MonoBehaviour {
    }
}
