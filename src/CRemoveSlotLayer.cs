/*
 * Popup asking whether to remove a slot's downloaded asset bundle, titled with the slot name. Init
 * wires the remove button to delete the bundle through AssetBundleManager and report the outcome
 * through the stored callback. The cancel button closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using AssetBundles;

namespace SytaTo
{
    public class CRemoveSlotLayer : CPopupLayer
    {
        private System.Action<bool, SlotData> _callback = null;

        public void Init(SlotData slot, System.Action<bool, SlotData> callback)
        {
            _callback = callback;

            GameObject frame = ObjectUtil.Find(this.gameObject, "Frame", true);

            GameObject text = ObjectUtil.Find(frame, "Text", true);
            Text title = ObjectUtil.Find(text, "01", true).GetComponent<Text>();
            title.text = string.Format("REMOVE '{0}'", slot.name);

            Button btnRemove = ObjectUtil.Find(this.gameObject, "BT_Remove", true).GetComponent<Button>();
            // The lambda captures slot, so each click passes the slot given to Init.
            btnRemove.onClick.AddListener(() => { OnButtonRemove(slot); });

            Button btnCancle = ObjectUtil.Find(this.gameObject, "BT_Cancle", true).GetComponent<Button>();
            btnCancle.onClick.AddListener(OnButtonClose);
        }

        private void OnButtonRemove(SlotData slot)
        {

            // Success is reported only when Delete returns a meta in the INIT state (Delete sets it); a null meta
            // or any other state reports false.
            AssetBundleMeta meta = AssetBundleManager.Delete(slot.assetBundle);
            if (meta != null && meta.GetState() == DownloadState.INIT)
            {
                if (_callback != null)
                    _callback(true, slot);
            }
            else
            {
                if (_callback != null)
                    _callback(false, slot);
            }
            // Hides in both outcomes, after the callback has run.
            Hide(false);
        }
    }
}
