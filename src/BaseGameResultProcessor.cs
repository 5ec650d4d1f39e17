/*
 * Runs the end-of-stage result sequence. Init records the outcome and builds a GameResultData from
 * the current map and game start data, then a subclass hook fills a list of result pages. Begin
 * shows the win or fail symbol, waits one second and runs the first page; each later page is
 * started through OnPageFinish, and once the index passes the last page Done runs. Done leaves the
 * stage unless the chosen exit is Restart, lowers the static enforce flags and destroys the
 * processor's GameObject, so one instance serves one result.
 */
using UnityEngine;
using SyreVik.UUI;
using System.Collections;
using System.Collections.Generic;
using SyreVik.Framework;
using SyreVik;
using Stage;
using Player;

public class BaseGameResultProcessor : MonoBehaviour {
	public delegate IEnumerator PageBeforeLeaveCallback(BaseGameResultProcessor inProcessor);
	public delegate void PageFinishCallback();

	/// <summary>
	/// Init sets both flags to true and Done sets both to false, so other code can read them while
	/// a result is showing.
	/// </summary>
	public static bool IsEnforceGetItem = false;
	public static bool IsEnforceMove = false;

	/// <summary>
	/// Optional coroutine that ProcessLeave runs before Leave; Done clears it after use.
	/// </summary>
	public PageBeforeLeaveCallback OnBeforeLeaveCallback = null;

	List<IResultPage> _pages = new List<IResultPage>();
	GameStage.BaseGameStage _gameStage;
	public GameStage.BaseGameStage GameStage {
		get {
			return _gameStage;
		}
	}
	Game.EResultState _resultState;
	Game.GameResultData _gameResultData;
	public Game.GameResultData ResultData {
		get {
			return _gameResultData;
		}
	}

	public Game.EResultState ResultState {
		get {
			return _resultState;
		}
	}

	/// <summary>
	/// Starts at -1 so the first increment in RunNextPage lands on page 0.
	/// </summary>
	int _currentPageIndex = -1;

	EResultLeave _resultLeave = EResultLeave.BackToMain;
	public EResultLeave ResultLeave {
		get {
			return _resultLeave;
		}
		set {
			_resultLeave = value;
		}
	}

	public ResponsePvpEndMatch PvpResponse { get; protected set; }

	/// <summary>
	/// PvP overload: stores the server response and runs the win or fail hook, but sets neither the
	/// stage nor _resultState, so IsVictory reads whatever _resultState already holds.
	/// </summary>
	public void Init(ResponsePvpEndMatch inResponse)
	{
		PvpResponse = inResponse;

		if (IsVictory())
		{
			OnVictoryInit();
		}
		else
		{
			OnFailedInit();
		}
	}

	/// <summary>
	/// The result data and _resultState are set before the hook runs because IsVictory reads
	/// _resultState to choose the hook.
	/// </summary>
	public void Init(GameStage.BaseGameStage inGameStage, Game.EResultState inResultState) {
		IsEnforceGetItem = true;
		IsEnforceMove = true;
		_gameStage = inGameStage;
		_resultState = inResultState;
		_currentPageIndex = -1;

		_gameResultData = new Game.GameResultData();
        // StageId holds the map's numeric table ID as a string; GameResultData.StageData converts
        // it back with Convert.ToInt32.
        _gameResultData.StageId = System.Convert.ToString(Map.Instance.StageTableDatas.ID);
		_gameResultData.Entry = global::GameStage.GameStageManager.Instance.GameStartData.GameEntry;
		_gameResultData.ResultState = ResultState;

		// Localization keys are built from the IDs, for example stage ID 12 gives the key
		// STAGE_12.
		_gameResultData.LocalStageName = SyreVik.Localization.WelviraLocalization.Localize("STAGE_"+ Map.Instance.StageTableDatas.ID);
		_gameResultData.LocalChapterName = SyreVik.Localization.WelviraLocalization.Localize("CHAPTER_"+ Map.Instance.StageTableDatas.ChapterID);

		if (IsVictory()) {
			OnVictoryInit();
		} else {
			OnFailedInit();
		}
	}

	/// <summary>
	/// Coroutine entry point: the result symbol stays alone on screen for one second before the
	/// first page runs.
	/// </summary>
	public IEnumerator Begin() {
		ShowResultSymbol(IsVictory());
		yield return new WaitForSeconds(1.0f);
		yield return RunNextPage();
	}

	/// <summary>
	/// Starts the next page as a new coroutine on this component, so the caller does not wait for
	/// it.
	/// </summary>
	public void OnPageFinish() {
		StartCoroutine(RunNextPage());
	}
	
	public IEnumerator Done() {
		// With Restart the leave step (callback plus Leave) is skipped; the cleanup below runs for
		// every exit.
		if (_resultLeave != EResultLeave.Restart)
        {
			yield return StartCoroutine(ProcessLeave());
        }
		IsEnforceMove = false;
		IsEnforceGetItem = false;
		PartnerRoleControl.IsFollowLeader = true;
		OnBeforeLeaveCallback = null;
		ResultSymbolControl.Reset();
		Destroy(gameObject);
	}
	
	public void AddPage(IResultPage inPage) {
		if (inPage == null) {
			return;
		}
		_pages.Add(inPage);
	}

	protected virtual void OnVictoryInit() {

	}
	protected virtual void OnFailedInit() {

	}

	/// <summary>
	/// Every state except Dead counts as a win, so Quit and Finish both take the victory path.
	/// </summary>
	protected virtual bool IsVictory() {
		return _resultState != Game.EResultState.Dead;
	}

	void ShowResultSymbol(bool inVictory) {
		if (!inVictory) {
            UISound.StopBGM();
			UISound.Play("stage_fail");
		}
		ResultSymbolControl.ShowResultSymbol(inVictory);
	}

	/// <summary>
	/// With five pages, calls one to five run pages 0 to 4 in order, and the sixth call, at index
	/// 5, runs Done.
	/// </summary>
	IEnumerator RunNextPage() {
		_currentPageIndex++;
		if (_currentPageIndex < _pages.Count) {
			IResultPage aPage = _pages[_currentPageIndex];
			yield return aPage.Run(this);
		} else {
			yield return Done();
		}
	}

	IEnumerator ProcessLeave() {
		if (OnBeforeLeaveCallback != null) {
			yield return StartCoroutine(OnBeforeLeaveCallback(this));
		}
		Leave();
	}

	/// <summary>
	/// The stage reset and started flag happen at once; the panels open only inside the callback
	/// passed to FadeOutMusic.
	/// </summary>
	protected virtual void Leave() {
        GameStage.Reset();
		GameManager.GetFramework<GameStage.GameStageManager>().IsGameStarted = false;
        GameManager.GetFramework<AudioPlayer>().FadeOutMusic(()=>{
            UIControl.s_UIControl.ShowMainUI();
            // Adventure reopens stage select and stage info only when the exit is BackToMain,
            // ChaosShrine reopens its own panel, and HeroicTrial opens nothing beyond the main UI.
            if (_gameResultData.Entry == Game.EGameEntry.Adventure)
            {
				if (_resultLeave == EResultLeave.BackToMain) {
					
                    var aSelectPanel = CanvasControl.Instance.ShowPanel<StageSelectPanel>(StageSelectPanel.Name);
                    if (aSelectPanel != null)
                    {
                        aSelectPanel.CheckLocked();
                    }
                    var aInfoPanel = CanvasControl.Instance.ShowPanel<StageInfoPanel>(StageInfoPanel.Name);
					aInfoPanel.Refresh(System.Convert.ToString(_gameResultData.StageData.ChapterID));
				}
            }
			else if (_gameResultData.Entry == Game.EGameEntry.ChaosShrine)
			{
				CanvasControl.Instance.ShowPanel<ChaosShrinePanel>("UIPrefabs/ChaosShrine/ChaosShrinePanel");
			}
            else if (_gameResultData.Entry == Game.EGameEntry.HeroicTrial)
            {
            }
        }, 0.2f);

	}
}
