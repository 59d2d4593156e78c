using UnityEngine;

namespace UI
{
	public class SelectCharacterScreen : MonoBehaviour
	{
		public TankRoleParamsView m_roleParams;

		private StaticData.vehicle m_shown;

		//stats of the selected tank against the one shown before
		public void ShowVehicle(StaticData.vehicle record)
		{
			m_roleParams.CurrVehicle = record;
			m_roleParams.DiffVehicle = m_shown != null ? m_shown : record;
			m_roleParams.UpdateView();
			m_shown = record;
		}
	}
}
