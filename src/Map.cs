/*
 * Runs the scrolling block grid of one stage. OnGameStart clears any previous run, builds blocks
 * through the Generator, lifts mist around the first column and sets State to RUNNING; after that,
 * Update and LateUpdate drive play each frame. Blocks sit in Generator.RealBlocksMap as a flat
 * list of five entries per column, so GetBlock maps location (x, y) to index (x - HeadIndex) * 5 +
 * y, and the neighbour, area and line helpers build on that lookup. Each frame LateUpdate moves
 * the Generator along x, while Update handles clicks, resets blocks past ClearXPos, recycles the
 * head column and moves the screen-edge trackers to decide when the map ends. Tutorial code hooks
 * in through a registered block, a click callback and an out-of-screen callback, and
 * ResetToPattern rebuilds the grid in place for the next section.
 */
using System;
using System.Collections.Generic;
using Stage;
using UnityEngine;
using Util;

public class Map : MonoBehaviour
{
    /// <summary>
    /// CheckMistOff runs only when the block list holds more than this many blocks, and it scans a
    /// window that starts this many entries from the end.
    /// </summary>
    public const int CHECKMISTLOWER = 10;
    /// <summary>
    /// Seconds the leader may stay past the left screen margin before CheckEndLin reports the end.
    /// Time spent while the leader's active skill is in use does not count.
    /// </summary>
    private const float OUTSCREENTIMELIMIT = 1.7f;

    /// <summary>
    /// Update returns at once in PREPARING and STOP. In MAP_END it still handles clicks but skips
    /// clearing, recycling and the end check.
    /// </summary>
    public enum GameState : int
    {
        PREPARING = 0,
        RUNNING = 1,
        STOP = 2,
        TUTORIAL_STOP = 3,
        MAP_END = 4,
    }
    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null before the first Start and after
    /// destruction.
    /// </summary>
    public static Map Instance;

    public GameState State;

    public BlockCollector Collector;
    public BlockGenerator Generator;
    public SpellItemArea SpellItemArea;
    public Background TheBackground;

    /// <summary>
    /// World units per second that LateUpdate applies to the Generator. Start sets it to zero, so
    /// nothing scrolls until other code sets a speed.
    /// </summary>
    public float NowScrollSpeed;
    public float BossScrollSpeed = -300f;

    #region Decorate
    //天空(背景)
    public SpriteRenderer SkyBackground;
    //地底(前景)
    public SpriteRenderer Underground;
    //火炬
    public SpriteRenderer Torch;
    //技能背景
    public GameObject SkillBackground;
    #endregion
    #region Animator
    public Animator StartAnimator;
    #endregion

    public LeaderRoleControl LeaderRole;

    public Transform CameraRoot;
    public Vector3 CameraRootPosition;
    public Camera GameCamera;
    public CameraEffect Effect;

    /// <summary>
    /// Exclusive upper bound for x in LocateInRange. After each generation it is set to the number
    /// of blocks in RealBlocksMap.
    /// </summary>
    public int TailIndex;
    public GameStartData GameStartDatas;
    public StageTableData StageTableDatas;

    /// <summary>
    /// 地图的左边界到哪个Block了
    /// </summary>
    public Block ScreenLeftBlock;
    /// <summary>
    /// 地图的右边界到哪个Block了
    /// </summary>
    public Block ScreenRightBlock;
    /// <summary>
    /// World points of the screen's bottom-left and bottom-right corners. They are captured only in
    /// OnGameStart and ResetToPattern, not every frame.
    /// </summary>
    public Vector3 CameraLeftPosition;
    public Vector3 CameraRightPosition;
    /// <summary>
    /// Only x is read. It widens the left edge in IsCharacterOutScreen, so the leader counts as out
    /// of screen 3 units before the real edge.
    /// </summary>
    private Vector3 _OutScreenOffset = new Vector3(3f, 0f, 0f);

    public Block TutorialBlock { get; private set; }
    /// <summary>
    /// Only used in Tutorial
    /// </summary>
    public bool IsClickDeny;
    public Action OnOutScreenNotify;
    public bool IsTutorialOutScreenPanelShow;
    public Action<Block> OnBlockClickedNotify;
    public Action OnMapEndNotify;

    #region IdleGame
    public int Level = 1;
    public string PatternName = "1";
    public List<string> PatternPath = new List<string>();
    #endregion

    public int CharacterNode;
    public int PatternColumn;
    public int Distance;
    private PatternData _patternData;
    private const int StageInChapter = 5;

    /// <summary>
    /// BaseGameResultProcessor.IsEnforceMove makes this true in any State, including PREPARING and
    /// STOP.
    /// </summary>
    public bool StateAllowAttack
    {
        get
        {
            return State == GameState.RUNNING || State == GameState.TUTORIAL_STOP || State == GameState.MAP_END || BaseGameResultProcessor.IsEnforceMove;
        }
    }

    private Game.EResultState _resultSate;
    /// <summary>
    /// Grows in CheckEndLin while the leader is out of screen and drops back to zero as soon as the
    /// leader is back in view.
    /// </summary>
    private float _outScreenTime;
    private Action _onTutorialBlockClicked;

    /// <summary>
    /// Gives every SpriteRenderer that GetComponentsInChildren returns under theRoot the same map
    /// sprite. The sprite is looked up again for each renderer.
    /// </summary>
    public static void ReplaceSprites(Transform theRoot, string inSpriteName)
    {
        SpriteRenderer[] sRenders = theRoot.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < sRenders.Length; ++i)
        {
            sRenders[i].sprite = SpriteHelper.GetMapSprite(inSpriteName);
        }
    }

    #region Mono
    private void Start()
    {
        CameraRootPosition = CameraRoot.position;
        NowScrollSpeed = 0f;
        Effect.AllEffectActive(false);
        // Other code reaches the map through this static, so Instance stays null until this Start
        // has run.
        Instance = this;
    }

    private void OnEnable()
    {
        if (this.GameCamera != null)
        {
            this.GameCamera.gameObject.SetActive(true);
        }
    }

    private void OnDisable()
    {
        if (this.GameCamera != null)
        {
            this.GameCamera.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Destroys the FightBehavior components of roles held by blocks and clears the references.
    /// This runs only when RealBlocksMap is not null.
    /// </summary>
    void OnDestroy()
    {
        Debug.Log("Map OnDestory");
        Instance = null;
        if (Generator.RealBlocksMap != null)
        {
            foreach (var ablock in Generator.RealBlocksMap)
            {
                if (ablock != null && ablock.HoldControl != null && ablock.HoldControl.FightBehavior != null)
                {
                    Destroy(ablock.HoldControl.FightBehavior);
                    ablock.HoldControl.FightBehavior = null;
                }
            }
        }
    }

    void Update()
    {
        // Nothing happens while the map is being prepared or stopped, not even click handling.
        if(State == GameState.PREPARING || State == GameState.STOP)
        {
            return;
        }
        ProcessBlockSelect();
        // At map end the player can still click blocks, but the grid no longer changes.
        if(State == GameState.MAP_END)
        {
            return;
        }
        // Blocks are cleared before the head column is checked for recycling, so a column that has
        // scrolled past ClearXPos is already reset to ID "0" and free of mist.
        ProcessClearBlock();
        // Once the head block reaches RecycleXPos, the Generator recycles a line, and mist is then
        // lifted near the tail for open blocks.
        if (CheckRecycle())
        {
            Generator.RecycleLine();
            CheckMistOff();
        }
        // State is not changed here, so OnMapEndNotify fires again every frame until a listener
        // moves State to MAP_END, PREPARING or STOP.
        if (CheckEndLin() && !IsTutorialOutScreenPanelShow)
        {
            OnMapEnd();
        }
    }

    private void OnMapEnd()
    {
        if(OnMapEndNotify != null)
        {
            OnMapEndNotify();
        }
    }

    void LateUpdate()
    {
        // Distance for this frame. For example, a speed of -300 with a deltaTime of 0.02 gives -6.
        // The Generator moves by that amount and the background offset moves the opposite way.
        float offset = NowScrollSpeed * Time.deltaTime;

        Background.OffsetValue -= offset;
        Vector3 p = Generator.transform.position;
        p.x += offset;
        Generator.transform.position = p;
    }
    #endregion

    /// <summary>
    /// Clear runs first, so a restart destroys the previous run's blocks and zeroes the indices
    /// before new blocks are generated.
    /// </summary>
    public void OnGameStart(GameStartData inData)
    {
        // for restart
        Clear();

        Effect.AllEffectActive(false);
        GameStartDatas = inData;
        ResetPosition();

        StageTableDatas = GameStartDatas.StageTableData;

        Level = StageTableDatas.ChapterID;
        if (StageTableDatas.IsEndless)
        {
            PatternName = "∞";
        }
        else
        {
            // Stage position within its chapter of five. ID 7 gives "2". ID 10 gives "5", or "1"
            // for a tutorial stage. Endless stages use "∞" instead.
            int tempResult = StageTableDatas.ID % StageInChapter;
            if (tempResult == 0)
            {
                if (StageTableDatas.IsTutorial)
                {
                    tempResult = 1;
                }
                else
                {
                    tempResult = StageInChapter;
                }
            }
            PatternName = Convert.ToString(tempResult);
        }

        // Clear does not empty PatternPath, so entries from earlier runs stay in the list.
        PatternPath.Add(Level + "-" + PatternName);

        GenerateMapProcess(GameStartDatas.StageBlockData);
        ResetBackground(StageTableDatas, GameStartDatas);

        TailIndex = Generator.RealBlocksMap.Count;
        PatternColumn = Generator.RealBlocksMap.Count;

        // Resets the first five blocks, which form the head column, to ID "0" and lifts mist
        // around them. This needs at least five generated blocks.
        for (int i = 0; i < 5; ++i)
        {
            Block block = Generator.RealBlocksMap[i];
            block.Reset("0", Generator);
            BlockMistOff(block);
        }

        CameraLeftPosition = GameCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
        CameraRightPosition = GameCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0));
        // Both edge trackers start at the head block. CheckEndLin then walks them forward to match
        // the camera edges.
        ScreenLeftBlock = Generator.RealBlocksMap[0];
        ScreenRightBlock = Generator.RealBlocksMap[0];
        State = GameState.RUNNING;
    }

    private void GenerateMapProcess(StageBlockData inStageBlockData)
    {
        int indexOffset = 0;
        Generator.RealBlockMapClear();
        Generator.GenerateBlock(inStageBlockData, indexOffset);
    }

    /// <summary>
    /// Parses the block ID as an int, so an ID that is not numeric throws. The section of that
    /// block is written into the ref argument as NowSection.
    /// </summary>
    private void CheckNextSection(Block inBlock, ref StageBlockData inStageBlockData)
    {
        string theBlockID = inBlock.ID;

        string theSection = BlockTableData.GetTableData(Convert.ToInt32(theBlockID)).Section;

        inStageBlockData.NowSection = theSection;
    }

    /// <summary>
    /// Puts the Generator back at x = 0 and so undoes all scrolling done by LateUpdate.
    /// </summary>
    public void ResetPosition()
    {
        Vector3 p = Generator.transform.position;
        p.x = 0;
        Generator.transform.position = p;
    }


    private void OnGameStop(object data)
    {

    }

    /// <summary>
    /// Sets Mist to false directly on misted blocks that hold a role or show an active Special.
    /// Unlike BlockMistOff, this does not spread to neighbours.
    /// </summary>
    public void ShowAllBoxMonster()
    {
        foreach (var block in Generator.RealBlocksMap)
        {
            if (block.Mist)
            {
                if (block.HoldControl != null || block.Special.gameObject.activeSelf)
                {
                    block.Mist = false;
                }
            }
        }
    }

    /// <summary>
    /// Returns roles on unmisted blocks whose Renderer reports isVisible, so it has no screen-edge
    /// or spell-area check.
    /// </summary>
    public List<BaseRoleControl> GetAllEnemys()
    {
        List<BaseRoleControl> allEnemyList = new List<BaseRoleControl>();

        foreach (var block in Generator.RealBlocksMap)
        {
            if (!block.Mist && block.HoldControl != null)
            {
                Renderer renderer = block.HoldControl.GetComponent<Renderer>();
                if (renderer != null && renderer.isVisible)
                {
                    allEnemyList.Add(block.HoldControl);
                }
            }
        }

        return allEnemyList;
    }

    /// <summary>
    /// Distance is measured in the XY plane because the positions convert to Vector2. Returns null
    /// when GetScreenAllEnemys(false) is empty.
    /// </summary>
    public BaseRoleControl GetNearestEnemy(Transform inTrans)
    {
        List<BaseRoleControl> screenAllEnemyList = GetScreenAllEnemys(false);

        float near = float.MaxValue;
        BaseRoleControl nearestEnemy = null;
        foreach (var a in screenAllEnemyList)
        {
            float dis = Vector2.Distance(inTrans.position, a.transform.position);

            if (dis < near)
            {
                near = dis;
                nearestEnemy = a;
            }
        }

        return nearestEnemy;
    }

    /// <summary>
    /// A role counts when its block is unmisted, its block x is not beyond the right camera edge,
    /// its Renderer is visible and SpellItemArea contains its position.
    /// </summary>
    public List<BaseRoleControl> GetScreenAllEnemys(bool inIncludeHide = true)
    {
        List<BaseRoleControl> allEnemyList = new List<BaseRoleControl>();

        //遍历Map上所有的Block
        foreach (var block in Generator.RealBlocksMap)
        {
            //如果该块迷雾已去，而且块上有怪兽
            if (!block.Mist && block.HoldControl != null)
            {
                if (block.transform.position.x <= this.CameraRightPosition.x)
                {
                    Renderer renderer = block.HoldControl.GetComponent<Renderer>();
                    if (renderer != null && renderer.isVisible && this.SpellItemArea.IsInArea(block.HoldControl.transform.position))
                    {
                        if (inIncludeHide || block.Mist == false)
                        {
                            allEnemyList.Add(block.HoldControl);
                        }
                    }
                }
            }
        }
        return allEnemyList;
    }

    /// <summary>
    /// Collects unmisted blocks with ID "3" and no held role whose x is at or left of the right
    /// camera edge. There is no left-edge bound.
    /// </summary>
    public List<Block> GetScreenAllStone(bool inIncludeHide = true)
    {
        List<Block> allStoneList = new List<Block>();

        foreach (var block in Generator.RealBlocksMap)
        {
            if (!block.Mist && block.HoldControl == null && block.ID == "3")
            {
                if (inIncludeHide || block.Mist == false)
                {
                    if (block.transform.position.x <= this.CameraRightPosition.x)
                    {
                        allStoneList.Add(block);
                    }
                }
            }
        }

        return allStoneList;
    }

    /// <summary>
    /// Takes the blocks between both camera edges. With 30 or more it picks index Count - 28, so 35
    /// blocks give index 7; otherwise it picks index 2, which needs at least three blocks.
    /// </summary>
    public Block GetScreenCenter(bool inIncludeHide = true)
    {
        List<Block> allScreenBlockList = new List<Block>();
        Block centerBlock = null;

        foreach (var block in Generator.RealBlocksMap)
        {
            if (inIncludeHide)
            {
                if (block.transform.position.x <= this.CameraRightPosition.x)
                {
                    if (block.transform.position.x >= this.CameraLeftPosition.x)
                    {
                        allScreenBlockList.Add(block);
                    }
                }
            }
        }

        if (allScreenBlockList.Count >= 30)
        {
            centerBlock = allScreenBlockList[allScreenBlockList.Count - 28];
        }
        else
        {
            centerBlock = allScreenBlockList[2];
        }

        return centerBlock;
    }

    /// <summary>
    /// True when the head block has scrolled to or past RecycleXPos. An empty list or a null head
    /// block gives false.
    /// </summary>
    public bool CheckRecycle()
    {
        if (Generator.RealBlocksMap == null || Generator.RealBlocksMap.Count == 0)
        {
            return false;
        }

        if (Generator.RealBlocksMap[0] == null)
        {
            Debug.Log("Map.CheckRecycle() error");
            return false;
        }

        if (Generator.RealBlocksMap[0].transform.position.x <= Generator.RecycleXPos)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// With MaxRows 5 and 100 blocks, the window is indices 90 to 94, and BlockMistOff runs for
    /// each of those five blocks that is Open. The second loop reads MaxRows entries, so the window
    /// must hold at least that many.
    /// </summary>
    private void CheckMistOff()
    {
        if (Generator.RealBlocksMap.Count > CHECKMISTLOWER)
        {
            List<Block> tempList = new List<Block>();
            for (int i = Generator.RealBlocksMap.Count - CHECKMISTLOWER; i < Generator.RealBlocksMap.Count - GameStartDatas.StageBlockData.MaxRows; ++i)
            {
                tempList.Add(Generator.RealBlocksMap[i]);
            }

            for (int i = 0; i < GameStartDatas.StageBlockData.MaxRows; ++i)
            {
                Block block = tempList[i];
                if (block.Open)
                {
                    BlockMistOff(block);
                }
            }
        }
    }

    /// <summary>
    /// A null block is ignored. Otherwise mist is lifted around the broken block.
    /// </summary>
    public void OnBlockBroken(Block block)
    {
        if (block == null)
        {
            return;
        }
        BlockMistOff(block);
    }

    /// <summary>
    /// Block消失成功后迷雾消除。
    /// 不单是自己消失，还有边缘的Block也会消失。 
    /// </summary>
    public void BlockMistOff(Block inBlock)
    {
        // Only the four neighbours are unmisted; inBlock's own Mist is not changed here. The
        // change then floods on through neighbours that are empty blocks or boss boxes.
        List<Block> around = GetAroundBlocks(inBlock);

        for (int i = 0; i < around.Count; ++i)
        {
            Block block = around[i];

            if (block == null)
            {
                continue;
            }

            if (!block.Mist)
            {
                continue;
            }

            // Clearing Mist before recursing ends the flood. Any block reached again is already
            // clear and is skipped above.
            block.Mist = false;

            if (block.IsEmptyBlockType || block.BlockTableData.IsBossBox)
            {
                BlockMistOff(block);
            }
        }
    }

    /// <summary>
    /// Up, left, right and down neighbours in grid coordinates. Locations off the grid give null
    /// and are left out, so the list holds at most four blocks.
    /// </summary>
    public List<Block> GetAroundBlocks(Block inBlock)
    {
        List<Block> blocks = new List<Block>();
        if (inBlock == null)
        {
            return blocks;
        }

        Vector2 nowLoc = inBlock.Locate;

        Vector2[] points = new Vector2[]
        {
            nowLoc + new Vector2(0, 1),
            nowLoc + new Vector2(-1, 0),
            nowLoc + new Vector2(1, 0),
            nowLoc + new Vector2(0, -1),
        };

        for (int i = 0; i < points.Length; ++i)
        {
            Block block = GetBlock(points[i]);

            if (block != null)
            {
                blocks.Add(block);
            }
        }

        return blocks;
    }

    /// <summary>
    /// 根据该位置，获得当前Block。Grid的值。
    /// </summary>
    public Block GetBlock(Vector2 inLocate)
    {
        if (!LocateInRange(inLocate))
        {
            return null;
        }

        // With HeadIndex 3, location (5, 2) gives column 2 and index 2 * 5 + 2 = 12. LocateInRange
        // has already limited y to below MaxRows.
        int pureXIndex = (int)inLocate.x - Generator.HeadIndex;
        int pureYIndex = (int)inLocate.y;

        int indexInRealBlocks = pureXIndex * 5;

        if (Generator.RealBlocksMap != null && Generator.RealBlocksMap.Count > indexInRealBlocks)
        {
            return Generator.RealBlocksMap[indexInRealBlocks + pureYIndex];
        }

        return null;
    }

    /// <summary>
    /// Turns a world position into a grid location. It uses the first non-null block as the origin,
    /// floors the offset from that block's bottom-left corner by BlockSize, then adds or subtracts
    /// the origin's Locate depending on which side the point lies.
    /// </summary>
    public Block GetBlock(Vector3 inPosition)
    {
        float x = inPosition.x;
        float y = inPosition.y;
        float b = Generator.BlockSize;
        Block o = null;
        foreach (Block item in Generator.RealBlocksMap)
        {
            if (item != null)
            {
                o = item;
                break;
            }
        }
        if (o == null)
        {
            return null;
        }

        // With BlockSize 1, an origin at (0, 0) whose Locate is (3, 0), and a point at (2.2, 1.4):
        // the corner is (-0.5, -0.5), the floors give (2, 1), and the result is location (5, 1).
        Vector3 coordinatesInit = new Vector3(o.transform.position.x - (b / 2f), o.transform.position.y - (b / 2f));
        float locateX = (float)Math.Floor((x - coordinatesInit.x) / b);
        float locateY = (float)Math.Floor((y - coordinatesInit.y) / b);
        Vector2 locate = new Vector2(locateX, locateY);
        if (o.transform.position.x < inPosition.x)
        {
            locate += o.Locate;
        }
        else
        {
            locate -= o.Locate;
        }
        return GetBlock(locate);
    }

    /// <summary>
    /// 根据中心点，左右inX个格子，上下inY个格子这么大范围内的Block
    /// </summary>
    /// <param name="inCenterLoc">当前所在的中心位置</param>
    /// <param name="inX">左右</param>
    /// <param name="inY">上下</param>
    /// <returns></returns>
    public List<Block> GetBlocksArounds(Vector2 inCenterLoc, int inX, int inY)
    {
        // Both corners are inclusive, so inX = 1 and inY = 1 scan a 3 by 3 box of up to nine
        // blocks. Cells outside the grid are skipped.
        Vector2 leftTop = inCenterLoc - new Vector2(inX, inY);
        Vector2 rightBottom = inCenterLoc + new Vector2(inX, inY);

        List<Block> blocksList = new List<Block>();

        for (float xLoc = leftTop.x; xLoc <= rightBottom.x; ++xLoc)
        {
            for (float yLoc = leftTop.y; yLoc <= rightBottom.y; ++yLoc)
            {
                Block block = GetBlock(new Vector2(xLoc, yLoc));
                if (block != null)
                {
                    blocksList.Add(block);
                }
            }
        }

        return blocksList;
    }

    /// <summary>
    /// 此行，所有Block
    /// </summary>
    /// <returns></returns>
    public List<Block> GetBlockLine(Vector2 inLocate)
    {
        // Returns the MaxRows blocks of the column at inLocate.x, starting at index column *
        // MaxRows. Returns null when the list does not reach that column.
        int pureXIndex = (int)inLocate.x - Generator.HeadIndex;

        List<Block> lineBlocks = new List<Block>();

        if (Generator.RealBlocksMap != null && Generator.RealBlocksMap.Count > pureXIndex * 5)
        {
            for (int i = pureXIndex * GameStartDatas.StageBlockData.MaxRows;
                i < pureXIndex * GameStartDatas.StageBlockData.MaxRows + GameStartDatas.StageBlockData.MaxRows; ++i)
            {
                lineBlocks.Add(Generator.RealBlocksMap[i]);
            }

            return lineBlocks;
        }

        return null;
    }

    /// <summary>
    /// 当前block是否在屏幕内
    /// </summary>
    public bool IsBlockInScreen(Block inBlock)
    {
        if (inBlock == null)
        {
            return false;
        }

        if (ScreenRightBlock == null)
        {
            return false;
        }

        // Compares grid x only. A block counts as on screen when its x is above the left tracker
        // and at or below the right tracker, so the left tracker's own column is excluded.
        return inBlock.GridNode.Coordinate.x <= ScreenRightBlock.GridNode.Coordinate.x &&
            inBlock.GridNode.Coordinate.x > ScreenLeftBlock.GridNode.Coordinate.x;
    }

    /// <summary>
    /// 主人物是否超出了地图可视范围
    /// </summary>
    public bool IsCharacterOutScreen()
    {
        if (GameStage.GameStageManager.Instance.LeaderRole != null)
        {
            // Without a leader role the character counts as out of screen, which starts the
            // out-of-screen timer.
            return GameStage.GameStageManager.Instance.LeaderRole.transform.position.x <= (CameraLeftPosition.x + _OutScreenOffset.x);
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// 判断是否到达了节尾
    /// </summary>
    private bool CheckEndLin()
    {
        // Moves the left tracker one column at a time until it is no longer left of the camera's
        // left edge, and stops at the last existing column.
        while (CameraLeftPosition.x > ScreenLeftBlock.transform.position.x)
        {
            Block tempBlock = GetBlock(ScreenLeftBlock.Locate + new Vector2(1, 0));
            if (tempBlock != null)
            {
                ScreenLeftBlock = tempBlock;
            }
            else
            {
                break;
            }
        }

        // Moves the right tracker the same way. Running out of columns before reaching the
        // camera's right edge means the map's end is on screen, so this returns true.
        while (CameraRightPosition.x > ScreenRightBlock.transform.position.x)
        {
            Block tempBlock = GetBlock(ScreenRightBlock.Locate + new Vector2(1, 0));
            if (tempBlock != null)
            {
                ScreenRightBlock = tempBlock;
            }

            if (tempBlock == null)
            {
                return true;
            }
        }

        if (IsCharacterOutScreen())
        {
            if (!LeaderRole.IsActiveSkillUsing)
            {
                // The timer pauses while the leader's active skill is in use. For example, 0.02
                // seconds per frame passes the 1.7 second limit on the 86th counted frame.
                _outScreenTime += Time.deltaTime;
            }

            if (_outScreenTime > OUTSCREENTIMELIMIT)
            {
                if (OnOutScreenNotify != null)
                {
                    OnOutScreenNotify();
                }
                return true;
            }
        }
        else
        {
            _outScreenTime = 0;
        }

        return false;
    }

    /// <summary>
    /// 当前位置是否在合理的Block范围内
    /// </summary>
    public bool LocateInRange(Vector2 inLocate)
    {
        // x must lie between HeadIndex (inclusive) and TailIndex (exclusive), and y between 0
        // (inclusive) and MaxRows (exclusive).
        return inLocate.x >= Generator.HeadIndex &&
               inLocate.x < TailIndex &&
               inLocate.y >= 0 &&
               inLocate.y < GameStartDatas.StageBlockData.MaxRows;
    }

    /// <summary>
    /// Clears every tutorial hook. OnBlockClickedNotify and OnMapEndNotify are left unchanged.
    /// </summary>
    public void TutorialReset()
    {
        this.IsClickDeny = false;
        this.TutorialBlock = null;
        this._onTutorialBlockClicked = null;
        this.OnOutScreenNotify = null;
    }

    /// <summary>
    /// The block is resolved once, at registration. A location out of range stores null, and then
    /// no click ever matches the tutorial block.
    /// </summary>
    public Block RegisterTutorialBlockEvent(Vector2 inLocation, Action inClickedCallback)
    {
        TutorialBlock = GetBlock(inLocation);
        _onTutorialBlockClicked = inClickedCallback;
        return TutorialBlock;
    }

    public void UnregisterTutorialBlockEvent()
    {
        TutorialBlock = null;
        _onTutorialBlockClicked = null;
    }

    public void RegisterOutScreenEvent(Action inOutScreenCallback)
    {
        OnOutScreenNotify = inOutScreenCallback;
    }

    public void UnRegisterOutScreenEvent()
    {
        OnOutScreenNotify = null;
    }

    /// <summary>
    /// The block handles the click before any OnBlockClickedNotify listener is told.
    /// </summary>
    private void OnBlockClicked(Block inBlock)
    {
        inBlock.OnBlockClicked();

        if (OnBlockClickedNotify != null)
        {
            OnBlockClickedNotify(inBlock);
        }
    }

    #region Input
    /// <summary>
    /// Acts only on the frame the primary button goes down and not over UI. It casts a ray along +Z
    /// from the click's world point and uses the first hit that carries a Block.
    /// </summary>
    private void ProcessBlockSelect()
    {
        if (UIControl.IsOnUIevent())
        {
            return;
        }

        if (!Input.GetMouseButtonDown(0))
        {
            return;
        }

        Vector3 clickPos = GameCamera.ScreenToWorldPoint(Input.mousePosition);
        RaycastHit[] hits = Physics.RaycastAll(new Ray(clickPos, Vector3.forward));
        if (hits.Length <= 0)
        {
            return;
        }

        foreach (var hit in hits)
        {
            Block theClieckNode = hit.collider.GetComponent<Block>();

            if (theClieckNode != null)
            {
                // The registered tutorial block takes clicks even in TUTORIAL_STOP or while
                // IsClickDeny is set.
                if (theClieckNode == TutorialBlock)
                {
                    OnBlockClicked(theClieckNode);

                    if (_onTutorialBlockClicked != null)
                    {
                        _onTutorialBlockClicked();
                    }
                }
                else
                {
                    // Other blocks are refused during tutorial stop or click deny. The break ends
                    // the search, so blocks behind the hit are not tried.
                    if (State == GameState.TUTORIAL_STOP || IsClickDeny)
                    {
                        break;
                    }
                    OnBlockClicked(theClieckNode);
                }
                break;
            }
        }
    }
    #endregion

    /// <summary>
    /// Walks from the head of the list and stops at the first block right of ClearXPos. This relies
    /// on blocks being ordered by x.
    /// </summary>
    private void ProcessClearBlock()
    {
        foreach (Block block in Generator.RealBlocksMap)
        {
            if (block.transform.position.x <= Generator.ClearXPos)
            {
                if (block.BlockTableData.Id != "0")
                {
                    block.Reset("0", Generator);
                }
                if (block.Mist)
                {
                    block.Mist = false;
                }
            }
            else
            {
                break;
            }
        }
    }

    public void OnGameOver()
    {
        // PREPARING makes Update return at once before Clear destroys the blocks.
        State = GameState.PREPARING;
        Clear();
    }

    /// <summary>
    /// Destroys held roles and block objects, empties the grid and the block list, and zeroes the
    /// head, tail and progress counters. PatternPath and Level are kept.
    /// </summary>
    private void Clear()
    {
        Generator.Grid.Clear();

        foreach (Block block in Generator.RealBlocksMap)
        {
            if (block.HoldControl != null)
            {
                Destroy(block.HoldControl.gameObject);
            }

            Destroy(block.gameObject);
        }

        Generator.RealBlocksMap.Clear();

        Generator.HeadIndex = 0;
        TailIndex = 0;
        Distance = 0;
        CharacterNode = 0;
        _patternData = null;
        PatternColumn = 0;
    }

    /// <summary>
    /// Sprites are replaced across the whole parent of each decoration renderer. The underground
    /// changes for every start type; the torch and sky are skipped for PVP.
    /// </summary>
    public void ResetBackground(StageTableData inStageTableData, GameStartData inGameStartData)
    {
        if (!string.IsNullOrEmpty(inStageTableData.Underground))
        {
            ReplaceSprites(this.Underground.transform.parent, inStageTableData.Underground);
        }

        if (inGameStartData.StartType != EGameStartType.PVP)
        {
            if (!string.IsNullOrEmpty(inStageTableData.Torch))
            {
                ReplaceSprites(this.Torch.transform.parent, inStageTableData.Torch);
            }

            if (!string.IsNullOrEmpty(inStageTableData.SkyBackground))
            {
                ReplaceSprites(this.SkyBackground.transform.parent, inStageTableData.SkyBackground);
            }
        }
    }

    /// <summary>
    /// Moves to the next section without a new OnGameStart. Level goes up, the HUD shows the new
    /// name, and blocks behind the current node turn to rock while the rest become ID "0".
    /// </summary>
    public void ResetToPattern(Block inBlock)
    {
        Level++;
        PatternPath.Add(Level + "-" + PatternName);

        UIControl.s_UIControl.GameHUD.StageText.text = StageTableDatas.StageName + " " + Level + "-" + PatternName;

        PatternColumn = 0;

        int nearDelCount = 0;

        foreach (Block block in Generator.RealBlocksMap)
        {
            // Blocks more than one column behind the leader's current node become rock; the count
            // of those blocks decides the column offset used below.
            if (block.Locate.x < GameStage.GameStageManager.Instance.GameStage.NowNode.Coordinate.x - 1)
            {
                block.Reset(BlockTableData.RockBlockTableData.Id, Generator);
                nearDelCount++;
            }
            else
            {
                block.Reset("0", Generator);
            }
            BlockMistOff(block);
        }

        // With MaxRows 5 and 10 rock blocks, the offset is 2 columns. Generation restarts at that
        // column, and indices 10 to 14 are reset further down.
        GameStartDatas.StageBlockData.IndexOffset = nearDelCount / GameStartDatas.StageBlockData.MaxRows;

        // The next section is read from the clicked block's table data before the grid is
        // regenerated.
        CheckNextSection(inBlock, ref GameStartDatas.StageBlockData);

        Generator.GenerateBlock(GameStartDatas.StageBlockData, nearDelCount / GameStartDatas.StageBlockData.MaxRows);

        TailIndex = Generator.RealBlocksMap.Count;
        PatternColumn = Generator.RealBlocksMap.Count;

        List<Block> resetBlocks = new List<Block>();

        // Takes the five blocks of the first column after the rock columns. They are reset to ID
        // "0" and their surroundings unmisted, as OnGameStart does for the head column.
        for (int i = nearDelCount / GameStartDatas.StageBlockData.MaxRows * 5; i < nearDelCount / GameStartDatas.StageBlockData.MaxRows * 5 + 5; ++i)
        {
            resetBlocks.Add(Generator.RealBlocksMap[i]);
        }

        for (int i = 0; i < resetBlocks.Count; ++i)
        {
            Block block = resetBlocks[i];
            block.Reset("0", Generator);
            BlockMistOff(block);
        }

        //重新设置每屏的左右边
        CameraLeftPosition = GameCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
        // Both edge trackers restart at that first free column. The camera edges are sampled again
        // in case the screen has changed.
        ScreenLeftBlock = resetBlocks[0];
        CameraRightPosition = GameCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0));
        ScreenRightBlock = resetBlocks[0];

        //把走过的Block去掉,因为有部分被删除,可以走的Block要重新获取
        List<Block> theBlocksCanGo = GetBlockLine(GameStage.GameStageManager.Instance.GameStage.NowNode.Coordinate + new Vector2(1, 0));
        foreach (var block in theBlocksCanGo)
        {
            // Mist is cleared on these blocks and then around them.
            block.Mist = false;
            BlockMistOff(block);
        }

        // Called only after the grid, trackers and mist are rebuilt, so it sees the new section's
        // layout.
        GameStage.GameStageManager.Instance.GameStage.OnChangeSection();

        for (int i = 0; i < UIControl.s_UIControl.GameHUD.DoorTipsList.Count; ++i)
        {
            UIControl.s_UIControl.GameHUD.DoorTipsList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Combines the next level with the current pattern name. Level 2 with pattern "3" gives "3-3".
    /// </summary>
    public string GetNextSectionName(Block inBlock)
    {
        string tempPatternName = PatternName;
        return (Level + 1) + "-" + tempPatternName;
    }
}
