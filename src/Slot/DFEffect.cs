/*
 * Declares DFEffect, a subclass of CEffect with no members of its own.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Purchasing;

namespace SytaTo.Slot
{
    public class DFEffect : CEffect
    {

    }
}
