/*
 * Drives a debug panel whose toggles pick one forced result mode and store it as a string in
 * CGameManager.SlotDebugStr. The modes are "bigwin", "freespin", "jackpot", "specialN" for a
 * numbered toggle, or empty for normal. The toggles act as one exclusive group: turning one on
 * switches the others off in code. A close button shows or hides the Buttons container.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    public class SlotDebug : MonoBehaviour
    {
        private GameObject _buttons;
        private Toggle _normal;
        private Toggle _bigwin;
        private Toggle _freespin;
        private Toggle _jackpot;
        private List<Toggle> _numbers = new List<Toggle>();

        /// <summary>
        /// Starts false, so the first click of the close button sets it true and activates Buttons;
        /// each later click flips it.
        /// </summary>
        private bool _visible;

        // Use this for initialization
        void Start()
        {
            Button close = ObjectUtil.Find(this.gameObject, "Click_BT").GetComponent<Button>();
            close.onClick.AddListener(OnButtonClose);

            _buttons = ObjectUtil.Find(this.gameObject, "Buttons");
            Vector3 hidePos = _buttons.transform.localPosition;
            // Lowers the Buttons container by 40 local units from where it was placed.
            _buttons.transform.localPosition = new Vector3(hidePos.x, hidePos.y - 40, hidePos.z);

            _normal = ObjectUtil.Find(_buttons, "Normal").GetComponent<Toggle>();
            _normal.onValueChanged.AddListener(OnToggleNormal);
            _bigwin = ObjectUtil.Find(_buttons, "Bigwin").GetComponent<Toggle>();
            _bigwin.onValueChanged.AddListener(OnToggleBigwin);
            _freespin = ObjectUtil.Find(_buttons, "FreeSpin").GetComponent<Toggle>();
            _freespin.onValueChanged.AddListener(OnToggleFreespin);
            _jackpot = ObjectUtil.Find(_buttons, "Jackpot").GetComponent<Toggle>();
            _jackpot.onValueChanged.AddListener(OnToggleJackpot);



            // Numbered toggles are looked up by the names 01 to 09. A missing name is skipped, so
            // _numbers holds only the toggles that are present.
            for (int i = 1; i <= 9; i++)
            {
                string name = string.Format("0{0}", i);
                GameObject toggleObj = ObjectUtil.Find(_buttons, name);
                if (toggleObj == null)
                    continue;
                Toggle toggleCom = toggleObj.GetComponent<Toggle>();
                // toggleCom is declared inside the loop, so each lambda captures its own toggle
                // and passes that toggle's name.
                toggleCom.onValueChanged.AddListener((isOn) => { OnToggleNumber(isOn, toggleCom.name); });
                _numbers.Add(toggleCom);


            }

        }

        private void OnButtonClose()
        {
            if (_visible)
                _visible = false;
            else
                _visible = true;
            _buttons.SetActive(_visible);
        }

        private void OnToggleNormal(bool isOn)
        {
            CGameManager.Instance.SlotDebugStr = string.Empty;

            // The string is cleared before the others are switched off. Any of them that was on
            // fires its own handler with false, which also clears it, so the result stays empty.
            if (isOn)
            {
                _bigwin.isOn = false;
                _freespin.isOn = false;
                _jackpot.isOn = false;
                for (int i = 0; i < _numbers.Count; i++)
                {
                    _numbers[i].isOn = false;
                }

            }
        }

        private void OnToggleBigwin(bool isOn)
        {
            if (isOn)
            {
                _normal.isOn = false;
                _freespin.isOn = false;
                _jackpot.isOn = false;
                for (int i = 0; i < _numbers.Count; i++)
                {
                    _numbers[i].isOn = false;
                }
                // This is assigned only after the other toggles are off. Each toggle switched off
                // runs its handler with false and clears SlotDebugStr, so a value set earlier
                // would be wiped.
                CGameManager.Instance.SlotDebugStr = "bigwin";
            }
            else
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
        }

        private void OnToggleFreespin(bool isOn)
        {
            if (isOn)
            {
                _normal.isOn = false;
                _bigwin.isOn = false;
                _jackpot.isOn = false;
                for (int i = 0; i < _numbers.Count; i++)
                {
                    _numbers[i].isOn = false;
                }
                CGameManager.Instance.SlotDebugStr = "freespin";
            }
            else
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
        }

        private void OnToggleJackpot(bool isOn)
        {
            if (isOn)
            {
                _normal.isOn = false;
                _bigwin.isOn = false;
                _freespin.isOn = false;

                for (int i = 0; i < _numbers.Count; i++)
                {
                    _numbers[i].isOn = false;
                }
                CGameManager.Instance.SlotDebugStr = "jackpot";
            }
            else
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
        }

        private void OnToggleNumber(bool isOn, string toggle)
        {


            if (isOn)
            {
                _normal.isOn = false;
                _bigwin.isOn = false;
                _freespin.isOn = false;
                _jackpot.isOn = false;
                for (int i = 0; i < _numbers.Count; i++)
                {
                    // Skips the toggle that fired, so it stays on while the rest are switched off.
                    if (_numbers[i].name != toggle)
                    {
                        _numbers[i].isOn = false;
                    }
                }


                int i_toggle = 0;
                // The name is parsed as a number: toggle 03 gives 3, and so special3. If parsing
                // fails, SlotDebugStr is not set here.
                if (int.TryParse(toggle, out i_toggle))
                {
                    string special_str = string.Format("special{0}", i_toggle);
                    CGameManager.Instance.SlotDebugStr = special_str;
                }

            }
            else
            {
                // Turning a toggle off clears the mode. This also happens when another toggle's
                // handler switches this one off; that handler then sets its own string afterwards.
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }



        }


    }
}
