/*
 * Acts as the base component for a scene's rules. On Awake it registers itself as the game's
 * current rules. It calls the subclass's Init on Start and OnUpdate every frame after advancing
 * the shared update queue. On destroy it clears the registration only if it is still the
 * registered instance.
 */
using UnityEngine;
using LevelObjects;

namespace Rules
{
	public abstract class GameRules : MonoBehaviour
	{
		public Canvas m_canvas;
		public UI.TeamListDlg m_teamList;

		public System.Action onChangeLocalPlayerTeam;

		public Player LocalPlayer { get; private set; }

		protected abstract void Init();
		protected abstract void OnUpdate();

		void Awake()
		{
			Core.Game.Instance.Rules = this;
		}

		void Start()
		{
			Init();
		}

		void Update()
		{
			Utils.UpdateQueue.Update();
			OnUpdate();
		}

		void OnDestroy()
		{
			if(Core.Game.Instance.Rules == this)
			{
				Core.Game.Instance.Rules = null;
			}
		}

		public void OnCreatePlayer(Player player)
		{
			LocalPlayer = player;
		}

		public void OnCangePlayerTeam(Player player, int iTeam)
		{
			if(onChangeLocalPlayerTeam != null)
			{
				onChangeLocalPlayerTeam();
			}
		}
	}
}
