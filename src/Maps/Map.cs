/*
 * Declares Map as an empty MonoBehaviour with no fields or behaviour of its own.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;

namespace Maps
{
    using Entities;
    using UnityEngine;

    public class Map : MonoBehaviour
    {
    }
}
