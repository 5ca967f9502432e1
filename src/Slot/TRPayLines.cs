/*
 * Shows a single pay line, tinting it red when the win has a multiplier and white otherwise.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class TRPayLines : CPayLines
    {
        public void ShowLine2(int index, bool hide, int mul)
        {
            // When hide is true the line is hidden first. A mul above zero colors both ends red,
            // zero or less colors them white, and the line is then activated.
            if (hide)
            {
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
