/*
 * Declares an empty MonoBehaviour in the slot namespace with no behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
namespace SytaTo.Slot
{
    public class LFAnimationCallbacks : MonoBehaviour
    {

    }
}
