/*
 * A virtual on-screen stick built on a UI Button. Pointer events record which touch or mouse (id
 * -1) owns the stick and set m_bDown. Each Update then follows that pointer, moves the m_stick
 * knob and computes Value: a direction in x and y, with z as a 0/1 press flag. Every Update also
 * writes Value into the static s_Values table under m_name, where other code reads it by name.
 * With m_bReturn the knob springs back and gives proportional output; otherwise it stays on the
 * rim and gives a unit direction.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;


namespace Utils.Joystick
{
    public class Joystick : Button
    {
        /// <summary>
        /// Shared by all instances and keyed by name. Start adds an entry, Update overwrites it
        /// each frame, and SetValue can replace it.
        /// </summary>
        private static Dictionary<string, Vector4> s_Values = new Dictionary<string, Vector4>();
        public Image m_stick;
        public string m_name;
        public bool m_bReturn;
        public float m_ZThreshold;
        public bool m_bZBorder;

        private int m_iPointerId;
        private bool m_bDown = false;
        public bool IsUsing { get { return m_bDown; } }
        private float m_fSize;
        private bool m_bLookUpPointer = false;

        /// <summary>
        /// Returns zero for an unknown name, because Vector2.zero converts to a zero Vector4.
        /// </summary>
        public static Vector4 GetValue(string name)
        {
            Vector4 val;

            if (s_Values.TryGetValue(name, out val))
            {
                return val;
            }
            return Vector2.zero;
        }

        public static void SetValue(string name, Vector4 val)
        {
            if (s_Values.ContainsKey(name))
            {
                s_Values[name] = val;
            }
            else
            {
                s_Values.Add(name, val);
            }
        }

        public Vector3 Value { get; private set; }
        
        /// <summary>
        /// With the Z border off, a press within m_ZThreshold of the center (as a fraction of
        /// m_fSize) counts as a center tap and leaves the knob where it is.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            bool bTakeZ = false;
            if (!m_bZBorder)
            {
                if ((transform.position - (Vector3)eventData.position).magnitude / m_fSize < m_ZThreshold)
                {
                    bTakeZ = true;
                }
            }
            m_bDown = true;
            if (!bTakeZ)
            {
                if (!m_bReturn)
                {
                    m_stick.transform.position = eventData.position;
                }
                else
                {
                    m_stick.transform.position = eventData.position;
                    // In return mode a press snaps the knob to the rim along the touch direction.
                    // Update then clamps it inside the rim instead.
                    m_stick.transform.localPosition = m_stick.transform.localPosition.normalized * m_fSize;
                }
            }
            m_iPointerId = eventData.pointerId;
            
            // A real press clears this flag, so leaving the area does not end it. Only presses
            // started by OnPointerEnter end on exit.
            m_bLookUpPointer = false;
        }
        

        /// <summary>
        /// Without return mode, a finger sliding onto the stick starts control as if pressed, and
        /// that drag-in control ends when the finger leaves.
        /// </summary>
        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (m_bReturn)
                return;
            OnPointerDown(eventData);
            m_bLookUpPointer = true;
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            if (m_bLookUpPointer && m_iPointerId == eventData.pointerId)
                OnEndInteract();
        }

		public override void OnPointerUp(PointerEventData eventData)
        {
            if (m_iPointerId == eventData.pointerId)
            {
                OnEndInteract();
            }
        }

        protected override void Start()
        {
            base.Start();
            RectTransform trans = transform as RectTransform;

            RectTransform stickTrans = m_stick.transform as RectTransform; 
                
            // Usable radius is half the stick area's diagonal minus a quarter of the knob's
            // diagonal. Example: a 200x200 area and an 80x80 knob give 141.4 - 28.3 = 113.1.
            m_fSize = trans.sizeDelta.magnitude * 0.5f - stickTrans.sizeDelta.magnitude * 0.25f;

            if (!s_Values.ContainsKey(m_name))
            {
                s_Values.Add(m_name, Value);
            }
        }

        private void OnEndInteract()
        {
            m_bDown = false;
            if (m_bReturn)
            {
				m_stick.transform.localPosition = new Vector3(0,0,0);
            }
            m_bLookUpPointer = false;
        }
        
        public void Update()
        {
            if (m_bDown)
            {
                Vector3 point = m_stick.transform.position;
                // Pointer id -1 means the mouse. For touches, the matching finger is searched. If
                // it is not found, the knob's current position is used, so the stick stays where
                // it is.
                if (m_iPointerId == -1)
                {
                    point = Input.mousePosition;
                }
                else
                {
                    foreach (var pointer in Input.touches)
                    {
                        if (pointer.fingerId == m_iPointerId)
                        {
                            point = pointer.position;
                        }
                    }
                }

                bool bTakeZ = false;
                if (!m_bZBorder)
                {
                    if ((transform.position - point).magnitude / m_fSize < m_ZThreshold)
                    {
                        bTakeZ = true;
                    }
                }
                
                if (!bTakeZ)
                {
                    m_stick.transform.position = point;
                    if (m_bReturn)
                    {
                        if (m_stick.transform.localPosition.magnitude > m_fSize)
                        {
                            m_stick.transform.localPosition = m_stick.transform.localPosition.normalized * m_fSize;
                        }
                        // Proportional output is the direction times distance over radius. A knob
                        // halfway out gives magnitude 0.5, and at the rim it gives 1.
                        Value = m_stick.transform.localPosition.normalized * (m_stick.transform.localPosition.magnitude / m_fSize);

                    }
                    else
                    {
                        // Without return mode the knob is pushed to the rim and Value is just the
                        // unit direction.
                        m_stick.transform.localPosition = m_stick.transform.localPosition.normalized * m_fSize;
                        Value = m_stick.transform.localPosition.normalized;
                    }
                  
                }

                // z is the press flag. With the Z border on, it is 1 when the stick is pushed past
                // m_ZThreshold; with threshold 0.8, a push of magnitude 0.9 sets 1 and 0.5 sets 0.
                // With the border off, only a center tap sets it.
                if (m_bZBorder)
                {
                    if (Value.magnitude > m_ZThreshold)
                    {
                        Value = new Vector3(Value.x, Value.y, 1);
                    }
                    else
                    {
                        Value = new Vector3(Value.x, Value.y, 0);
                    }
                }
                else if (!m_bZBorder && bTakeZ)
                    Value = new Vector3(Value.x, Value.y, 1);
                else
                {
                    Value = new Vector3(Value.x, Value.y, 0);
                }
            }
            else
            {
                // On release a return stick outputs zero. A rim stick keeps its last direction
                // with z cleared.
                if (m_bReturn)
                {
                    Value = new Vector3(0, 0, 0);
                }
                else
                {
					Value = new Vector3(Value.x, Value.y, 0);
                }
            }


            // The indexer adds or replaces the entry, so this works even if Start has not added
            // one.
            s_Values[m_name] = Value;
        }
        
    }

}
