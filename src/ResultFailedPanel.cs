/*
 * Runs the failure result panel. Refresh lowers the music, shows two different random tips, and
 * starts ProcessResult; outside PVP that clears the rewards, records the team and reports the
 * ended stage to the server. The buttons either restart the same stage, after checking energy and
 * asking the server, or leave to the stage list or the main screen. Every exit closes the panel
 * and reports an EResultLeave through OnFinish.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using SyreVik.UUI;
using SyreVik.Localization;
using Player;
using Game;
using GameStage;
using Role;
using Pvp;
using System.Collections.Generic;
using Item;
using Drop;

/// <summary>
/// 失敗結果面板
/// </summary>
public class ResultFailedPanel : BaseUiPanel
{
	public const string Name = "UIPrefabs/ResultFailedPanel";

	public Action<EResultLeave> OnFinish;
	public Text LeftTipTitle;
    public Text LeftTipContent;
    public Text RightTipTitle;
    public Text RightTipContent;

    public Image LeftTipImage;
    public Image RightTipImage;
    public GameObject HomeButton;
    public GameObject RestartButton;
    public GameObject StageListButton;

    EResultState _resultState;
    GameResultData _gameResultData;
    
	// Methods
	public void Refresh( BaseGameResultProcessor inProcessor )
	{
        // The music is turned down while the panel is up; Leave sets it back to full volume.
        UISound.SetMusicVolume(0.5f);

        RefreshTip();
		this._gameResultData = inProcessor.ResultData;
        this._resultState = inProcessor.ResultState;

		// Move this panel to front
		transform.SetAsLastSibling();

		StartCoroutine( this.ProcessResult() );
    }

    private void RefreshTip()
    {
        System.Random rand = new System.Random();

        int tipsCount = TipsTableData.DataSource.Datas.Count;

        // Tip ids start at 1, so Next(1, tipsCount + 1) picks from 1 to tipsCount inclusive. The
        // loop below draws again until the right tip differs from the left one.
        int leftRandIndex = rand.Next(1, tipsCount + 1);
        int rightRandIndex = rand.Next(1, tipsCount + 1);
        while (rightRandIndex == leftRandIndex)
        {
            rightRandIndex = rand.Next(1, tipsCount + 1);
        }

        TipsTableData leftTableData = TipsTableData.GetTableData(leftRandIndex);
        LeftTipTitle.text = TipsTableData.GetTipLocalName(leftRandIndex);
        LeftTipContent.text = TipsTableData.GetTipLocalDesc(leftRandIndex);
        LeftTipImage.sprite = Util.SpriteHelper.GetUISprite(leftTableData.TipsImage);

        TipsTableData rightTableData = TipsTableData.GetTableData(rightRandIndex);
        RightTipTitle.text = TipsTableData.GetTipLocalName(rightRandIndex);
        RightTipContent.text = TipsTableData.GetTipLocalDesc(rightRandIndex);
        RightTipImage.sprite = Util.SpriteHelper.GetUISprite(rightTableData.TipsImage);

    }

	IEnumerator ProcessResult()
	{
        // PVP results skip this step and the server report in OnEndGameStage.
        if (Map.Instance.GameStartDatas.StartType != EGameStartType.PVP )
        {
            yield return new WaitForSeconds( 0.5f );
            // A failed stage keeps no currency, experience or picked-up drops, so all three are
            // zeroed before the result is sent.
            this._gameResultData.Currency = Currency.Zero;
            this._gameResultData.StartType = Map.Instance.GameStartDatas.StartType;
            GameStageManager.Instance.Exp = 0;
            var dropManager = SyreVik.Framework.GameManager.GetFramework<DropManager>();
            dropManager.PickUpList.Clear();
            foreach (var role in GameStageManager.Instance.SelectRoleList)
            {
                var roleType = role.Type;
                this._gameResultData.TeamRoleList.Add(roleType);
            }
        }
		this.OnEndGameStage ( _gameResultData );
	}
	#region EndGame
	void OnEndGameStage( GameResultData inResultData )
	{
		PlayerManager player = SyreVik.Framework.GameManager.GetFramework<PlayerManager>();
		if( Map.Instance.GameStartDatas.StartType != EGameStartType.PVP )
		{
			player.RequestEndGameStage( inResultData, ( ResponseEndGameStage inResponse ) =>
   			{
                if( inResponse == null )
       			{
       				// A null response is shown as an error, and the home button is revealed as a
       				// way out.
       				MessageBox.ShowMessage( "Error", "SaveDataToServer Failed.Energy not enough", null );
       				if( this.HomeButton != null ) { this.HomeButton.SetActive( true ); }
       			}
   			} );
		}
	}

	#endregion
	public void Restart()
    {
        var gameStageManager = SyreVik.Framework.GameManager.GetFramework<GameStageManager>();
        GameStartData gameStartData = gameStageManager.GameStartData;
        // Restarting does nothing in PVP.
        if (gameStartData.StartType == EGameStartType.PVP)
        {
            return;
        }
		UISound.Button();

        PlayerManager playerManager = SyreVik.Framework.GameManager.GetFramework<PlayerManager>();

		// The player needs at least the stage's energy cost to restart; otherwise a message is
		// shown and the panel stays open.
		if( gameStartData.StageTableData.Energy > playerManager.AccountData.Player.Energy )
		{
			MessageBox.ShowMessage( string.Empty, WelviraLocalization.instance.Get( "NO_ENERGY" ), () => { } );
			return;
		}

        // The panel closes before the server answers. On success the map ends the old game and
        // restarts the same stage data; on failure the player is sent back to the main screen.
        this.ClosePanel();
        playerManager.RequestStartGameStage( gameStartData, ( bool isOK ) =>
        {
            if( isOK )
            {
                Map.Instance.OnGameOver();
                gameStageManager.RestartGame(gameStartData );
				this.SendFinishEvent( EResultLeave.Restart );
            }
            else
            {
                this.BackToMain();
            }
        } );
	}
	
	public void BackToStageList()
	{
		UISound.Button();
		this.Leave();
		this.SendFinishEvent( EResultLeave.BackToStage );
	}
	
	public void BackToMain()
	{
		UISound.Button();
		this.Leave();
		this.SendFinishEvent( EResultLeave.BackToMain );
	}
	
	/// <summary>
	/// Shared exit path for both leave buttons: it closes the map animation panel and this panel,
	/// then restores the music volume.
	/// </summary>
	void Leave()
	{
		MapAnimPanel.Close();
		this.ClosePanel();
        UISound.SetMusicVolume(1.0f);
	}

	void SendFinishEvent( EResultLeave inLeave )
	{
		if( OnFinish != null ) { OnFinish( inLeave ); }
	}
}
