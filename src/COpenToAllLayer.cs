/*
 * Announcement popup that plays its sound on show. Its Go button either just closes the popup or
 * scrolls a stage PageView to a slot's page and then hides.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SytaTo
{
    public class COpenToAllLayer : CPopupLayer
    {
        protected override void OnShow()
        {
            SoundPlayer.Instance.SoundPlayByName("OpenToAll");
        }

        public void Init()
        {
            Button btngo = ObjectUtil.Find(gameObject, "BT_Go").GetComponent<Button>();
            btngo.onClick.AddListener(OnButtonClose);
        }

        public void Init(SlotData slot, PageView stage)
        {
            Button btngo = ObjectUtil.Find(gameObject, "BT_Go").GetComponent<Button>();
            btngo.onClick.AddListener(() =>
            {
                OnButtonGoSlot(slot, stage);
            });
        }

        private void OnButtonGoSlot(SlotData slot, PageView stage)
        {
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
            // stagePosition counts from 1: position 3 opens page 2, and 0 or less falls back to
            // page 0.
            int pageidx = slot.stagePosition - 1;
            if (pageidx < 0)
            {
                pageidx = 0;
            }
            stage.ScrollToPage(pageidx, false);
            Hide(true);
        }
    }
}
