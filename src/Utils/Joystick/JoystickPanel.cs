/*
 * A touch area that owns a Joystick and works in two modes. In edit mode, toggled by
 * SwitchEditMode, a press moves the joystick to the touch point and saves its local position to
 * PlayerPrefs; Start restores that position. With m_bTapControll set, a press records the pointer
 * instead. Update then writes that pointer's screen position into the shared joystick table under
 * m_strName, with z as a press flag and w set to -1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Utils.Joystick
{
    public class JoystickPanel : Button
    {
        public Joystick m_joystick;
        public string m_strName;


        public bool m_bTapControll;

        private bool m_bEdit;
        private Vector2 m_value;
        private int m_iPointerId;
        private bool m_bDown = false;

        public void SwitchEditMode()
        {
            m_bEdit = !m_bEdit;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!m_bEdit)
            {
                if (m_bTapControll)
                {
                    m_value = eventData.position;
                    m_iPointerId = eventData.pointerId;
                    m_bDown = true;
                }
                return;
            }

            // Repositioning is skipped while the joystick itself is held, so dragging the stick
            // cannot move it.
            if (!m_joystick.IsUsing)
            {
                m_joystick.transform.position = eventData.position;
                PlayerPrefs.SetFloat("Joystick1." + m_strName + ".x", m_joystick.transform.localPosition.x);
                PlayerPrefs.SetFloat("Joystick1." + m_strName + ".y", m_joystick.transform.localPosition.y);
                PlayerPrefs.Save();
            }
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            if (m_iPointerId == eventData.pointerId)
                m_bDown = false;
        }


        // Use this for initialization
        protected override void Start()
        {
            base.Start();
            Vector2 pos;
            pos = new Vector2();
            // The current position is the default, so with nothing saved the joystick stays where
            // the scene placed it.
            pos.x = PlayerPrefs.GetFloat("Joystick1." + m_strName + ".x", m_joystick.transform.localPosition.x);
            pos.y = PlayerPrefs.GetFloat("Joystick1." + m_strName + ".y", m_joystick.transform.localPosition.y);
            m_joystick.transform.localPosition = pos;
        }

        // Update is called once per frame
        public void Update()
        {
            // Without tap control the panel leaves the shared entry untouched.
            if (!m_bTapControll)
                return;

            Vector4 value = Joystick.GetValue(m_strName);
            if (m_bDown)
            {
                if (m_iPointerId == -1)
                {
                    // The raw screen position replaces x and y. The Vector3 conversion sets w to
                    // 0, and both are overwritten below.
                    value = Input.mousePosition;
                }
                else
                {
                    foreach (var touch in Input.touches)
                    {
                        if (touch.fingerId == m_iPointerId)
                            value = touch.position;
                    }
                }
                value.z = 1;
            }
            else
            {
                // When released, the last tapped x and y stay in the table and only z is cleared.
                value.z = 0;
            }

            // w = -1 sets these entries apart from Joystick.Update's, whose Vector3 value converts
            // to a Vector4 with w = 0.
            value.w = -1;



            Joystick.SetValue(m_strName, value);
        }
    }


}
