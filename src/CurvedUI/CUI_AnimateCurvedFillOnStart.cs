/*
 * Each frame drives a CurvedUISettings ring fill and a child Text from game time. Before 1.5 s the
 * fill flickers with scaled Perlin noise; until 2.5 s it grows by three per second, clamped to 1;
 * after that nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CurvedUI
{
    public class CUI_AnimateCurvedFillOnStart : MonoBehaviour
    {
        void Update()
        {
            CurvedUISettings r = GetComponent<CurvedUISettings>();
            Text lbl = GetComponentInChildren<Text>();

            if (Time.time < 1.5f)
            {
                r.RingFill = Mathf.PerlinNoise(Time.time * 30.23234f, Time.time * 30.2313f) * 0.15f;
                lbl.text = "Accesing Mainframe...";
            }

            else if (Time.time < 2.5f)
            {
                r.RingFill = Mathf.Clamp(r.RingFill + Time.deltaTime * 3f, 0, 1);
                lbl.text = "Mainframe Active";
            }
        }
    }
}
