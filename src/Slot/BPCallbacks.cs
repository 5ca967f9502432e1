/*
 * Callback class for this slot game that adds nothing to CSlotCallbacks and only calls the base
 * constructor.
 */
using DG.Tweening;
using Facebook.Unity;
using OBTARO.Utils;
using LitJson;
using SytaTo;
using SytaTo.Slot;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace SytaTo.Slot {
  public class BPCallbacks : CSlotCallbacks {
    public BPCallbacks()
      : base() {

    }
  }
}
