/*
 * Holds the state for one game session and builds the stage that plays it. StartGame takes the
 * team from the start data and makes the first role the leader. It then tears down any previous
 * stage and its role models, resets currency, experience and distance, and creates a stage
 * component chosen by start type. Role data and models are built before the stage's GameStart
 * runs, so the stage can read RoleDataMap and the leader setup. Map block clicks arrive through a
 * GameManager event and are passed to the current stage; the class also provides camera shake and
 * floating damage numbers.
 */
using System.Collections.Generic;
using UnityEngine;
using SyreVik.Framework;
using Role;
using Game.Character;

namespace GameStage
{
	public class GameStageManager : GameFramework
	{
		public const float BossTime = 20.0f;
		public const int TeamRolesMax = 4;

		private static GameStageManager _instance = null;
		/// <summary>
		/// Resolved through GameManager.GetFramework on first access and cached in _instance after
		/// that.
		/// </summary>
		public static GameStageManager Instance { 
			get {
				return _instance ?? (_instance = GameManager.GetFramework<GameStageManager>());
			}
		}

		public BaseGameStage GameStage;

		public GameStartData GameStartData;

		public Currency Currency = Currency.Zero;

		public int Distance = 0;
		public int Exp = 0;

		public bool IsGameStarted { get; set; }

		public List<RoleInfo> SelectRoleList = new List<RoleInfo>();
 
		public Dictionary<string, Game.Character.CharacterRoleData> RoleDataMap = new Dictionary<string, CharacterRoleData>();

		public Dictionary<string, GameObject> RoleMap = new Dictionary<string, GameObject>();

		/// <summary>
		/// Writing this field directly skips the data update event that the LeaderRoleInfo setter
		/// fires.
		/// </summary>
		public RoleInfo _leaderRoleInfo = null;

		public RoleInfo LeaderRoleInfo
		{
			get
			{
				return _leaderRoleInfo;
			}
			set
			{
				this._leaderRoleInfo = value;
				// Listeners get the manager as sender and the new info as payload; assigning the
				// same info again still fires the event.
				ObjectEventControl.Instance.FireDataUpdateEvent(this, this._leaderRoleInfo);
			}
		}

		public LeaderRoleControl LeaderRole { get {return Map.Instance.LeaderRole;} }
		/// <summary>
		/// Returns the first partner, or null when the current stage has none; GameStage must
		/// already exist.
		/// </summary>
		public PartnerRoleControl PartnerRole
		{
			get 
			{ 
				if (GameStage.PartnerRoles.Count > 0)
					return GameStage.PartnerRoles[0]; 
				else 
					return null;
			} 
		}
		/// <summary>
		/// inTeamOrder is 1-based: 1 returns PartnerRoles[0], and 3 with only two partners returns
		/// null.
		/// </summary>
		public PartnerRoleControl GetPartnerRoleControl(int inTeamOrder = 1)
		{
			if (GameStage.PartnerRoles.Count >= inTeamOrder)
				return GameStage.PartnerRoles[inTeamOrder - 1]; 
			return null;
		}
		public List<BaseRoleControl> PartyRoles { get { return GameStage.PartyRoles; } }

		/// <summary>
		/// Boss preparation blocks attacks first. Once the boss fight has started, attacks are
		/// allowed even if a tutorial flag is set. Otherwise either tutorial reach flag blocks
		/// them.
		/// </summary>
		public bool CanAttack()
		{
			if ( GameStage.IsBossPreparing )
				return false;
			
			if ( GameStage.IsBossFightStart == true )
			{
				return true;
			}
			
			if ( GameStage.IsTutorialBossReachPosition == true || GameStage.IsTutorialPlayerReachBoss == true)
			{
				return false;
			}
			
			return true;
		}

		void Awake()
		{
			// Registered here and removed in OnDestroy, so clicks stop reaching the manager once
			// it is destroyed.
			GameManager.Instance.RegisterEvent("EventMapBlockClicked", this, (GameManager.EventCallback)OnMapBlockClicked );
		}

		void OnDestroy()
		{
			GameManager.Instance.UnRegisterEvent("EventMapBlockClicked", this);
		}

		/// <summary>
		/// Needs at least one team role, because the first one becomes leader. The old stage is
		/// destroyed and role objects are reset before the new stage is created, so a restart never
		/// leaves two stages or old models behind.
		/// </summary>
		public void StartGame(GameStartData inData)
		{
			this.SelectRoleList = inData.TeamRoleInfos;
			this.LeaderRoleInfo = this.SelectRoleList[0];
			this.IsGameStarted = true;

			this.GameStartData = inData;


			Map.Instance.gameObject.SetActive(true);

			DestroyGameStage();

			ResetGameStage();

			CreateGameStage(this.GameStartData);

		}

		public void RestartGame(GameStartData inStartData)
		{
			StartGame(inStartData);
		}

		private void CreateGameStage(GameStartData inData)
		{
			// The stage object is parented to the manager, so DestroyGameStage removes it together
			// with everything under it.
			GameObject gameStageObj = new GameObject ("GameStage");
			gameStageObj.transform.SetParent (gameObject.transform, false);
			switch (inData.StartType)
			{
			case EGameStartType.Normal:
				GameStage = gameStageObj.AddComponent<NormalGameStage> ();
				break;
			case EGameStartType.PVP:
				GameStage = gameStageObj.AddComponent<PvpGameStage> ();
				break;
			case EGameStartType.Tutorial:
				GameStage = gameStageObj.AddComponent<TutorialGameStage> ();
				break;
			}
			

			GameStage.GameStartData = inData;

			//Set Map Action Call To Game Stage
			Map.Instance.OnMapEndNotify = GameStage.OnMapEndNotify;

			//Spawn Player Role
			SpawnPlayerRole();

			//set leader role and start
			GameStage.LeaderRole = this.LeaderRole;
			// GameStart runs after spawning so that stage start code finds RoleDataMap filled and
			// the leader's role data assigned.
			GameStage.GameStart();
		}

		/// <summary>
		/// Rebuilds RoleDataMap and RoleMap keyed by role Type, so two roles of the same Type leave
		/// only the later one in each map. Index 0 becomes the leader: its model is shown, drives
		/// the leader's bone animation and starts idling. Later roles stay hidden and are added to
		/// the leader's PartnerDatas, unless it already holds as many partner datas as partners and
		/// that count is not zero.
		/// </summary>
		private void SpawnPlayerRole()
		{
			this.RoleDataMap.Clear();
			this.RoleMap.Clear();

			for (int i = 0; i < this.SelectRoleList.Count; i++)
			{
				Role.RoleInfo roleInfo = this.SelectRoleList[i];

				// Built with the whole team list and stored before the model loads, so a role
				// whose prefab fails to load still counts in RoleDataMap.
				CharacterRoleData characterRoleData = new CharacterRoleData(roleInfo, this.SelectRoleList);
				this.RoleDataMap[roleInfo.Type] = characterRoleData;

				string rolePath = "Prefabs/Role/" + roleInfo.RoleTableData.Model;
				GameObject roleObj = Instantiate(Resources.Load(rolePath)) as GameObject;
				if (roleObj == null)
				{
					Debug.LogWarning("GameStageManager:Load Role Model [" + rolePath + "] failed.");
					continue;
				}

				// Every role model is placed under the leader's transform.
				roleObj.transform.SetParent(this.LeaderRole.transform, false);
				this.RoleMap[roleInfo.Type] = roleObj;
				roleObj.SetActive(false);

				if (i > 0)
				{
					if (this.LeaderRole.PartnerDatas.Count == this.LeaderRole.Partners.Count)
						if (this.LeaderRole.PartnerDatas.Count != 0)
							continue;
					this.LeaderRole.PartnerDatas.Add(characterRoleData);
				}
				else
				{
					Debug.Log("Spwan LeaderRole");
					this.LeaderRole.RoleData = characterRoleData;

					roleObj.SetActive(true);
					this.LeaderRole.RoleBoneAnimation = roleObj.GetComponent<SmoothMoves.BoneAnimation>();
					this.LeaderRole.Play("idle");
				}
			}
		}

		public void DestroyGameStage()
		{
			if (GameStage == null)
				return;
			
			Destroy (GameStage.gameObject);
			GameStage = null;
		}

		/// <summary>
		/// Role models are destroyed here because SpawnPlayerRole only clears the maps, which would
		/// drop the references and leave the objects in the scene.
		/// </summary>
		private void ResetGameStage()
		{
			this.Currency = Currency.Zero;
			this.Exp = 0;
			this.Distance = 0;

			foreach (GameObject part in RoleMap.Values)
			{
				Destroy (part);
			}

			RoleMap.Clear ();
			RoleDataMap.Clear ();
		}

		/// <summary>
		/// Ignores events whose payload is not a Block, and events that arrive while no stage
		/// exists.
		/// </summary>
		public void OnMapBlockClicked( object inObj )
		{
			Block block = inObj as Block;
			if ( GameStage != null && block != null )
			{
				GameStage.OnMapBlockClicked( block );
			}
		}

		public void ShakeCamera(Vector3 inScale, int inTime)
		{
			StartCoroutine(ProcessShakeCamera(inScale, inTime));
		}

		/// <summary>
		/// Each iteration moves the camera root by +inScale for one frame and by -inScale for the
		/// next, so inTime 3 gives six frames of shake. It always ends back at CameraRootPosition,
		/// and inTime 0 only resets the position.
		/// </summary>
		public System.Collections.IEnumerator ProcessShakeCamera(Vector3 inScale, int inTime)
		{
			for (int i = 0; i < inTime; i++)
			{
				Map.Instance.CameraRoot.transform.position = Map.Instance.CameraRootPosition + inScale;

				yield return new WaitForEndOfFrame();

				Map.Instance.CameraRoot.transform.position = Map.Instance.CameraRootPosition - inScale;

				yield return new WaitForEndOfFrame();
			}
			Map.Instance.CameraRoot.transform.position = Map.Instance.CameraRootPosition;
		}

		/// <summary>
		/// The prefab is placed under theNumberParent, its rotation is zeroed, and its world
		/// position is then set to the parent's.
		/// </summary>
		public TipNumberControl ShowTipNumber(int theDamage, Color theColor, Transform theNumberParent)
		{
			GameObject numberObj = Instantiate(Resources.Load("Prefabs/TipsNumber")) as GameObject;

			TipNumberControl numberControl = numberObj.GetComponent<TipNumberControl>();
			if (numberControl != null)
			{
				numberControl.Color = theColor;
				numberControl.Number = theDamage;
			}

			numberControl.transform.SetParent(theNumberParent, false);
			numberControl.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			numberControl.transform.eulerAngles = Vector3.zero;
			numberControl.transform.position = theNumberParent.position;

			return numberControl;
		}

		public NumberControl ShowHitNumber(int theDamage, Color theColor, Transform theNumberParent, bool IsMainRole)
		{
			GameObject numberObj = Instantiate(Resources.Load("Prefabs/HitNumber")) as GameObject;
			NumberControl numberControl = numberObj.GetComponent<NumberControl>();
			if (numberControl != null)
			{
				numberControl.Number = theDamage;
			}

			numberControl.transform.SetParent(theNumberParent, false);
			numberControl.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			numberControl.transform.position = theNumberParent.position;

			if (IsMainRole)
			{
				// Random.Range with int arguments excludes the upper bound, so main roles get an
				// animation type from 0 to 5; other roles get -1.
				numberControl.AnimatorType = UnityEngine.Random.Range(0, 6);
			}
			else
			{
				numberControl.AnimatorType = -1;
			}
			
			return numberControl;
		}
	}
}
