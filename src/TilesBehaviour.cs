using System;
using UnityEngine;

/* Main Mahjong Board, has handles to both static background tiles and animated tiles temporary moving and other effects.
 * Gets events from Mahjong game, also ticks on the cheap when it needs to. Keeps internal state in line with grid state after every tick.
 * 
 */
public class TilesBehaviour : MonoBehaviour , IRendering, IMessageObserver {

	
	private static readonly Color DIFFUSE_COLOR = new Color(0.6f, 0.6f, 0.6f, 1);
	private static readonly Color SPECULAR_COLOR = new Color(0.1f, 0.1f, 0.1f, 1);

	public Camera boardCamera;

	private const int POOL_SIZE = 10;
	private const int TILES_COUNT = 144;

    // v = 0 for first line
	private const float U1 = 37f / 255f;	// first tile 
	private const float V1 = 27f / 255f;
	
	private const float U2 = 92f / 255f;	// middle of second tile
	private const float V2 = 99f / 255f;
	
	private const float U3 = 92f / 255f;	// third tile
	private const float V3 = 27f / 255f;
	
	private const float U4 = 115f / 255f;	// middle of fourth tile
	private const float V4 = 99f / 255f;
	
	private const float U5 = 92f / 255f;	// fith tile
	private const float V5 = 27f / 255f;
	
	private const float U6 = 115f / 255f;	// middle of sixth tile
	private const float V6 = 99f / 255f;
	
	private MahjongRenderingComponent staticBoard;		// Background board
    private MahjongRenderingComponent[] dynamicBoardsTransparents;		// pool of various sets of tiles, all refer to the same static background tiles
    private MahjongRenderingComponent[] dynamicBoardsOpaques;		
    private MahjongRenderingComponent[] dynamicBoardsCombos;		
	
	private Vector3[] arrayVerticesTilesStatic = new Vector3[4 * 3];
	private Vector3[] arrayNormalsTilesStatic = new Vector3[4 * 3];
	private Color32[] arrayColorsTilesStatic = new Color32[4 * 3];
	private int[] arrayTrianglesTilesStatic = new int[6 * 3];

	private Boolean isInitialized = false;

	private static float TIME_FOR_COMBO_TRANSITION = 0.3f;

	// Use this for initialization
	void Awake () {

		// Register to all the message we are interested in from the message dispatcher
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageInitializeGameComponents));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageUpdateObjectsUsingTheme));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageDestroyGameObjects));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongEventNewAssociation));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongEventNewUndo));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongEventNewTilePartiallySelected));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageShowSpecifiedGameAdvice));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameTilesInsertedIntoComboList));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameHighlightBorderTiles));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsBeingShuffled));
    }

	void Start () {
    }
	
	// Update is called once per frame
	void Update () {

		if(dynamicBoardsTransparents != null)
		{
			// Updating current state for each and every case in each and every pool
			MahjongManager mahjongManager = MahjongManager.Instance;
			for (int i = 0; i < POOL_SIZE; ++i)
				if (dynamicBoardsTransparents[i].gameObject.activeSelf)
					dynamicBoardsTransparents[i].updateCurrentState(mahjongManager.mahjongGrid);
			for (int i = 0; i < POOL_SIZE; ++i)
				if(dynamicBoardsOpaques [i].gameObject.activeSelf)
					dynamicBoardsOpaques [i].updateCurrentState(mahjongManager.mahjongGrid);

			// Move the active tiles to beginning of list
			for (int j = 0; j < POOL_SIZE - 1; j++)
            {
				bool swapped = false;
				for (int i = 0; i < POOL_SIZE - 1; i++)
                {
					bool tile1Active = dynamicBoardsCombos[i].gameObject.activeSelf;
					bool tile2Active = dynamicBoardsCombos[i + 1].gameObject.activeSelf;
					if (!tile1Active && tile2Active)
					{
						MahjongRenderingComponent swap = dynamicBoardsCombos[i];
						dynamicBoardsCombos[i] = dynamicBoardsCombos[i + 1];
						dynamicBoardsCombos[i + 1] = swap;

						// Shift the slided tiles upwards
                        dynamicBoardsCombos[i].userFloat4 -= 2f * mahjongManager.l_yInc;
                        dynamicBoardsCombos[i].userFloat6 = 0;
                        swapped = true;
					}
				}

				// No swap in a full pass means the active boards are already packed.
				if (!swapped)
					break;
            }

			// Updating current state for each and every case in each and every pool
			for(int i = 0; i < POOL_SIZE; ++i)
				if(dynamicBoardsCombos[i].gameObject.activeSelf)
					dynamicBoardsCombos[i].updateCurrentState(mahjongManager.mahjongGrid);

		}
	}

    public void initializeMaterialColors(Material p_material)
    {
        p_material.SetColor("_Color", DIFFUSE_COLOR);
        p_material.SetColor("_SpecColor", SPECULAR_COLOR);
    }

	void IMessageObserver.OnMessage(IMessage p_msg)
	{
		Type msgType = p_msg.GetType();
		
		if (msgType == typeof(MessageMahjongEventNewAssociation))
		{
            MessageMahjongEventNewAssociation msgConv = p_msg as MessageMahjongEventNewAssociation;
            OnMahjongEvent(true, false, false, false, msgConv.tile1, msgConv.tile2);
        }
		else if (msgType == typeof(MessageMahjongEventNewUndo))
		{
            MessageMahjongEventNewUndo msgConv = p_msg as MessageMahjongEventNewUndo;
            OnMahjongEvent(false, false, false, true, msgConv.tile1, msgConv.tile2);
        }
		else if (msgType == typeof(MessageMahjongEventNewTilePartiallySelected))
		{
            MessageMahjongEventNewTilePartiallySelected msgConv = p_msg as MessageMahjongEventNewTilePartiallySelected;
            OnMahjongEvent(false, false, true, false, msgConv.tile, msgConv.tile);
        }
		else if (msgType == typeof(MessageShowSpecifiedGameAdvice))
		{ 
            MessageShowSpecifiedGameAdvice msgConv = p_msg as MessageShowSpecifiedGameAdvice;
            OnMahjongEvent(false, true, false, false, msgConv.tile1, msgConv.tile2);
        }
		else if (msgType == typeof(MessageMahjongGameHighlightBorderTiles))
		{
            HighlightBorderTiles(((MessageMahjongGameHighlightBorderTiles)p_msg).isHighlight);
        }
		else if (msgType == typeof(MessageMahjongGameTilesInsertedIntoComboList))
		{ 
            MessageMahjongGameTilesInsertedIntoComboList msgConv = p_msg as MessageMahjongGameTilesInsertedIntoComboList;
            OnMahjongComboEvent(msgConv.tile1, msgConv.tile2);
        }
        else if (msgType == typeof(MessageInitializeGameComponents))
        { OnInitializeObjects(); }
        else if (msgType == typeof(MessageUpdateObjectsUsingTheme))
        { OnAssignThemeToObjects(); }
		else if (msgType == typeof(MessageDestroyGameObjects))
		{ OnDestroyObjects(); }
        else if (msgType == typeof(MessageMahjongGameIsBeingShuffled))
        { 
            // Shuffling moves tiles, so every combo board is hidden.
            for (int i = 0; i < POOL_SIZE; ++i)
            {
                dynamicBoardsCombos[i].gameObject.SetActive(false);
            }
        }
	}

	private void HighlightBorderTiles(bool p_isHighlight)
	{
		MahjongManager mahjongManager = MahjongManager.Instance;
		MahjongGrid mahjongGrid = mahjongManager.mahjongGrid;
		if (staticBoard != null)
		{
			for (int i = TILES_COUNT - 1; i >= 0; --i)
			{
				if (p_isHighlight)
				{
					// Only tiles the grid reports as associable turn green; un-highlighting resets
					// all tiles to white.
					if (mahjongGrid.isTileAssociable(i))
						staticBoard.UpdateInstanceColor(i, new Color32(50, 200, 50, 255));
				}
				else
				{
					staticBoard.UpdateInstanceColor(i, new Color32(255, 255, 255, 255));
				}
			}
			// Colors change per vertex, so the full mesh is re-uploaded.
			staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.FULL);
		}
	}

    // Called by the game when need to initialize and create the idle screen
    public void OnInitializeObjects()
    {
        MahjongManager mahjongManager = MahjongManager.Instance;
        MahjongGrid mahjongGrid = mahjongManager.mahjongGrid;

        // message are extremely volatile in our setting, seems that sometime we get them two time, causing multiple initialization, resulting into memory leaks
        if (isInitialized == false)
        { 
			staticBoard = new MahjongRenderingComponent(null, null);

			dynamicBoardsTransparents = new MahjongRenderingComponent[POOL_SIZE];
			for (int i = 0; i < dynamicBoardsTransparents.Length; i++)
				dynamicBoardsTransparents[i] = new MahjongRenderingComponent(staticBoard, null);

			dynamicBoardsOpaques = new MahjongRenderingComponent[POOL_SIZE];
			for (int i = 0; i < dynamicBoardsOpaques.Length; i++)
				dynamicBoardsOpaques[i] = new MahjongRenderingComponent(staticBoard, null);

			dynamicBoardsCombos = new MahjongRenderingComponent[POOL_SIZE];
			for (int i = 0; i < dynamicBoardsCombos.Length; i++)
				dynamicBoardsCombos[i] = new MahjongRenderingComponent(staticBoard, null);
			
			FillStaticArrays();
			

			Shader shader = Shader.Find("VertexLit");
			Material material = new Material(shader);
			initializeMaterialColors(material);
			// Static tiles draw just after regular geometry; the opaque pool uses 2015 and the
			// transparent and combo pools 3015 so fades blend over the board.
			material.renderQueue = ((int)UnityEngine.Rendering.RenderQueue.Geometry) + 10;
			// Creating the real static background board
			staticBoard.createGameObject("static tiles that don't fade", material, gameObject, TILES_COUNT, 6, 12, false,
                arrayVerticesTilesStatic, arrayNormalsTilesStatic, arrayColorsTilesStatic, null, null, null, arrayTrianglesTilesStatic, null,
                null, null, null, null, null, null, null, null, null, null, null);

			// Creating a transparent pool for each and every possible type of event needed to extend the board, shared background board though
			Shader transparentShader = Shader.Find("Transparent/VertexLit");
			for (int i = 0; i < POOL_SIZE; ++i)
			{
				Material tilesDynamicMaterial1 = new Material(transparentShader);
				initializeMaterialColors(tilesDynamicMaterial1);
				tilesDynamicMaterial1.renderQueue = 3015;
				dynamicBoardsTransparents[i].createGameObject("dynamic tiles transparent", tilesDynamicMaterial1, gameObject, 2, 6, 12, false,
				                                      arrayVerticesTilesStatic, arrayNormalsTilesStatic, arrayColorsTilesStatic,
				                                      null, null, null, arrayTrianglesTilesStatic, null, null,
				                                      delegateAssociatedOnUpdate,
				                                      delegateAssociatedOffUpdate,
				                                      null,
				                                      null,
				                                      null, 
				                                      null,
				                                      delegateUndoOnUpdate,
				                                      delegateUndoOffUpdate,
				                                      null, 
				                                      null);
				dynamicBoardsTransparents[i].gameObject.SetActive(false);
			}
			
			// Same with the animated combo pool
			Shader comboShader = Shader.Find("Mahjong-Tiles-Combo");
			for (int i = 0; i < POOL_SIZE; ++i)
			{
				Material tilesDynamicMaterial2 = new Material(comboShader);
				tilesDynamicMaterial2.SetColor("_Color", Color.white);
				tilesDynamicMaterial2.renderQueue = 3015;
				dynamicBoardsCombos[i].createGameObject("dynamic tiles combo", tilesDynamicMaterial2, gameObject, 2, 6, 12, false,
                      arrayVerticesTilesStatic, arrayNormalsTilesStatic, arrayColorsTilesStatic,
                      null, null, null, arrayTrianglesTilesStatic, null,
                      null,
                      null,
                      null,
                      null,
                      null,
                      null,
                      null,
                      null,
                      null,
                      delegateComboOnUpdate,
                      delegateComboOffUpdate
				);
				dynamicBoardsCombos[i].gameObject.SetActive(false);
			}

            // Same with the opaque pool
			for (int i = 0; i < POOL_SIZE; ++i)
			{
				Material tilesDynamicMaterial1 = new Material(shader);
				initializeMaterialColors(tilesDynamicMaterial1);
				tilesDynamicMaterial1.renderQueue = 2015;
				dynamicBoardsOpaques[i].createGameObject("dynamic tiles opaque", tilesDynamicMaterial1, gameObject, 2, 6, 12, false,
				                                      arrayVerticesTilesStatic, arrayNormalsTilesStatic, arrayColorsTilesStatic,
				                                      null, null, null, arrayTrianglesTilesStatic,
				                                      delegateAdviceOnUpdate,
				                                      delegateAdviceOffUpdate,
				                                      null, 
				                                      null, 
				                                      null, 
				                                      null, 
				                                      delegatePartiallySelectedOnUpdate,
				                                      delegatePartiallySelectedOffUpdate,
				                                      null, null, null, null); 
				dynamicBoardsOpaques[i].gameObject.SetActive(false);
			}

			isInitialized = true;
        }
        else
        {
			// Make thoses board dissaspear in case of second pass from message dispatcher
            for (int i = 0; i < POOL_SIZE; ++i)
            {
                dynamicBoardsTransparents[i].gameObject.SetActive(false);
                dynamicBoardsOpaques[i].gameObject.SetActive(false);
                dynamicBoardsCombos[i].gameObject.SetActive(false);
            }
        }

        // Refill the static background board depending of the current grid state
        FillStaticBoardInstances(mahjongGrid);
        staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.FULL);
        // Textures are set after the static board is filled so both new and reused boards get the
        // current theme.
        OnAssignThemeToObjects();
    }

    public void OnAssignThemeToObjects()
    {
        // Destroyed boards get the theme when they are built again
        if (staticBoard == null)
            return;
        // Refill the textures
        Texture mainTex = ThemeManager.Instance.GetThemeTexture(ThemeStructure.TILES_BACKGROUND_DIFFUSE);
        staticBoard.material.SetTexture("_MainTex", mainTex);
        for (int i = 0; i < POOL_SIZE; ++i)
        {
            dynamicBoardsTransparents[i].material.SetTexture("_MainTex", mainTex);
            dynamicBoardsOpaques[i].material.SetTexture("_MainTex", mainTex);
        }

        // Refill the specific texture
        for (int i = 0; i < POOL_SIZE; ++i)
        {
            dynamicBoardsCombos[i].material.SetTexture("_MainTex", mainTex);
        }
	}

	// Called by the game when two tiles must be propulsed at the end of the combo bar
	private void OnMahjongComboEvent(int p_tile1, int p_tile2)
	{
		MahjongManager mahjongManager = MahjongManager.Instance;

		MahjongGrid mahjongGrid = mahjongManager.mahjongGrid;

		// Recover the next available case in the pool, if nothing is available, will use the first again (low probability that there are more than one at a time anyway)
		MahjongRenderingComponent renderingComponent = null;
		int i = 0;
		for (i = 0; i < POOL_SIZE; ++i)
			if (dynamicBoardsCombos [i].gameObject.activeSelf == false)
			{
				renderingComponent = dynamicBoardsCombos [i];
				break;
			}

		// The combo is dropped with an error log when all POOL_SIZE boards are active.
		if (renderingComponent == null)
		{
			Debug.LogError("No room for tile combo. Tile1:" + p_tile1 + ", tile2:" + p_tile2);
			return;
		}

		// Reset the state for this case in order to have a clean start
		renderingComponent.resetState();
		renderingComponent.tile1 = p_tile1;
		renderingComponent.tile2 = p_tile2;
		renderingComponent.timeOfCreation = mahjongManager.GetCurrentTime();
		// Value related to tiles margin, either on x, y or z axis
		float xInc = mahjongManager.l_xInc;
        float yInc = mahjongManager.l_yInc;
        float zInc = mahjongManager.l_zInc;
        float xStart = mahjongManager.l_xStart;
		float yStart = 630;
		float zStart = mahjongManager.l_zStart;

		float newXStart = xStart - 3.2f * xInc;
		// Combo boards stack in a column by pool slot, 2 * l_yInc apart, e.g. slot 2 sits at 630 +
		// yInc + 4 * yInc.
		float newYStart = yStart + yInc + (2 * yInc) * i;
		float newZStart = zStart + zInc;

		float screenPointX = 0.0f;
		// Moves the pair left in steps of 5 world units until its screen X is at most 70 pixels,
		// keeping the column at the screen's left edge.
		do
		{
			screenPointX = boardCamera.WorldToScreenPoint(new Vector3(newXStart, newYStart, newZStart)).x;
			if (screenPointX > 70.0f)
				newXStart -= 5.0f;
		} while(screenPointX > 70.0f);

		renderingComponent.addInstanceWithoutUpdatingMesh(mahjongGrid, p_tile1, 0, new Vector3(newXStart, newYStart, newZStart), updateBoardRenderingComponentsUVs);

		float startX = newXStart;
		float startY = newYStart;
		// The second tile sits one l_zInc behind the first, so the pair reads as a stack.
		float startZ = newZStart - zInc;
		
		// Put this combo at its initial position
		renderingComponent.addInstanceWithoutUpdatingMesh(mahjongGrid, p_tile2, 1, new Vector3(startX, startY, startZ), updateBoardRenderingComponentsUVs);
		// Create some values to be used by delegate slide, in order to know where tile should start, end, etc...
		renderingComponent.userFloat1 = newXStart;
		renderingComponent.userFloat2 = newYStart;
		renderingComponent.userFloat3 = newZStart;

        // userFloat4 and userFloat5 start equal, so delegateComboOnUpdate moves nothing until
        // Update shifts userFloat4 after a board above is freed.
        renderingComponent.userFloat4 = newYStart;
        renderingComponent.userFloat5 = newYStart;
		// Starting at the full transition time means a fresh combo appears straight at its slot.
		renderingComponent.userFloat6 = TIME_FOR_COMBO_TRANSITION;
		
		// Update mesh
		renderingComponent.updateMesh(MahjongRenderingComponent.UpdateMesh.FULL);
		
		// Show the advice tiles but, and something really unconventional here, the material has no alpha anymore
		renderingComponent.material.color = new Color(1, 1, 1, 0);
		renderingComponent.gameObject.SetActive(true);
		
		// Will be used by delegate slide to find out what to do
		renderingComponent.eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_COMBO;
	}

    void OnMahjongEvent(bool p_isAssociation, bool p_isAdvice, bool p_isPartiallySelected, bool p_isUndo, int p_tile1, int p_tile2)
	{
	    MahjongManager mahjongManager = MahjongManager.Instance;
	    MahjongGrid mahjongGrid = mahjongManager.mahjongGrid;

        if (p_isPartiallySelected)
        {
            // Shortcircuit will not works well with the following lines if tile2 is not ignored
            p_tile2 = p_tile1;
        }
        	
        Boolean eventInterrupted = false;
		for (int i = 0; i < POOL_SIZE; ++i)
		{
			// In case of association, we must reset the containers that were holding tiles about to be associated
			MahjongRenderingComponent opaqueContainer = dynamicBoardsOpaques [i];
			if (opaqueContainer.gameObject.activeSelf == true)
			{
                if (p_isAssociation)
                {
                    if (opaqueContainer.eventConcerned == MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ADVICE
                     || opaqueContainer.eventConcerned == MahjongGrid.BoardEvent.BOARD_EVENT_UNDO)
                    {
                        Boolean t1FromOpaqueContainer = opaqueContainer.tile1 == p_tile1 || opaqueContainer.tile1 == p_tile2;
                        Boolean t2FromOpaqueContainer = opaqueContainer.tile2 == p_tile1 || opaqueContainer.tile2 == p_tile2;
                        if (t1FromOpaqueContainer || t2FromOpaqueContainer)
                        {
                            Boolean needsMesh = false;
                            // A hint or undo pair that shares only one tile with the new match
                            // gives back its other tile to the static board, as this container is
                            // about to be hidden.
                            if (!t1FromOpaqueContainer)
                            {
                                staticBoard.restoreInstanceWithoutUpdatingMesh(opaqueContainer.tile1);
                                needsMesh = true;
                            }
                            if (!t2FromOpaqueContainer)
                            {
                                staticBoard.restoreInstanceWithoutUpdatingMesh(opaqueContainer.tile2);
                                needsMesh = true;
                            }
                            if (needsMesh)
                            { staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES); }
                            // Cancel any interpolation
                            opaqueContainer.resetState();
                            opaqueContainer.gameObject.SetActive(false);
                        }
                    }
                    else if (opaqueContainer.eventConcerned == MahjongGrid.BoardEvent.BOARD_EVENT_NEW_PARTIALLY_SELECTED)
                    {
                        if (opaqueContainer.tile1 == p_tile1
                         || opaqueContainer.tile1 == p_tile2)
                        {
                            // Cancel any interpolation
                            opaqueContainer.resetState();
                            opaqueContainer.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        Debug.LogError("TilesBahaviour.OnMahjongEvent: Unexpected behavior");
                    }
                }
                // In case of advice and another advice event received, we reset previous advice
                else if (p_isAdvice)
                {
                    if (opaqueContainer.eventConcerned == MahjongGrid.BoardEvent.BOARD_EVENT_NEW_PARTIALLY_SELECTED)
                    {
                        if (opaqueContainer.tile1 == p_tile1 || opaqueContainer.tile1 == p_tile2)
                        {
                            // Cancel any interpolation
                            opaqueContainer.resetState();
                            opaqueContainer.gameObject.SetActive(false);
                        }
                    }
                }
                // In case of a tile partially selected, we cancel the event of advice
                else if (p_isPartiallySelected)
                {
                    if (opaqueContainer.eventConcerned == MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ADVICE)
                    {
                        // Selecting a tile that is part of the hint shown sets eventInterrupted,
                        // so no new opaque container is started for it.
                        if (opaqueContainer.tile1 == p_tile1 || opaqueContainer.tile2 == p_tile1)
                        {
                            eventInterrupted = true;
                            Debug.Log ("event canceled");
                        }
                    }
                }
			}
		}

        // In case of undo, we must reset the containers that were holding tiles about to be removed from the list of associated tiles
		for (int i = 0; i < POOL_SIZE; ++i)
		{
			MahjongRenderingComponent transparentContainer = dynamicBoardsTransparents [i];
			if (transparentContainer.gameObject.activeSelf == true
                    && p_isUndo
                    && transparentContainer.eventConcerned == MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ASSOCIATION)
			{
                // Undo matches the fading pair in either order; the tiles are put back on the
                // static board at once, and no fade-in is started since eventInterrupted is set.
                if ((transparentContainer.tile1 == p_tile1 && transparentContainer.tile2 == p_tile2)
                 || (transparentContainer.tile1 == p_tile2 && transparentContainer.tile2 == p_tile1))
                {
                    staticBoard.restoreInstanceWithoutUpdatingMesh(transparentContainer.tile1);
                    staticBoard.restoreInstanceWithoutUpdatingMesh(transparentContainer.tile2);
                    staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
                    // Cancel any interpolation
                    transparentContainer.resetState();
                    transparentContainer.gameObject.SetActive(false);
                    eventInterrupted = true;
                }
			}
		}

		if (eventInterrupted == false)
		{	
			// Recover the next available case in the pool, if nothing is available, will use the first again (low probability that there are more than one at a time anyway)
			MahjongRenderingComponent container = null;
			if (p_isAssociation || p_isAdvice || p_isPartiallySelected || p_isUndo)
			{
				if (p_isAssociation || p_isUndo)
				{
					for (int i = 0; i < POOL_SIZE; ++i)
					{
						if (dynamicBoardsTransparents [i].gameObject.activeSelf == false)
						{
							container = dynamicBoardsTransparents [i];
							break;
						}
					}
				}else if (p_isAdvice || p_isPartiallySelected) 
				{
					for (int i = 0; i < POOL_SIZE; ++i)
					{
						if (dynamicBoardsOpaques [i].gameObject.activeSelf == false)
						{
							container = dynamicBoardsOpaques [i];
							break;
						}
					}
				}
				
				// With the pool full, a match or undo is applied at once on the static board with
				// no animation; hints and selections are dropped.
				if (container == null)
				{
					// In opaque mode, we degenerate both tiles
					if (p_isAssociation)
					{
						staticBoard.degenerateInstanceWithoutUpdatingMesh(p_tile1);
						staticBoard.degenerateInstanceWithoutUpdatingMesh(p_tile2);
						staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
					} else if (p_isUndo)
					{
						staticBoard.restoreInstanceWithoutUpdatingMesh(p_tile1);
						staticBoard.restoreInstanceWithoutUpdatingMesh(p_tile2);
						staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
					}
					else 
						Debug.LogWarning("No room into tiles dynamic containers to insert Advice");
				}
				else
				{
					// Degenerate modified tiles so they won't be displayed beyond this point
					staticBoard.degenerateInstanceWithoutUpdatingMesh(p_tile1);
					staticBoard.degenerateInstanceWithoutUpdatingMesh(p_tile2);
					staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
					// Reset the state for this case in order to have a clean start
					container.resetState();
					container.tile1 = p_tile1;
					container.tile2 = p_tile2;
					container.timeOfCreation = mahjongManager.GetCurrentTime();
					// Value related to tiles margin, either on x, y or z axis
					float xInc = mahjongManager.l_xInc;
					float yInc = mahjongManager.l_yInc;
					float zInc = mahjongManager.l_zInc;
					float xStart = mahjongManager.l_xStart;
					float yStart = mahjongManager.l_yStart;
					float zStart = mahjongManager.l_zStart;
					
					// Tile1 first, it will be where the user clicked if animation was cut
					float tileX = xStart + xInc * mahjongGrid.getXOfTileAt(p_tile1);
					float tileY = yStart + yInc * mahjongGrid.getYOfTileAt(p_tile1);
					float tileZ = zStart + zInc * mahjongGrid.getZOfTileAt(p_tile1);
					container.addInstanceWithoutUpdatingMesh(mahjongGrid, p_tile1, 0, new Vector3(tileX, tileY, tileZ), updateBoardRenderingComponentsUVs);
					
					if (!p_isPartiallySelected)
					{
						// Then Tile2, it will be where badge was during animation
						float startX = xStart + xInc * mahjongGrid.getXOfTileAt(p_tile2);
						float startY = yStart + yInc * mahjongGrid.getYOfTileAt(p_tile2);
						float startZ = zStart + zInc * mahjongGrid.getZOfTileAt(p_tile2);
						
						// Put this badge at its initial position
						container.addInstanceWithoutUpdatingMesh(mahjongGrid, p_tile2, 1, new Vector3(startX, startY, startZ), updateBoardRenderingComponentsUVs);
					}
					container.updateMesh(MahjongRenderingComponent.UpdateMesh.FULL);
					
					// Show the advice tiles but, and something really unconventional here, the material has no alpha anymore
					container.material.color = new Color(DIFFUSE_COLOR.r, DIFFUSE_COLOR.g, DIFFUSE_COLOR.b, p_isUndo ? 0 : 1);
					container.gameObject.SetActive(true);
					
					// Will be used by delegate slide to find out what to do
					if (p_isAssociation){
						container.eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ASSOCIATION;
					}
					else if (p_isAdvice){
						container.eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ADVICE;
						// Vertex 0 is the first tile's front face and vertex 12 the second tile's,
						// each instance taking 12 vertices; these base depths are what
						// delegateAdviceOnUpdate bobs around.
						container.userFloat1 = container.vertices[0].z;
						container.userFloat2 = container.vertices[4 * 3].z;
						container.userFloat3 = zInc;
					}
					else if (p_isUndo){
						container.eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_UNDO;
					}
					else if (p_isPartiallySelected){
						container.eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_NEW_PARTIALLY_SELECTED;
					}
				}
			}
		}
	}

    public void OnDestroyObjects()
    {
        if (dynamicBoardsOpaques != null)
        {
            for (int i = 0, len = dynamicBoardsOpaques.Length; i < len; ++i)
            {
                dynamicBoardsOpaques[i].freeMemory();
                dynamicBoardsOpaques[i] = null;
            }
        }
        if (dynamicBoardsTransparents != null)
        {
            for (int i = 0, len = dynamicBoardsTransparents.Length; i < len; ++i) 
            {
                dynamicBoardsTransparents[i].freeMemory();
                dynamicBoardsTransparents[i] = null;
            }
        }
        if (dynamicBoardsCombos != null)
        {
            for (int i = 0, len = dynamicBoardsCombos.Length; i < len; ++i)
            {
                dynamicBoardsCombos[i].freeMemory();
                dynamicBoardsCombos[i] = null;
            }
        }
        if (staticBoard != null)
        {
            staticBoard.freeMemory();
            staticBoard = null;
        }
        // The next initialization builds the boards again
        dynamicBoardsOpaques = null;
        dynamicBoardsTransparents = null;
        dynamicBoardsCombos = null;
        isInitialized = false;
    }

	private void FillStaticArrays()
	{
		// Fill normals, those of the 4 first vertices face toward -z, those of the 4 next toward +x, and those of the 4 last toward -y
		for (int i = 0, j = 4 * 1; i < j; ++i)
			arrayNormalsTilesStatic[i].Set(0, 0, -1);
		for (int i = 4 * 1, j = 4 * 2; i < j; ++i)
			arrayNormalsTilesStatic[i].Set(1, 0, 0);
		for (int i = 4 * 2, j = 4 * 3; i < j; ++i)
			arrayNormalsTilesStatic[i].Set(0, -1, 0);
		
		// All colors is 255, 255, 255, 255
		Color32 color = new Color32(255, 255, 255, 255);
		for (int i = 0, j = 4 * 3; i < j; ++i)
			arrayColorsTilesStatic[i] = color;

		float xInc = MahjongManager.Instance.l_xInc;
		float yInc = MahjongManager.Instance.l_yInc;
		float zInc = MahjongManager.Instance.l_zInc;
		
		// Filling local base mesh vertices
		arrayVerticesTilesStatic [0].Set(-xInc, yInc, 0);
		arrayVerticesTilesStatic [1].Set(xInc, yInc, 0);
		arrayVerticesTilesStatic [2].Set(-xInc, -yInc, 0);
		arrayVerticesTilesStatic [3].Set(xInc, -yInc, 0);
		// Side faces copy front-face corners and push the back edge by -zInc, giving the +x face
		// (4-7) and -y face (8-11) the tile's depth.
		arrayVerticesTilesStatic [4] = arrayVerticesTilesStatic [1];
		arrayVerticesTilesStatic [5] = arrayVerticesTilesStatic [1];
		arrayVerticesTilesStatic [5].z -= zInc;
		arrayVerticesTilesStatic [6] = arrayVerticesTilesStatic [3];
		arrayVerticesTilesStatic [7] = arrayVerticesTilesStatic [3];
		arrayVerticesTilesStatic [7].z -= zInc;
		arrayVerticesTilesStatic [8] = arrayVerticesTilesStatic [0];
		arrayVerticesTilesStatic [9] = arrayVerticesTilesStatic [0];
		arrayVerticesTilesStatic [9].z -= zInc;
		arrayVerticesTilesStatic [10] = arrayVerticesTilesStatic [1];
		arrayVerticesTilesStatic [11] = arrayVerticesTilesStatic [1];
		arrayVerticesTilesStatic [11].z -= zInc;
		
		// Filling all triangles in 1 quad structure 1 2 3, 3 2 4 style
		arrayTrianglesTilesStatic [0] = 0;
		arrayTrianglesTilesStatic [1] = 2;
		arrayTrianglesTilesStatic [2] = 1;
		arrayTrianglesTilesStatic [3] = 1;
		arrayTrianglesTilesStatic [4] = 2;
		arrayTrianglesTilesStatic [5] = 3;
		arrayTrianglesTilesStatic [6] = 4;
		arrayTrianglesTilesStatic [7] = 6;
		arrayTrianglesTilesStatic [8] = 5;
		arrayTrianglesTilesStatic [9] = 5;
		arrayTrianglesTilesStatic [10] = 6;
		arrayTrianglesTilesStatic [11] = 7;
		arrayTrianglesTilesStatic [12] = 8;
		arrayTrianglesTilesStatic [13] = 10;
		arrayTrianglesTilesStatic [14] = 9;
		arrayTrianglesTilesStatic [15] = 9;
		arrayTrianglesTilesStatic [16] = 10;
		arrayTrianglesTilesStatic [17] = 11;
	}

	// Delegate giving the rendering component concerned, the material, and some parameters, as well as a proper delta coefficient, to give visual feedbacks to a user request for advice
	private static void delegateAdviceOnUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid)
	{
		float zInc = p_currentBoard.userFloat3;
		
		// Global movement over z for every vertices
		float newVal1 = (3 * Math.Abs((float)Math.Sin(p_coef * Math.PI)) * zInc) + p_currentBoard.userFloat1;
		float newVal2 = (3 * Math.Abs((float)Math.Sin(p_coef * Math.PI)) * zInc) + p_currentBoard.userFloat2;
		
		// First tile
		p_currentBoard.vertices [0].z = newVal1;
		p_currentBoard.vertices [1].z = newVal1;
		p_currentBoard.vertices [2].z = newVal1;
		p_currentBoard.vertices [3].z = newVal1;
		p_currentBoard.vertices [4].z = newVal1;
		p_currentBoard.vertices [5].z = newVal1 - zInc;
		p_currentBoard.vertices [6].z = newVal1;
		p_currentBoard.vertices [7].z = newVal1 - zInc;
		p_currentBoard.vertices [8].z = newVal1;
		p_currentBoard.vertices [9].z = newVal1 - zInc;
		p_currentBoard.vertices [10].z = newVal1;
		p_currentBoard.vertices [11].z = newVal1 - zInc;
		
		// Second tile
		p_currentBoard.vertices [12].z = newVal2;
		p_currentBoard.vertices [13].z = newVal2;
		p_currentBoard.vertices [14].z = newVal2;
		p_currentBoard.vertices [15].z = newVal2;
		p_currentBoard.vertices [16].z = newVal2;
		p_currentBoard.vertices [17].z = newVal2 - zInc;
		p_currentBoard.vertices [18].z = newVal2;
		p_currentBoard.vertices [19].z = newVal2 - zInc;
		p_currentBoard.vertices [20].z = newVal2;
		p_currentBoard.vertices [21].z = newVal2 - zInc;
		p_currentBoard.vertices [22].z = newVal2;
		p_currentBoard.vertices [23].z = newVal2 - zInc;

        p_currentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.VERTICIES);

        p_material.SetColor("_Color", DIFFUSE_COLOR);
	}

	// Delegate giving the rendering component concerned, the material, and some parameters, as well as a proper delta coefficient, to give visual feedbacks to the end of an advice
	private static void delegateAdviceOffUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid)
	{
		delegateAdviceOnUpdate(p_coef, p_material, p_parentBoard, p_currentBoard, null, p_mahjongGrid);
		
		// Put back tiles to their original place ONLY if they are still free
		if (p_coef <= 0)
		{
			if (p_mahjongGrid.isTileAssociated(p_currentBoard.tile1) == false)
				p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile1);
			if (p_mahjongGrid.isTileAssociated(p_currentBoard.tile2) == false)
				p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile2);
			p_parentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
		}
	}
	
	// Delegate giving the rendering component concerned, the material, and some parameters, as well as a proper delta coefficient, to give visual feedbacks to an association event
	private static void delegateAssociatedOnUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid)
	{
		Color color = p_material.color;
		// Alpha holds at 1 until p_coef passes 0.66, then drops 6 per unit of coef, e.g. coef 0.75
		// gives 1 - 0.09*6 = 0.46, and reaches 0 near coef 0.83.
		color.a = Math.Max(0, 1 - (Mathf.Max (0.66f, p_coef) - 0.66f) * 6);
		p_material.color = color;
	}
	
	// Delegate giving the rendering component concerned, the material, and some parameters, as well as a proper delta coefficient, to give visual feedbacks to display one frame of association event
	private static void delegateAssociatedOffUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid)
	{
		delegateAssociatedOnUpdate(p_coef, p_material, p_parentBoard, p_currentBoard, p_child, p_mahjongGrid);
	}
	
	// Delegate giving the rendering component concerned, the material, and some parameters, as well as a proper delta coefficient, to give visual feedbacks to an undo event
	private static void delegateUndoOnUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid)
	{
		Color color = p_material.color;
		color.a = p_coef;
		p_material.color = color;
	}
	
	// Delegate giving the rendering component concerned, the material, and some parameters, as well as a proper delta coefficient, to give visual feedbacks to the end of an undo event
	private static void delegateUndoOffUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid)
	{
		delegateUndoOnUpdate(p_coef, p_material, p_parentBoard, p_currentBoard, p_child, p_mahjongGrid);
		
		// Put back tiles to their original place ONLY if they are still free
		if (p_coef >= 1)
		{
			if (p_mahjongGrid.isTileAssociated(p_currentBoard.tile1) == false)
				p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile1);
			if (p_mahjongGrid.isTileAssociated(p_currentBoard.tile2) == false)
				p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile2);
			p_parentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
		}
	}

	// Delegate giving the rendering component concerned, the material, and some parameters, as well as a proper delta coefficient, to give visual feedbacks to the combo animation
	private static void delegateComboOnUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid)
	{
        p_material.color = new Color(1, 1, 1, p_coef);

        float targetY = p_currentBoard.userFloat4;
        float currentY = p_currentBoard.userFloat5;

        // Slides only while the current Y (userFloat5) differs from the target Y (userFloat4);
        // userFloat6 counts elapsed slide time, capped at TIME_FOR_COMBO_TRANSITION.
        if (currentY != targetY)
        {
            float lerpCoef = 0.0f;
            float timeForLerp = p_currentBoard.userFloat6;
            timeForLerp += Time.deltaTime;
            timeForLerp = Mathf.Min(timeForLerp, TIME_FOR_COMBO_TRANSITION);

            p_currentBoard.userFloat6 = timeForLerp;
            lerpCoef = timeForLerp;
            
            // At the end of the slide the target is copied into userFloat5 so later frames stop
            // moving.
            if (lerpCoef >= TIME_FOR_COMBO_TRANSITION)
            {
                timeForLerp = p_currentBoard.userFloat4;
                p_currentBoard.userFloat5 = timeForLerp;
                currentY = timeForLerp;
            }
            float shiftX = p_currentBoard.userFloat1;

            timeForLerp = EasingCurves.easeInQuad(lerpCoef, currentY, targetY - currentY, TIME_FOR_COMBO_TRANSITION);
            p_currentBoard.userFloat5 = timeForLerp;
            float shiftY = timeForLerp;
            float shiftZ = p_currentBoard.userFloat3;

            // Global movement over z for every vertices
            // First and second tile
            p_currentBoard.UpdateInstancePosition(0, new Vector3(shiftX, shiftY, shiftZ));
            p_currentBoard.UpdateInstancePosition(1, new Vector3(shiftX, shiftY, shiftZ - MahjongManager.Instance.l_zInc));

            p_currentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.VERTICIES);
        }
	}
	
	// Delegate giving the rendering component concerned, the material, and some parameters, as well as a proper delta coefficient, to give visual feedbacks to the end of the combo animation
	private static void delegateComboOffUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid)
	{	
		delegateUndoOnUpdate(p_coef, p_material, p_parentBoard, p_currentBoard, p_child, p_mahjongGrid);
	}

	// Delegate giving the rendering component concerned, the material, and some parameters, as well as a proper delta coefficient, to give visual feedbacks to a partially selected tile
	private static void delegatePartiallySelectedOnUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid)
	{
        // The tint reaches its final shade once coef passes 0.1, e.g. coef 0.05 gives red (45.1 -
        // 2.05) / 256.
        float increasingcoef = Mathf.Min(1.0f, p_coef * 10.0f);
        float red = 45.1f - (increasingcoef * 4.1f);
        float green = 155.1f - (increasingcoef * 14.1f);
        float blue = 53.9f - (increasingcoef * 4.9f);
        p_material.SetColor("_Color", new Color(red / 256.0f, green / 256.0f, blue / 256.0f, 1)); 
        // Marks that the selection tint was shown, so the Off delegate restores the tile only
        // once.
        p_currentBoard.userFloat5 = 1;
	}

    // Delegate giving the rendering component concerned, the material, and some parameters, as well as a proper delta coefficient, to give visual feedbacks to the end of a partially selected tile
    private static void delegatePartiallySelectedOffUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid)
    {
        // userFloat5 is zeroed so repeated Off calls restore the tile and reset the color only
        // once.
        if (p_currentBoard.userFloat5 != 0)
        {
            p_currentBoard.userFloat5 = 0;
            // This condition trigger only in brightness case
            if (p_mahjongGrid.isTileAssociated(p_currentBoard.tile1) == false)
            {
                p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile1);
                p_parentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
            }

            p_material.SetColor("_Color", DIFFUSE_COLOR);
        }
    }

	// Delegate used to refill the _MainTex UVs, must choose which set of UVs must be used depending of layer it belongs to
	private static void updateBoardRenderingComponentsUVs(MahjongGrid p_mahjongGrid, int p_tileIndex, int p_instanceIndex, Vector2[] p_diffuse, Vector2[] p_bump, Vector4[] p_tangent)
	{
		int z = p_mahjongGrid.getZOfTileAt(p_tileIndex);

		// Tile layer picks the texture quarter: even layers use the left half, layers with bit 1
		// set use the upper half, e.g. z = 3 gives U offset 0.5 and V offset 0.5.
		bool isPair1 = (z % 2) == 0;
		bool isOverPair2 = ((z & 2) == 0) ? false : true;
		float localU = isPair1 ? 0 : 0.5f;
		float localV = isOverPair2 ? 0.5f : 0;

		// First tile
		p_diffuse [p_instanceIndex].Set(localU + U1, localV + V1);
		p_diffuse [++p_instanceIndex].Set(localU + U3, localV + V3);
		p_diffuse [++p_instanceIndex].Set(localU + U1, localV + V2);
		p_diffuse [++p_instanceIndex].Set(localU + U2, localV + V2);
		p_diffuse [++p_instanceIndex].Set(localU + U3, localV + V3);
		p_diffuse [++p_instanceIndex].Set(localU + U4, localV + V3);
		p_diffuse [++p_instanceIndex].Set(localU + U3, localV + V4);
		p_diffuse [++p_instanceIndex].Set(localU + U6, localV + V6);
		p_diffuse [++p_instanceIndex].Set(localU + U3, localV + V3);
		p_diffuse [++p_instanceIndex].Set(localU + U6, localV + V5);
		p_diffuse [++p_instanceIndex].Set(localU + U5, localV + V6);
		p_diffuse [++p_instanceIndex].Set(localU + U6, localV + V6);
	}

	// Fill the static board by rebuilding it according to the current Mahjong grid, shouldn't be called often, use degenerateInstance instead when just tile removal was made to the grid
	private void FillStaticBoardInstances(MahjongGrid p_mahjongGrid)
	{
		MahjongManager.Instance.tilesWorldCenterCache.Clear();
		int tileCount = p_mahjongGrid.getCountOfTiles ();
		float xInc = MahjongManager.Instance.l_xInc;
		float yInc = MahjongManager.Instance.l_yInc;
		float zInc = MahjongManager.Instance.l_zInc;
		float xStart = MahjongManager.Instance.l_xStart;
		float yStart = MahjongManager.Instance.l_yStart;
		float zStart = MahjongManager.Instance.l_zStart;

		float x = 0.0f;
		float y = 0.0f;
		float z = 0.0f;
		// All TILES_COUNT slots are filled; slots past the grid's tile count or already matched
		// are degenerated, so the instance index always equals the tile index.
		for (int i = 0; i < TILES_COUNT; ++i)
		if (i < tileCount && p_mahjongGrid.isTileAssociated (i) == false)
		{
				x = xStart + xInc * p_mahjongGrid.getXOfTileAt (i);
				y = yStart + yInc * p_mahjongGrid.getYOfTileAt (i);
				z = zStart + zInc * p_mahjongGrid.getZOfTileAt (i);
				staticBoard.addInstanceWithoutUpdatingMesh(p_mahjongGrid, i, i, new Vector3(x, y, z), updateBoardRenderingComponentsUVs);

				// tilesWorldCenterCache only gets unmatched tiles, so its indices do not line up
				// with tile indices once any tile is matched.
				MahjongManager.Instance.tilesWorldCenterCache.Add(new Vector3(x, y, z));
		}
		else
			staticBoard.degenerateInstanceWithoutUpdatingMesh(i);
	}

	public Vector3[] GetStaticBoardPositionsData() 
	{ 
		Vector3[] result = null;
		// Returns null before initialization or after OnDestroyObjects.
		if (staticBoard != null)
			result = staticBoard.vertices;
		
		return result;
	}


	public void ForceStaticBoardToUpdateMesh() {
		staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.VERTICIES);
	}
}
