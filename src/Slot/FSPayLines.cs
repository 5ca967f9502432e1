/*
 * Shows one pay line by index, first hiding it when hide is set, colouring it red when mul is
 * above zero and white otherwise, then activating it.
 */
using UnityEngine;

namespace SytaTo.Slot {
    public class FSPayLines : CPayLines {
        public void ShowLine2(int index, bool hide, int mul) {

            if (hide) {
                hideLine(index);
            }

            if(mul > 0)
            {
                lineRenderers[index].GetComponent<LineRenderer>().startColor = Color.red;
                lineRenderers[index].GetComponent<LineRenderer>().endColor = Color.red;
            }
            else
            {
                lineRenderers[index].GetComponent<LineRenderer>().startColor = Color.white;
                lineRenderers[index].GetComponent<LineRenderer>().endColor = Color.white;
            }


            lineRenderers[index].SetActive(true);
        }
    }
}
