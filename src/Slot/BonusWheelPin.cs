/*
 * Tilts pin to -20 degrees while a 2D collider tagged DFWheelDia is inside this object's trigger,
 * and sets it back to 0 when that collider leaves.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class BonusWheelPin : MonoBehaviour {

        public GameObject pin;
        void OnTriggerEnter2D(Collider2D col)
        {
            if (col.tag == "DFWheelDia")
            {
                pin.transform.eulerAngles = new Vector3(0, 0, -20f);
            }
        }

        void OnTriggerExit2D(Collider2D col)
        {
            if (col.tag == "DFWheelDia")
            {
                pin.transform.eulerAngles = new Vector3(0, 0, 0f);
            }
        }
    }
}
