/*
 * Fills a level info popup with current XP against the next level's total, one more XP figure and
 * the next level reward, all with thousands separators. SetLevel finds the three Text fields again
 * on every call and resets them to zero before writing the values.
 */
namespace SytaTo
{
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;
    using DG.Tweening.Plugins.Options;
    using UnityEngine.SceneManagement;

    public class CLevelLayer : CPopupLayer
    {
        private Text xp;
        private Text nextXp;
        private Text nextReward;

        public CLevelLayer() :
            base()
        {
        }

        private void SetUIComonent()
        {
            GameObject meXP = ObjectUtil.Find(this.gameObject, "XP", true);
            xp = ObjectUtil.Find(meXP, "Value", true).GetComponent<Text>();

            GameObject meNext = ObjectUtil.Find(this.gameObject, "NextXP", true);
            nextXp = ObjectUtil.Find(meNext, "Value", true).GetComponent<Text>();

            GameObject meNextReward = ObjectUtil.Find(this.gameObject, "NextLevelReward", true);
            nextReward = ObjectUtil.Find(meNextReward, "Value", true).GetComponent<Text>();

            xp.text = "0 / 0";
            nextXp.text = "0";
            nextReward.text = "0";
        }

        public void SetLevel(ulong meXp, ulong meXpTotal, ulong nextXpTotal, long reward, uint maxbet)
        {
            SetUIComonent();

            // Zero XP prints a literal 0 on the left, e.g. "0 / 1,500". A ulong cannot be
            // negative, so only zero reaches this branch.
            if (meXp <= 0)
            {
                xp.text = string.Format("0 / {0:##,##0}", nextXpTotal);
            }
            else
                xp.text = string.Format("{0:##,##0} / {1:##,##0}", meXp, nextXpTotal);

            if (nextXpTotal <= 0)
                nextXp.text = "0";
            else
                nextXp.text = string.Format("{0:##,##0}", meXpTotal);

            // Non-positive rewards show 0; for example, 25000 shows as 25,000.
            if (reward <= 0)
                nextReward.text = "0";
            else
                nextReward.text = string.Format("{0:##,##0}", reward);
        }
    }
}
