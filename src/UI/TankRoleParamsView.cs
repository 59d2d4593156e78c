/*
 * Draws a vehicle's four stats (hardness, damage, speed, attack speed) as fill bars with numbers.
 * Each stat is also compared against a second vehicle. UpdateView scales each current value by a
 * fixed maximum: 2000 for hardness, 200 for damage, 100 for speed and attack speed. It then passes
 * each difference and the compared vehicle's scaled value to UpdateDiff. UpdateDiff shows either a
 * gain overlay or a loss overlay with signed, coloured text. Both vehicle properties must be set
 * before UpdateView is called.
 */
using UnityEngine;
using UnityEngine.UI;
using StaticData;

namespace UI
{
	public class TankRoleParamsView : MonoBehaviour 
	{		
		public Image	            m_rpHpFill;
		public Image	            m_rpHpFillAdd;
		public Image	            m_rpHpFillSub;
		public Text		            m_rpHpValue;
		public Text		            m_rpHpValueAdd;
		
		public Image	            m_rpSpeedFill;
		public Image	            m_rpSpeedFillAdd;
		public Image	            m_rpSpeedFillSub;
		public Text		            m_rpSpeedValue;
		public Text		            m_rpSpeedValueAdd;
		
		public Image	            m_rpAttackSpeedFill;
		public Image	            m_rpAttackSpeedFillAdd;
		public Image	            m_rpAttackSpeedFillSub;
		public Text		            m_rpAttackSpeedValue;
		public Text		            m_rpAttackSpeedValueAdd;

		public Image	            m_rpDamageFill;
		public Image	            m_rpDamageFillAdd;
		public Image	            m_rpDamageFillSub;
		public Text		            m_rpDamageValue;
		public Text		            m_rpDamageValueAdd;

		public StaticData.vehicle   CurrVehicle { get; set; }
		public StaticData.vehicle	DiffVehicle { get; set; }

		public Text					m_bonusX;
		public Transform			m_bonusView;

		void Start () 
		{
		}

		/// <summary>
		/// A positive difference means the current vehicle is higher. The 'sub' image shows with
		/// fill 1 minus the compared value, plus green '+' text. A negative difference shows the
		/// 'add' image with fill equal to the compared value and red '-' text. Zero hides all
		/// three. Example: current hardness 1200, compared 1000 gives a difference of 200, fNormVal
		/// 0.5, sub fill 0.5 and '+200'.
		/// </summary>
		void UpdateDiff(Image fillAdd, Image fillSub, Text addText, float fNormVal, int iVal)
		{
			if(iVal > 0)
			{
				fillAdd.gameObject.SetActive(false);
				fillSub.gameObject.SetActive(true);
				addText.gameObject.SetActive(true);
				fillSub.fillAmount = 1f-fNormVal;
				addText.text = "+" + iVal.ToString();
				addText.color = Color.green;
			}
			else
			if(iVal < 0)
			{
				fillAdd.gameObject.SetActive(true);
				fillSub.gameObject.SetActive(false);
				addText.gameObject.SetActive(true);
				fillAdd.fillAmount = fNormVal;
				// The magnitude is negated so the text reads '-200' rather than '--200'.
				addText.text = "-" + (-iVal).ToString();
				addText.color = Color.red;				
			}
			else
			{
				fillAdd.gameObject.SetActive(false);
				fillSub.gameObject.SetActive(false);
				addText.gameObject.SetActive(false);				
			}

		}

		public void UpdateView()
		{
            {
                // Example: hardness 1000 gives a fill of 1000 / 2000 = 0.5.
                m_rpHpFill.fillAmount = CurrVehicle.hardness.Value / 2000.0f;
			    m_rpHpValue.text = CurrVehicle.hardness.Value.ToString();
            }
            {
                m_rpDamageFill.fillAmount = CurrVehicle.damage.Value / 200.0f;
			    m_rpDamageValue.text = CurrVehicle.damage.Value.ToString();
            }
            {
                m_rpSpeedFill.fillAmount = CurrVehicle.speed.Value / 100.0f;
			    m_rpSpeedValue.text = CurrVehicle.speed.Value.ToString();
            }
            {
                m_rpAttackSpeedFill.fillAmount = CurrVehicle.attackspeed.Value / 100.0f;
			    m_rpAttackSpeedValue.text = CurrVehicle.attackspeed.Value.ToString();
            }

			// Each difference is current minus compared, so its sign picks the branch in
			// UpdateDiff.
			int iHDiff = CurrVehicle.hardness.Value - DiffVehicle.hardness.Value;
			int iSpeedDiff = CurrVehicle.speed.Value - DiffVehicle.speed.Value;
			int iAttSpeedDiff = CurrVehicle.attackspeed.Value - DiffVehicle.attackspeed.Value;
			int iDamageDiff = CurrVehicle.damage.Value - DiffVehicle.damage.Value;

			UpdateDiff(m_rpHpFillAdd, m_rpHpFillSub, m_rpHpValueAdd, 			 DiffVehicle.hardness.Value / 2000.0f, iHDiff);
			UpdateDiff(m_rpSpeedFillAdd, m_rpSpeedFillSub, m_rpSpeedValueAdd, 	 DiffVehicle.speed.Value / 100.0f, iSpeedDiff);
			UpdateDiff(m_rpAttackSpeedFillAdd, m_rpAttackSpeedFillSub, m_rpAttackSpeedValueAdd, DiffVehicle.attackspeed.Value / 100.0f, iAttSpeedDiff);
			UpdateDiff(m_rpDamageFillAdd, m_rpDamageFillSub, m_rpDamageValueAdd, DiffVehicle.damage.Value / 200.0f, iDamageDiff);

			// The gold multiplier is optional; without it the bonus badge is hidden.
			if(CurrVehicle.gold_mult != null)
			{
				m_bonusX.text = "x" + CurrVehicle.gold_mult.Value;
				m_bonusView.gameObject.SetActive(true);
			}
			else
			{
				m_bonusView.gameObject.SetActive(false);
			}
		}
	}
}
