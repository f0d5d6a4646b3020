/*
 * Scene controller for a campaign map. Awake registers with MainUI, loads the campaign, spawns
 * saved or default level objects and picks a random camera start; StartLevel follows half a
 * realtime second later and places the player, minimap, status bar and enemy generators.
 * FixedUpdate then ticks generators and the status timer about once a second while needUpdate
 * holds. The rest persists level object positions, counts enemies, plays chat lines, finds mission
 * points and runs map changes and game over, mostly through GameManager, PlayerSlot and MainUI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Player;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Other;
using Assets.IntenseTPS.Scripts.UI;

namespace Assets.IntenseTPS.Scripts.Level
{
	public class LevelManager : MonoBehaviour
    {
        /// <summary>
        /// Passed to GameManager.LoadACampaign in Awake.
        /// </summary>
        public int campaignId;
        public string MapName = "";

        /// <summary>
        /// Key under which level object positions are loaded and saved.
        /// </summary>
        public int levelObjectCode;
        /// <summary>
        /// Level objects whose y is below this are destroyed instead of saved.
        /// </summary>
        public float deadlevel = -2;

        public bool saveLevelObj = true;

        public List<Transform> camStartPoints;
        public List<SavePoint> playerSavePoint;
        public List<MapEntrance> mapEntrance;

        [HideInInspector]
        public List<ContentControl> poltObject;
        [HideInInspector]
        public List<EnemyGenerator> enemyGenerators;

        public int RadomResetTime = 2;

        [Space]
        public List<LevelObjBuilder> levelObjBuilders;
        public List<GameObject> randomResetObject;

        public bool UseAlarm = true;
        public DialogueSequence AlarmUpLine, AlarmDownLine;
        [Space]
        [Header("****lines****")]
        public float Chatinterval = 30;
        public List<DialogueSequence> ChatLines, AlarmLines;

        [Space]
        [Header("***MiniMap***")]
        public Sprite mapImage;
        public Transform landMark;
        public float offsetCoefficient;

        /// <summary>
        /// Objects whose positions SaveLevelObject writes out.
        /// </summary>
        [HideInInspector]
        public List<LevelObject> _levelObjects;
        [HideInInspector]
        public bool needUpdate = true;

        [HideInInspector]
        public DialogueWindow Lm;

		[HideInInspector]
		public int EnemyCount;
		[HideInInspector]
		public DialogueSequence lastChat;

		[HideInInspector]
		public int kills;
        private float _time;

        [HideInInspector]
        public PlayerMenuNHudManager Plmm;
        [HideInInspector]
        public StatusBar StatusBar;

		/// <summary>
		/// Set when any level object failed to spawn; it makes SaveLevelObject refuse, so an
		/// incomplete set never replaces the saved file.
		/// </summary>
		private bool erroOnLoading = false;
		// Use this for initialization
		protected virtual void Awake ()
		{
			MainUI.Instance.levelManager = this;
			GameManager.Instance.LoadACampaign(this.campaignId);
			// Reset before LoadLevelObject, which may set it again.
			erroOnLoading = false;
			LoadLevelObject();//载入关卡对象

            Lm = MainUI.Instance.dialogueWindow;
            StatusBar = MainUI.Instance.statusBar;

			if (camStartPoints.Count != 0)
			{
				// The integer Range excludes its upper bound, giving an index from 0 to Count-1.
				int r = UnityEngine.Random.Range(0, camStartPoints.Count);
				PlayerSlot.Instance.tpsCamera.transform.position = camStartPoints[r].position;
			}

            StartCoroutine(WaitStartLevel());
		}

		public void FixedUpdate()
		{
			// Inside FixedUpdate, Time.deltaTime is the fixed step, so _time counts game seconds;
			// if no player exists it keeps growing and the tick fires on the first step one
			// appears.
			if (StatusBar && needUpdate)
			{
                _time += Time.deltaTime;
                if (_time > 1f && PlayerSlot.playerTransform)
                {
                    if (enemyGenerators.Count != 0)
                    {
                        foreach (EnemyGenerator eg in enemyGenerators)
                        {
                            eg.ConditionDecide(PlayerSlot.playerTransform.position);
                        }
                    }

                    StatusBar.Timer();

                    _time = 0;

                }
			}
		}


        public virtual void StartLevel()
        {
			GameManager.mapLoading = false;
			MainUI.Instance.loadTip.SetActive(false);
            // Needs at least one save point or entrance; with both lists empty the spawn transform
            // is null.
            Transform _spawnTransform = GetSpawnPoint();
            PlayerSlot._pos = _spawnTransform.position;

            // A first setup or missing player selects a player fresh; otherwise the existing
            // player is moved and its plot and mission tags are refreshed without a plot change.
            if (PlayerSlot.firstSetUp || !PlayerSlot.playerTransform)
            { PlayerSlot.Instance.SeletPlayer(false); }
            else
            {
                PlayerSlot.Instance.MovePlayer(_spawnTransform.position, _spawnTransform.rotation);
                ReloadPlot(false);
                GameManager.FindAllMissionTagForACharacter(PlayerSlot._curPlayerCode);
            }

            MainUI.Instance.miniMap.MapInitalize(mapImage, landMark, offsetCoefficient);

            MainUI.Instance.statusBar.Initalize(this);
            foreach (EnemyGenerator eg in enemyGenerators)
            {
                eg.levelManager = this;
            }

            MainUI.Instance.backgroud.alpha = 0;
            
            PlayerSlot.Instance.playerMenuEnabler.pauseMenu.Blind(false);


        }

		/// <summary>
		/// An entrance match overwrites a save point match because its loop runs second: if the
		/// target name "A" matches both, the entrance spawn wins. With no match it falls back to
		/// the first save point, then the first entrance, else null.
		/// </summary>
		public Transform GetSpawnPoint()
		{
			Transform spawnTransform = null;

			foreach (SavePoint sp in playerSavePoint)
			{
                if (sp.entranceName == GameManager._targetEntranceName)
				{

					spawnTransform = sp.spawnPoint;
					break;
				}
			}

			foreach (MapEntrance me in mapEntrance)
			{
                if (me.entranceName == GameManager._targetEntranceName)
				{
					spawnTransform = me.spawnPoint;
					break;
				}
			}


			if(playerSavePoint.Count != 0 && spawnTransform == null)
			{
				spawnTransform = playerSavePoint[0].spawnPoint;
			}

			if(mapEntrance.Count != 0 && spawnTransform == null)
			{
				spawnTransform = mapEntrance[0].spawnPoint;
			}

			return spawnTransform;
		}

		/// <summary>
		/// Reads the saved mission progress for the current campaign and hands it, with plotchange,
		/// to every plot object; no plot objects means no read.
		/// </summary>
		public void ReloadPlot(bool plotchange = true)
		{
			if(0 == poltObject.Count)
			{
				return;
			}
			int[] ems = XmlSerializeDeserialize.GetMatchingMissionData(GameManager.Instance.campaign.campaignId, GameManager.Instance.campaign.newGameEnrtanCode,false).missionProgress;
			foreach (ContentControl c in poltObject)
			{
				c.PoltReset(plotchange,ems);
			}
		}

        /// <summary>
        /// Hides the duel pad and clears every generator before respawning at the save point.
        /// </summary>
        public void ReloadPlayer(SavePoint _sp)
        {
            StatusBar.duelPad.SetActive(false);
            foreach (EnemyGenerator eg in enemyGenerators)
            {
                eg.Clear();
            }
            PlayerSlot.Instance.ReloadPlayer(_sp.spawnPoint.position);
        }


		public void GoToNextMap(string levelname)
		{
			PlayerSlot.Instance.playerMenuEnabler.pauseMenu.Blind(true);
			PlayerSlot.Instance.playerMenuEnabler.DisablePlayerMenu();
            // The map loads after 1.2 realtime seconds, once the screen is blinded and the menu
            // disabled.
            StartCoroutine(WaitLoadOtherLevel(levelname));
		}

        public IEnumerator WaitStartLevel()
        {
			yield return new WaitForSecondsRealtime(0.5f);
            StartLevel();
		}

        public IEnumerator WaitLoadOtherLevel(string _level)
		{
			yield return new WaitForSecondsRealtime(1.2f);
			GameManager.LoadAMap(_level);
		}

		#region 关卡对象
		/// <summary>
		/// No saved data (null) means first visit: each builder spawns its default object and any
		/// builder error flags the load. A saved empty list spawns nothing and skips the builders.
		/// </summary>
		private void LoadLevelObject()
		{
			List<XmlSerializeDeserialize.LevelObjectPosition> lops
				= XmlSerializeDeserialize.GetMatchingLevelObjectPosition(levelObjectCode);
			bool LoadError = false;
			if(null == lops)
			{
				if (levelObjBuilders.Count != 0)
				{
					foreach (LevelObjBuilder loj in levelObjBuilders)
					{
						if (loj.BuildLevel())
						{
							LoadError = true;
						}
					}
				}
				erroOnLoading = LoadError;
				return;
			}
            if(0 == lops.Count)
            { return; }
            foreach (XmlSerializeDeserialize.LevelObjectPosition lop in lops)
			{
				LoadOneObject(lop);
			}
		}

		private void LoadOneObject(XmlSerializeDeserialize.LevelObjectPosition _levelObject)
		{
			// A missing id logs and flags the load as failed instead of throwing.
			ItemPrefabDictionary.levelObjDictionary.TryGetValue(_levelObject.levelObjectId, out LevelObject objGo);
			if(objGo)
			{
				Instantiate(objGo, _levelObject.objectPos,_levelObject.objectRot);
			}
			else
			{ 
				Debug.Log("level obj Not Found with this id: " + _levelObject.levelObjectId);
				erroOnLoading = true;
			}
		}

		/// <summary>
		/// Returns false when there is nothing to save, a load failed, or saving is off. With
		/// deadlevel -2, objects at y 1, 3 and -5 save two positions and destroy the third.
		/// </summary>
		public bool SaveLevelObject(XmlSerializeDeserialize.LevelObjectPosition _add = null)
		{
			if((_levelObjects.Count == 0 && _add == null) || erroOnLoading || !saveLevelObj)
			{ return false; }

			List<XmlSerializeDeserialize.LevelObjectPosition> lops
				= new List<XmlSerializeDeserialize.LevelObjectPosition>();
            List<LevelObject> toDestroylevelObject = new List<LevelObject>();
            for (int i = 0; i < _levelObjects.Count; i++)
			{
				// Stops after index 128, so at most 129 objects are checked.
				if(i > 128)
				{ break; }
                if (_levelObjects[i].transform.position.y < deadlevel)
                {
                    toDestroylevelObject.Add(_levelObjects[i]);
                }
                else
                {
					XmlSerializeDeserialize.LevelObjectPosition lop
						= new XmlSerializeDeserialize.LevelObjectPosition();
                    lop.levelObjectId = _levelObjects[i].levelObjectId;
                    lop.objectPos = _levelObjects[i].transform.position;
                    lop.objectRot = _levelObjects[i].transform.rotation;

                    lops.Add(lop);
                }

			}

            // Removal waits until the loop ends because the loop walks _levelObjects by index.
            if (toDestroylevelObject.Count != 0)
            {
                foreach (LevelObject lo in toDestroylevelObject)
                {
                    _levelObjects.Remove(lo);
                    Destroy(lo.gameObject);
                    print("levelObject under deadlevel,Destroy");
                }
            }

			// The extra entry is appended after the scan and is not checked against deadlevel.
			if (_add != null)
			{ lops.Add(_add); }

			XmlSerializeDeserialize.SaveMatchingLevelPosToFile(levelObjectCode, lops);

			return true;
		}

		#endregion
        
        public virtual void EnemyCounter(bool add)
        {
            if (add)
            { EnemyCount++; }
            else
			{ EnemyCount--; kills++; }
        }



        /// <summary>
        /// Stops the per-second ticks and the status bar before EndLevel opens the summary.
        /// </summary>
        public void GameOver(PlotEnding _end, bool background = false)
        {
            if (Plmm)
            { Plmm.GameOver(); }
            PlayerSlot.Instance.playerMenuEnabler.DisablePlayerMenu();
            needUpdate = false;
            StatusBar.gameObject.SetActive(false);

            MainUI.Bgm(null, false);
			StartCoroutine(EndLevel(_end,background));
		}

		IEnumerator EndLevel(PlotEnding _end, bool back)
		{
			// Waits in scaled game time, unlike the realtime waits elsewhere here.
			yield return new WaitForSeconds(2);
            PlayerSlot.Instance.playerMenuEnabler.EnablePauseMenu(true);
            GameManager.GamePased(false);

			MainUI.Instance.player = null;
            MainUI.Instance.summarWindow.SetEnding(_end, back);
		}

		public Vector3 GetMissionPoint(int _missionCode, int _phaseCode, string _map)
		{
			// Returned unchanged when nothing matches.
			Vector3 pos = new Vector3(0,0,-100);
			if(_map == GameManager._curMap)
			{
				// On the current map the last target plot object with this mission and phase wins;
				// on another map, the last entrance that lists that map.
				foreach (ContentControl c in poltObject)
				{
					if(_missionCode == c.missionCode
					   && c.phasesCodes.Contains(_phaseCode)
					   && c.isTarget)
					{
						pos = c.transform.position;
					}
				}
			}
			else
			{
				foreach (MapEntrance me in mapEntrance)
				{
					if(me.canGoMap.Contains(_map))
					{
						pos = me.transform.position;
					}
				}
			}
			return pos;
		}

        /// <summary>
        /// 0 random chat, 1 alarm up, 2 alarm down, 3 random alarm line; other codes do nothing.
        /// </summary>
        public virtual void Line(int _code)
        {
            switch (_code)
            {
                case 0:
                    Randomline(ChatLines);
                    break;
                case 1:
                    Lm.ShowLine(AlarmUpLine);
                    break;
                case 2:
                    Lm.ShowLine(AlarmDownLine);
                    break;
                case 3:
                    Randomline(AlarmLines);
                    break;
                default: break;
            }
        }

        void Randomline(List<DialogueSequence> _lines)
        {
            if (_lines.Count == 0)
            { return; }

            int r = UnityEngine.Random.Range(0, _lines.Count);
            // Repeating the last pick shows nothing this call, so a one-entry list plays only once
            // until lastChat changes.
            if (lastChat == _lines[r])
            {
                return;
            }
            lastChat = _lines[r];
            Lm.ShowLine(_lines[r]);

        }

		public virtual void RadomReset(bool force = false)
		{
            // Without a player nothing resets; otherwise each generator gets the player position
            // and force.
            if (!PlayerSlot.playerTransform)
            { return; }

            foreach (EnemyGenerator eg in enemyGenerators)
            {
                eg.Rest(PlayerSlot.playerTransform.position, force);
            }
		}
	}
}
